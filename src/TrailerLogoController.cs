/*
 * Drives a timed logo sequence from Update: a countdown moves the state from PreOpening to
 * Opening, Closing and Closed after 0.5, 8 and 4 seconds, and each state picks which of the camera
 * zoom, dash awakeness and logo openness eases that frame. A cosine breath cycle runs in every
 * state, and ApplyValues turns the shared float fields into sprite scales and alphas. Every
 * TrailerLogoSprite in the scene is reset with the sequence and told to fade out when Closing
 * begins.
 */
using UnityEngine;

public class TrailerLogoController : MonoBehaviour
{
	private enum State
	{
		PreOpening,
		Opening,
		Closing,
		Closed
	}

	private float breathCycle;

	private float breathCycleEffect;

	private float logoOpenness;

	private float dashAwakeness;

	private float timeUntilNextState;

	private State currentState;

	/// <summary>
	/// Zoom-out target; Reset starts the camera below it (520 or 350), so Opening widens the view.
	/// </summary>
	private readonly float cameraOrthographicTarget = (PlatformManager.IsPlatformMobile() ? 590 : 400);

	private float breathCycleVel = 0.028f;

	[SerializeField]
	private GameBackground gameBackground;

	[SerializeField]
	private GameObject logoGO;

	[SerializeField]
	private GameObject dashStreetGO;

	[SerializeField]
	private SpriteRenderer sprite_dash;

	[SerializeField]
	private SpriteRenderer sprite_dashAura;

	[SerializeField]
	private SpriteRenderer sprite_logo;

	[SerializeField]
	private SpriteRenderer sprite_street;

	private void Start()
	{
		Reset();
		Camera.main.backgroundColor = Colors.GetBGColor_ViewGameplay(BGTheme.PlacidBlue);
		Invoke("InitializeBackgroundParticles", 0.1f);
	}

	private void InitializeBackgroundParticles()
	{
		gameBackground.SetBackgroundForMenu(BGTheme.PlacidBlue);
	}

	private void Reset()
	{
		logoOpenness = 0f;
		dashAwakeness = 0f;
		currentState = State.PreOpening;
		timeUntilNextState = 0.5f;
		ResetIndependentSprites();
		Camera.main.orthographicSize = (PlatformManager.IsPlatformMobile() ? 520 : 350);
	}

	private void ResetIndependentSprites()
	{
		TrailerLogoSprite[] sprites = Object.FindObjectsOfType<TrailerLogoSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].Reset();
		}
	}

	private void FadeOutIndependentSprites()
	{
		TrailerLogoSprite[] sprites = Object.FindObjectsOfType<TrailerLogoSprite>();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].BeginFadeOut();
		}
	}

	private void GoToNextState()
	{
		switch (currentState)
		{
		case State.PreOpening:
			currentState = State.Opening;
			timeUntilNextState = 8f;
			break;
		case State.Opening:
			currentState = State.Closing;
			FadeOutIndependentSprites();
			timeUntilNextState = 4f;
			break;
		case State.Closing:
			currentState = State.Closed;
			// Closed has no case above, so the state stays Closed until Reset.
			timeUntilNextState = 99f;
			break;
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Return))
		{
			Reset();
		}
		timeUntilNextState -= Time.deltaTime;
		if (timeUntilNextState <= 0f)
		{
			GoToNextState();
		}
		switch (currentState)
		{
		case State.PreOpening:
			break;
		case State.Opening:
			// Closes 1/14 of the remaining gap per frame, so the step depends on frame rate; from
			// 350 toward 400 the first step is about 3.6.
			Camera.main.orthographicSize += (cameraOrthographicTarget - Camera.main.orthographicSize) / 14f;
			UpdateDashAwakeness();
			UpdateLogoOpenness();
			break;
		case State.Closing:
			UpdateLogoOpenness();
			break;
		case State.Closed:
			UpdateDashAwakeness();
			UpdateLogoOpenness();
			break;
		}
		UpdateDashBreath();
		ApplyValues();
	}

	private void UpdateDashBreath()
	{
		breathCycle += breathCycleVel * (Time.deltaTime * GameVisualProperties.WorldTimeScale);
		// Wrapping keeps breathCycle within one period so the half test below stays valid.
		if (breathCycle > Mathf.PI * 2f)
		{
			breathCycle -= Mathf.PI * 2f;
		}
		breathCycleEffect = (Mathf.Cos(breathCycle) + 1f) * 0.5f;
		// In the first half of the period the value is still falling from 1 to 0, and raising it
		// to 1.7 makes it drop faster; for example, 0.5 becomes about 0.31.
		breathCycleEffect = Mathf.Pow(breathCycleEffect, (breathCycle < Mathf.PI) ? 1.7f : 1f);
	}

	private void UpdateDashAwakeness()
	{
		if (currentState != State.Closed)
		{
			dashAwakeness += (1f - dashAwakeness) / 6.5f;
		}
	}

	private void UpdateLogoOpenness()
	{
		if (currentState == State.Opening)
		{
			logoOpenness += (1f - logoOpenness) / 22f;
		}
		else
		{
			// Outside Opening the alpha falls by 0.0025 per frame, about 400 frames from 1 to 0.
			logoOpenness -= 0.0025f;
		}
	}

	private void ApplyValues()
	{
		// breathCycleEffect is in [0,1], so the sine term adds at most about 0.084 to the dash
		// width and about 0.5 to the aura scale.
		sprite_dash.transform.localScale = new Vector3((1f + Mathf.Sin(breathCycleEffect) * 0.1f) * Mathf.Max(0f, dashAwakeness), 1f, 1f);
		sprite_dashAura.transform.localScale = Vector3.one * (1f + Mathf.Sin(breathCycleEffect) * 0.6f);
		if (currentState == State.Opening)
		{
			dashStreetGO.transform.localScale = Vector3.one * (1.5f - logoOpenness * 0.2f);
		}
		sprite_logo.color = new Color(1f, 1f, 1f, logoOpenness);
		sprite_dashAura.color = new Color(1f, 1f, 1f, Mathf.Max(0f, dashAwakeness));
		sprite_street.color = new Color(1f, 1f, 1f, Mathf.Max(0f, dashAwakeness));
	}
}
