/*
 * One piece of music, loaded from a Prefabs/Songs/Song_<ID> prefab and kept as a child of the
 * MusicController (named after its ID, so MusicController finds it again). A song is layered: an
 * optional intro, a core loop heard all the time, and loops that join while the player is in a
 * cart, enemies are about, focus-prop carts are in view or echo enemies are in the level. All the
 * layers play in sync from the song's own clock; switching a layer on or off only changes its
 * volume. The song is transposed from its core key to any key (in semitones from E), which sets
 * the pitch of every layer, and the beat (MusicController's quarter-note timing) follows the
 * tempo and that pitch. Its volume is the fade volume times the gameplay song volume of the
 * MusicController times the player's music volume.
 */
using UnityEngine;

public class Song : MonoBehaviour
{
	#region Serialized fields

	[SerializeField] private string songID;
	[SerializeField] private float bpm = 120f;
	[SerializeField] private float corePitchDifferenceFromE = 0f;

	[SerializeField] private AudioClip introClip;
	[SerializeField] private float introDuration = 0f;
	[SerializeField] private AudioClip coreLoopClip;
	[SerializeField] private AudioClip playerInCartLoopClip;
	[SerializeField] private AudioClip enemyLoopClip;
	[SerializeField] private AudioClip focusPropCartsLoopClip;
	[SerializeField] private AudioClip echoEnemyLoopClip;

	#endregion


	#region Private variables

	private const float DEFAULT_FADE_DURATION = 1f;
	private const float LAYER_FADE_SPEED = 2f;				// layer volume change per second
	private const float ECHO_STUTTER_CHANCE_PER_BEAT = 0.2f;
	private const float ECHO_STUTTER_DURATION_BEATS = 0.5f;

	private const int LAYER_CORE = 0;
	private const int LAYER_PLAYER_IN_CART = 1;
	private const int LAYER_ENEMY = 2;
	private const int LAYER_FOCUS_PROP_CARTS = 3;
	private const int LAYER_ECHO_ENEMY = 4;
	private const int NUM_LAYERS = 5;

	private AudioSource introSource;
	private AudioSource[] layerSources;
	private float[] layerVolumes;
	private float[] layerVolumeTargets;

	private bool hasCreatedSources;
	private bool isActive;
	private bool isPlaying;
	private bool isPlayingIntro;
	private float songTime;						// seconds into the loop, at the song's own tempo
	private float introTimeLeft;

	private float currentKeyDifferenceFromE;
	private float pitchScale = 1f;

	private float volume_fade = 0f;
	private float volume_fadeStart;
	private float volume_fadeTarget;
	private float fadeDuration;
	private float fadeTimeElapsed;
	private bool isDeactivatingWhenFaded;

	private bool doPlayRandomEchoStutter;
	private int lastBeatIndex = -1;
	private float echoStutterTimeLeft;

	#endregion


	#region Public properties

	public string SongID { get { return songID; } }
	public float BPM { get { return bpm; } }
	public float CorePitchDifferenceFromE { get { return corePitchDifferenceFromE; } }
	public float CurrentKeyDifferenceFromE { get { return currentKeyDifferenceFromE; } }
	public float Volume_Fade { get { return volume_fade; } }

	private float SecondsPerBeat { get { return 60f / bpm; } }

	#endregion


	#region Initialization

	public void Initialize(MusicController _musicController)
	{
		CreateSources();
		if (string.IsNullOrEmpty(songID))
		{
			songID = gameObject.name.Replace("(Clone)", string.Empty).Replace("Song_", string.Empty).Trim();
		}
		gameObject.name = songID;
		transform.SetParent(_musicController.transform);
		currentKeyDifferenceFromE = corePitchDifferenceFromE;
	}

	private void Awake()
	{
		CreateSources();
	}

	private void Start()
	{
		GameManagers.Instance.SoundManager.SetMusicVolumeEvent += OnMusicVolumeSet;
	}

	private void OnDestroy()
	{
		GameManagers.Instance.SoundManager.SetMusicVolumeEvent -= OnMusicVolumeSet;
	}

	private void CreateSources()
	{
		if (hasCreatedSources)
		{
			return;
		}
		hasCreatedSources = true;

		introSource = CreateSource(introClip, false);

		AudioClip[] clips = new AudioClip[] { coreLoopClip, playerInCartLoopClip, enemyLoopClip, focusPropCartsLoopClip, echoEnemyLoopClip };
		layerSources = new AudioSource[NUM_LAYERS];
		layerVolumes = new float[NUM_LAYERS];
		layerVolumeTargets = new float[NUM_LAYERS];
		for (int i = 0; i < NUM_LAYERS; i++)
		{
			layerSources[i] = CreateSource(clips[i], true);
		}

		// The core loop is always heard.
		layerVolumes[LAYER_CORE] = layerVolumeTargets[LAYER_CORE] = 1f;
	}

