/*
 * Plays the game's sound effects. It keeps a small pool of AudioSources on its own GameObject
 * (found by name, "SfxController", by props) and plays each sound on a free one, or on the one
 * that started longest ago when all are busy. A sound's volume is scaled by the player's sound
 * effects volume; it can be delayed, started part-way, pitched, or given a slightly random pitch.
 * Sounds of props play from the prop's level: in full in the current level, softer in a level
 * next to it, and not at all further away. A positioned sound is full on screen and fades out
 * over one screen beyond its edges.
 */
using UnityEngine;

public class SfxController : MonoBehaviour
{
	#region Private variables

	private const int NUM_SOURCES = 12;
	private const float RANDOM_PITCH_RANGE = 0.08f;
	private const float CONNECTED_LEVEL_VOLUME_SCALE = 0.4f;
	private const float WORLD_UNITS_PER_LEVEL_UNIT = 0.05f;

	private AudioSource[] sources;
	private float[] sourceStartTimes;

	#endregion


	#region Initialization

	private void Awake()
	{
		sources = new AudioSource[NUM_SOURCES];
		sourceStartTimes = new float[NUM_SOURCES];
		for (int i = 0; i < NUM_SOURCES; i++)
		{
			sources[i] = gameObject.AddComponent<AudioSource>();
			sources[i].playOnAwake = false;
			sources[i].loop = false;
		}
	}

	#endregion


	#region Public methods

	public void PlaySound(AudioClip _clip, float _volume)
	{
		PlaySound(_clip, _volume, 0f, 1f, 0f, false);
	}

	public void PlaySound(AudioClip _clip, float _volume, bool _doRandomizePitch)
	{
		PlaySound(_clip, _volume, 0f, 1f, 0f, _doRandomizePitch);
	}

	/// <summary>
	/// Plays a sound from _posGlobal (in level units), softer the further off screen it is, after
	/// _delay seconds.
	/// </summary>
	public void PlaySound(AudioClip _clip, Vector2 _posGlobal, float _volume, bool _doRandomizePitch, float _delay)
	{
		PlaySound(_clip, _volume * GetVolumeScaleFromPos(_posGlobal), _delay, 1f, 0f, _doRandomizePitch);
	}

	/// <summary>
	/// The full form: volume (0 to 1, before the sound effects volume), delay in seconds, pitch,
	/// the time into the clip to start from, and whether to vary the pitch a little at random.
	/// </summary>
	public void PlaySound(AudioClip _clip, float _volume, float _delay, float _pitch, float _startTime, bool _doRandomizePitch)
	{
		float volume = _volume * GameManagers.Instance.SoundManager.Volume_Sfx;
		if (_clip == null || volume <= 0f)
		{
			return;
		}

		int index = GetSourceIndexToPlayOn();
		AudioSource source = sources[index];
		sourceStartTimes[index] = Time.unscaledTime + _delay;

		source.Stop();
		source.clip = _clip;
		source.volume = volume;
		source.time = Mathf.Max(0f, _startTime);
		source.pitch = _doRandomizePitch ? _pitch * Random.Range(1f - RANDOM_PITCH_RANGE, 1f + RANDOM_PITCH_RANGE) : _pitch;

		if (_delay > 0f)
		{
			source.PlayDelayed(_delay);
		}
		else
		{
			source.Play();
		}
	}

	/// <summary>
	/// Plays a prop's sound from its level: in full when the level is the current one, softer
	/// when it is directly connected to it, and not at all otherwise.
	/// </summary>
	public void PlaySoundInLevel(Level _level, AudioClip _clip, Vector2 _posGlobal, float _volume, bool _doRandomizePitch)
	{
		if (_level == null)
		{
			return;
		}

		float volume = _volume;
		if (!_level.IsCurrentLevel)
		{
			if (!_level.IsDirectlyConnectedToCurrentLevel)
			{
				return;
			}
			volume *= CONNECTED_LEVEL_VOLUME_SCALE;
		}

		PlaySound(_clip, _posGlobal, volume, _doRandomizePitch, 0f);
	}

	#endregion


	#region Private methods

	private int GetSourceIndexToPlayOn()
	{
		int oldestIndex = 0;
		for (int i = 0; i < NUM_SOURCES; i++)
		{
			if (!sources[i].isPlaying && Time.unscaledTime >= sourceStartTimes[i])
			{
				return i;
			}
			if (sourceStartTimes[i] < sourceStartTimes[oldestIndex])
			{
				oldestIndex = i;
			}
		}
		return oldestIndex;
	}

	private float GetVolumeScaleFromPos(Vector2 _posGlobal)
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return 1f;
		}

		Vector3 viewportPos = cam.WorldToViewportPoint(new Vector3(_posGlobal.x, _posGlobal.y, 0f) * WORLD_UNITS_PER_LEVEL_UNIT);
		float outsideX = Mathf.Max(0f, Mathf.Abs(viewportPos.x - 0.5f) - 0.5f);
		float outsideY = Mathf.Max(0f, Mathf.Abs(viewportPos.y - 0.5f) - 0.5f);
		return 1f - Mathf.Clamp01(Mathf.Max(outsideX, outsideY));
	}

	#endregion
}
