/*
 * The background behind everything: the camera's clear colour and the BP* particles, for gameplay
 * and for menus. The colour is a blend of a gameplay colour (GP) and an all-worlds colour (AW) by
 * how far the camera shows world select; each eases toward its target a sixteenth of the gap a
 * frame, unless a target is set with the snap flag. In gameplay the theme follows the current
 * level's world, and the particles take the level's BG dials; the world's wallpaper gradients are
 * switched on for the themes that have them. Menus set a theme directly.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameBackground : MonoBehaviour {

	private const int NUM_PARTICLES_BIG = 6;
	private const int NUM_PARTICLES_DUST = 40;
	private const int NUM_PARTICLES_LENS_FLOATER = 8;
	private const int NUM_PARTICLES_WORLD = 30;

	[SerializeField] private Camera cameraRef = null;
	[SerializeField] private GameCameraController cameraControllerRef = null;
	[SerializeField] private BGWallpaperGradients wallpaperGradients = null;

	private bool hasTheme = false;
	private BGTheme bgTheme;
	private BGDialsData bgDials;

	private Color bgColorGP = Color.black;
	private Color bgColorGPTarget = Color.black;
	private Color bgColorAW = Color.black;
	private Color bgColorAWTarget = Color.black;
	private float viewAmountWorldSelect = 0f;

	private Transform particlesLayerTF;
	private List<BPBase> particles = new List<BPBase>();
	private List<BPBig> bigParticles = new List<BPBig>();
	private float particlesAlpha = 1f;
	private float particlesAlphaTarget = 1f;
	private float bigParticlesAlpha = 1f;
	private float bigParticlesAlphaTarget = 1f;

	#region Lifecycle

	private void Awake() {
		if (cameraRef == null) {
			cameraRef = Camera.main;
		}
		if (wallpaperGradients != null) {
			wallpaperGradients.Initialize(this);
		}
	}

	private void Start() {
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent += OnSetCurrentLevel;
		GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent += OnCameraViewStateLocChanged;
	}

	private void OnDestroy() {
		GameManagers.Instance.EventManager.GameControllerSetCurrentLevelEvent -= OnSetCurrentLevel;
		GameManagers.Instance.EventManager.CameraViewStateLocChangedEvent -= OnCameraViewStateLocChanged;
	}

	private void Update() {
		// Until a theme is set, the camera keeps the colour that its scene gave it.
		if (!hasTheme) { return; }

		bgColorGP += (bgColorGPTarget - bgColorGP) / 16f;
		bgColorAW += (bgColorAWTarget - bgColorAW) / 16f;
		ApplyBGColor();

		if (particlesAlpha != particlesAlphaTarget || bigParticlesAlpha != bigParticlesAlphaTarget) {
			particlesAlpha = MoveToward(particlesAlpha, particlesAlphaTarget);
			bigParticlesAlpha = MoveToward(bigParticlesAlpha, bigParticlesAlphaTarget);
			ApplyParticlesAlpha();
		}
	}

	private float MoveToward(float _value, float _target) {
		_value += (_target - _value) / 16f;
		if (Mathf.Abs(_target - _value) < 0.001f) {
			_value = _target;
		}
		return _value;
	}

	#endregion

	#region Set background

	public void SetBackgroundForMenu(BGTheme _bgTheme) {
		BGDialsData menuDials = new BGDialsData();
		menuDials.Reset(_bgTheme);
		SetBackground(_bgTheme, menuDials);

		// Menus open on their colour at once.
		bgColorGP = bgColorGPTarget;
		bgColorAW = bgColorAWTarget;
		ApplyBGColor();
	}

	public void SetBackgroundForGameplay(Level _level) {
		BGDialsData levelDials = _level.LevelDataRef.bgDialsData;
		if (levelDials == null) {
			levelDials = new BGDialsData();
			levelDials.Reset(Colors.GetBGTheme(_level.WorldIndex));
		}
		SetBackground(Colors.GetBGTheme(_level.WorldIndex), levelDials);
	}

	private void SetBackground(BGTheme _bgTheme, BGDialsData _bgDials) {
		bool isNewTheme = !hasTheme || bgTheme != _bgTheme;
		hasTheme = true;
		bgTheme = _bgTheme;
		bgDials = _bgDials;

		bgColorGPTarget = Colors.GetBGColor_ViewGameplay(bgTheme);
		bgColorAWTarget = Colors.GetBGColor_ViewAllWorlds(bgTheme);
		particlesAlphaTarget = 1f;
		bigParticlesAlphaTarget = 1f;

		if (wallpaperGradients != null) {
			bool hasWallpaper = bgTheme == BGTheme.CoolAbyss || bgTheme == BGTheme.RainbowRide || bgTheme == BGTheme.SeacrestSlide;
			if (isNewTheme || !hasWallpaper) {
				wallpaperGradients.Deactivate();
			}
			if (hasWallpaper) {
				wallpaperGradients.Activate(bgTheme);
			}
		}

		if (isNewTheme) {
			CreateParticles();
		} else {
			// Same theme, new level: the particles keep going and take the level's dials from their
			// next spawn.
			for (int i = 0; i < particles.Count; i++) {
				particles[i].SetBGDials(bgDials);
			}
		}
	}

	public void SetBGColorGPTarget(Color _color, bool _doSnap = false) {
		bgColorGPTarget = _color;
		if (_doSnap) {
			bgColorGP = _color;
			ApplyBGColor();
		}
	}

	public void SetBGColorAWTarget(Color _color, bool _doSnap = false) {
		bgColorAWTarget = _color;
		if (_doSnap) {
			bgColorAW = _color;
			ApplyBGColor();
		}
	}

	/// <summary>
	/// Both colours ease to black and every particle fades out.
	/// </summary>
	public void FadeToBlack() {
		bgColorGPTarget = Color.black;
		bgColorAWTarget = Color.black;
		particlesAlphaTarget = 0f;
		if (wallpaperGradients != null) {
			wallpaperGradients.Deactivate();
		}
	}

	/// <summary>
	/// While the player wanders in search of the giant star, the big glows fade away and leave the
	/// dust and floaters in a darker sky.
	/// </summary>
	public void SetParticlesToSearchingForGiantStar() {
		bigParticlesAlphaTarget = 0f;
	}

	private void OnSetCurrentLevel(Level _currentLevel) {
		if (_currentLevel != null) {
			SetBackgroundForGameplay(_currentLevel);
		}
	}

	private void OnCameraViewStateLocChanged(int pviewState, int viewState, float viewStateLoc, float viewAmountGameplay, float viewAmountWorldAndBeyond, float _viewAmountWorldSelect) {
		viewAmountWorldSelect = _viewAmountWorldSelect;
		ApplyBGColor();
	}

	private void ApplyBGColor() {
		if (cameraRef == null) { return; }
		cameraRef.backgroundColor = Color.Lerp(bgColorGP, bgColorAW, viewAmountWorldSelect);
	}

	#endregion

	#region Particles

	private void CreateParticles() {
		DestroyParticles();

		GameObject layerGO = new GameObject("BGParticles");
		particlesLayerTF = layerGO.transform;
		particlesLayerTF.SetParent(transform);
		particlesLayerTF.localPosition = Vector3.zero;
		particlesLayerTF.localScale = Vector3.one;

		for (int i = 0; i < NUM_PARTICLES_BIG; i++) {
			bigParticles.Add(AddParticle<BPBig>("BPBig", "Images/BGParticles/bigGlow"));
		}
		for (int i = 0; i < NUM_PARTICLES_DUST; i++) {
			AddParticle<BPDust>("BPDust", "Images/BGParticles/dust");
		}
		for (int i = 0; i < NUM_PARTICLES_LENS_FLOATER; i++) {
			AddParticle<BPLensFloater>("BPLensFloater", "Images/BGParticles/lensFloater");
		}
		// World-select motes only exist where there is a world select to see.
		if (cameraControllerRef != null) {
			for (int i = 0; i < NUM_PARTICLES_WORLD; i++) {
				AddParticle<BPBaseWorld>("BPWorld", "Images/BGParticles/dust");
			}
		}

		ApplyParticlesAlpha();
	}

	private T AddParticle<T>(string _name, string _spritePath) where T : BPBase {
		GameObject particleGO = new GameObject(_name);
		particleGO.transform.SetParent(particlesLayerTF);
		particleGO.transform.localScale = Vector3.one;
		SpriteRenderer particleSprite = particleGO.AddComponent<SpriteRenderer>();
		particleSprite.sprite = Resources.Load<Sprite>(_spritePath);
		T particle = particleGO.AddComponent<T>();
		particle.Initialize(cameraControllerRef, bgDials, bgTheme);
		particles.Add(particle);
		return particle;
	}

	private void DestroyParticles() {
		if (particlesLayerTF != null) {
			Destroy(particlesLayerTF.gameObject);
			particlesLayerTF = null;
		}
		particles.Clear();
		bigParticles.Clear();
	}

	private void ApplyParticlesAlpha() {
		for (int i = 0; i < particles.Count; i++) {
			particles[i].SetBackgroundAlpha(particlesAlpha);
		}
		for (int i = 0; i < bigParticles.Count; i++) {
			bigParticles[i].SetBackgroundAlpha(particlesAlpha * bigParticlesAlpha);
		}
	}

	#endregion
}