	private AudioSource CreateSource(AudioClip _clip, bool _loop)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = _clip;
		source.loop = _loop;
		source.playOnAwake = false;
		source.volume = 0f;
		return source;
	}

	#endregion


	#region Public methods

	public float GetTime()
	{
		return songTime;
	}

	public bool IsPlayingIntro()
	{
		return isPlayingIntro;
	}

	/// <summary>
	/// Makes this the song that is heard: from _time (seconds into the loop), fading in over
	/// _fadeIn seconds (a negative duration takes the default, 0 is immediate), in the key
	/// _keyDiffFromE semitones from E (NaN keeps the song's own key), with its intro if asked.
	/// </summary>
	public void Activate(float _time, float _fadeIn, float _keyDiffFromE, bool _doPlayIntro)
	{
		CreateSources();

		isActive = true;
		isDeactivatingWhenFaded = false;
		songTime = Mathf.Max(0f, _time);

		SetKeyDifferenceFromE(float.IsNaN(_keyDiffFromE) ? corePitchDifferenceFromE : _keyDiffFromE);

		if (_fadeIn == 0f)
		{
			SetVolume_Fade(1f);
		}
		else
		{
			SetVolume_Fade(0f);
			SetVolumeTarget_Fade(1f, _fadeIn < 0f ? DEFAULT_FADE_DURATION : _fadeIn);
		}

		Play(_doPlayIntro);
	}

	/// <summary>
	/// Fades the song out over _fadeOut seconds (negative for the default) and then pauses it,
	/// keeping its place.
	/// </summary>
	public void Deactivate(float _fadeOut)
	{
		isActive = false;
		if (_fadeOut == 0f)
		{
			SetVolume_Fade(0f);
			Pause();
			return;
		}

		SetVolumeTarget_Fade(0f, _fadeOut < 0f ? DEFAULT_FADE_DURATION : _fadeOut);
		isDeactivatingWhenFaded = true;
	}

	public void Play(bool _doPlayIntro)
	{
		CreateSources();

		if (_doPlayIntro && introClip != null)
		{
			isPlayingIntro = true;
			introTimeLeft = introDuration > 0f ? introDuration : introClip.length;
			songTime = 0f;
			introSource.Play();
			StopLayers();
		}
		else if (_doPlayIntro)
		{
			songTime = 0f;
			RestartLayers();
		}
		else if (!isPlaying)
		{
			RestartLayers();
		}

		isPlaying = true;
		ApplyVolume();
	}

	public void Pause()
	{
		isPlaying = false;
		isPlayingIntro = false;
		if (introSource != null)
		{
			introSource.Pause();
		}
		if (layerSources != null)
		{
			for (int i = 0; i < NUM_LAYERS; i++)
			{
				layerSources[i].Pause();
			}
		}
	}

	public void SetVolume_Fade(float _volume)
	{
		volume_fade = Mathf.Clamp01(_volume);
		volume_fadeTarget = volume_fade;
		fadeDuration = 0f;
		ApplyVolume();
	}

	public void SetVolumeTarget_Fade(float _targetVolume, float _duration)
	{
		volume_fadeStart = volume_fade;
		volume_fadeTarget = Mathf.Clamp01(_targetVolume);
		fadeDuration = Mathf.Max(0f, _duration);
		fadeTimeElapsed = 0f;
		if (fadeDuration == 0f)
		{
			SetVolume_Fade(volume_fadeTarget);
		}
	}

	public void ApplyVolume()
	{
		if (layerSources == null)
		{
			return;
		}

		float volume = volume_fade * GameManagers.Instance.SoundManager.Volume_Music;
		MusicController musicController = transform.parent != null ? transform.parent.GetComponent<MusicController>() : null;
		if (musicController != null)
		{
			volume *= musicController.GameplaySongVolume;
		}

		introSource.volume = volume;
		for (int i = 0; i < NUM_LAYERS; i++)
		{
			float layerVolume = layerVolumes[i];
			if (i == LAYER_CORE && echoStutterTimeLeft > 0f)
			{
				layerVolume = 0f;
			}
			layerSources[i].volume = volume * layerVolume;
		}
	}

	public void UpdateSongFromCartsInCurrentLevel(bool _doEngagePlayerInCartLoop, bool _doEngageEnemyLoop, bool _doEngageFocusPropCartsLoop, bool _doPlayRandomEchoStutter, bool _doEngageEchoEnemyLoop)
	{
		CreateSources();

		layerVolumeTargets[LAYER_PLAYER_IN_CART] = _doEngagePlayerInCartLoop ? 1f : 0f;
		layerVolumeTargets[LAYER_ENEMY] = _doEngageEnemyLoop ? 1f : 0f;
		layerVolumeTargets[LAYER_FOCUS_PROP_CARTS] = _doEngageFocusPropCartsLoop ? 1f : 0f;
		layerVolumeTargets[LAYER_ECHO_ENEMY] = _doEngageEchoEnemyLoop ? 1f : 0f;
		doPlayRandomEchoStutter = _doPlayRandomEchoStutter;
	}

	#endregion


	#region Private methods

	private void SetKeyDifferenceFromE(float _keyDiffFromE)
	{
		currentKeyDifferenceFromE = _keyDiffFromE;
		pitchScale = Mathf.Pow(2f, (currentKeyDifferenceFromE - corePitchDifferenceFromE) / 12f);

		introSource.pitch = pitchScale;
		for (int i = 0; i < NUM_LAYERS; i++)
		{
			layerSources[i].pitch = pitchScale;
		}
	}

	private void RestartLayers()
	{
		isPlayingIntro = false;
		for (int i = 0; i < NUM_LAYERS; i++)
		{
			layerSources[i].Play();
		}
	}

	private void StopLayers()
	{
		for (int i = 0; i < NUM_LAYERS; i++)
		{
			layerSources[i].Stop();
		}
	}

	private void Update()
	{
		if (!hasCreatedSources)
		{
			return;
		}

		float deltaTime = Time.unscaledDeltaTime;

		UpdateFade(deltaTime);

		if (isPlaying)
		{
			UpdatePlayback(deltaTime);
		}

		for (int i = 0; i < NUM_LAYERS; i++)
		{
			layerVolumes[i] = Mathf.MoveTowards(layerVolumes[i], layerVolumeTargets[i], LAYER_FADE_SPEED * deltaTime);
		}

		ApplyVolume();
	}

	private void UpdateFade(float _deltaTime)
	{
		if (fadeDuration > 0f)
		{
			fadeTimeElapsed += _deltaTime;
			float t = Mathf.Clamp01(fadeTimeElapsed / fadeDuration);
			volume_fade = Mathf.Lerp(volume_fadeStart, volume_fadeTarget, t);
			if (t >= 1f)
			{
				fadeDuration = 0f;
			}
		}

		if (isDeactivatingWhenFaded && fadeDuration == 0f)
		{
			isDeactivatingWhenFaded = false;
			Pause();
		}
	}

	private void UpdatePlayback(float _deltaTime)
	{
		float songDeltaTime = _deltaTime * pitchScale;

		if (isPlayingIntro)
		{
			introTimeLeft -= songDeltaTime;
			if (introTimeLeft <= 0f)
			{
				songTime = 0f;
				RestartLayers();
			}
			return;
		}

		songTime += songDeltaTime;
		if (coreLoopClip != null && coreLoopClip.length > 0f && songTime >= coreLoopClip.length)
		{
			songTime %= coreLoopClip.length;
		}

		if (isActive)
		{
			UpdateBeat(songDeltaTime);
		}
	}

	/// <summary>
	/// Shares the beat with the game: the time between quarter notes as heard, and how far the
	/// current quarter note has gone (0 to 1). With echoes about, a beat now and then stutters:
	/// the core loop drops out for half a beat.
	/// </summary>
	private void UpdateBeat(float _songDeltaTime)
	{
		float beats = songTime / SecondsPerBeat;
		int beatIndex = Mathf.FloorToInt(beats);

		MusicController.timeBetweenQuarterNotes = SecondsPerBeat / pitchScale;
		MusicController.quarterNoteCount = beats - beatIndex;
		GameManagers.Instance.DataManager.currentSongPitchScaleFromE = Mathf.Pow(2f, currentKeyDifferenceFromE / 12f);

		if (echoStutterTimeLeft > 0f)
		{
			echoStutterTimeLeft -= _songDeltaTime;
		}
		if (beatIndex != lastBeatIndex)
		{
			lastBeatIndex = beatIndex;
			if (doPlayRandomEchoStutter && Random.value < ECHO_STUTTER_CHANCE_PER_BEAT)
			{
				echoStutterTimeLeft = SecondsPerBeat * ECHO_STUTTER_DURATION_BEATS;
			}
		}
	}

	private void OnMusicVolumeSet(float _musicVolume)
	{
		ApplyVolume();
	}

	#endregion
}
