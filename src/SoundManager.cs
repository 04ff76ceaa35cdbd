/*
 * Holds the music and sound-effects volumes, each from 0 (off) to 1, loaded from the save when it
 * is built and saved whenever one is set. Setting the music volume raises SetMusicVolumeEvent, so
 * songs that are already playing follow it; sound effects read Volume_Sfx each time they play.
 */
using UnityEngine;

public class SoundManager
{
	#region Private variables

	private const float DEFAULT_VOLUME = 1f;

	private float volume_music;
	private float volume_sfx;

	#endregion


	#region Events

	public event EventManager.FloatAction SetMusicVolumeEvent;

	#endregion


	#region Public properties

	public float Volume_Music { get { return volume_music; } }
	public float Volume_Sfx { get { return volume_sfx; } }

	#endregion


	#region Public methods

	public SoundManager()
	{
		volume_music = Mathf.Clamp01(PlayerPrefs.GetFloat(SaveKeys.VOLUME_MUSIC, DEFAULT_VOLUME));
		volume_sfx = Mathf.Clamp01(PlayerPrefs.GetFloat(SaveKeys.VOLUME_SFX, DEFAULT_VOLUME));
	}

	public void SetVolume_Music(float _volume)
	{
		volume_music = Mathf.Clamp01(_volume);
		PlayerPrefs.SetFloat(SaveKeys.VOLUME_MUSIC, volume_music);
		PlayerPrefs.Save();

		if (SetMusicVolumeEvent != null)
		{
			SetMusicVolumeEvent(volume_music);
		}
	}

	public void SetVolume_Sfx(float _volume)
	{
		volume_sfx = Mathf.Clamp01(_volume);
		PlayerPrefs.SetFloat(SaveKeys.VOLUME_SFX, volume_sfx);
		PlayerPrefs.Save();
	}

	#endregion
}
