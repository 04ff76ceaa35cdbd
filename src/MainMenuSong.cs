/*
 * Plays the title music on two tracks from one object that survives scene loads. A static instance
 * makes any later copy destroy itself in Awake. Start applies the current music volume and
 * subscribes to volume changes, and OnDestroy unsubscribes.
 */
using UnityEngine;

// Independent GameObject to play on main menu.
// Also can be muted by external calls.
public class MainMenuSong : MonoBehaviour
{
	[SerializeField] private AudioSource
		track_instruments;

	[SerializeField] private AudioSource
		track_percussion;

	private SoundManager soundManager;

	private static MainMenuSong instance;

	private void Awake ()
	{
		if (instance != null && instance != this)
		{
			DestroyImmediate(gameObject);
			// Returning here keeps the duplicate from replacing the stored instance.
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Start ()
	{
		soundManager = GameManagers.Instance.SoundManager;
		ApplyMusicVolume();

		GameManagers.Instance.SoundManager.SetMusicVolumeEvent += OnMusicVolumeSet;
	}

	private void OnDestroy ()
	{
		GameManagers.Instance.SoundManager.SetMusicVolumeEvent -= OnMusicVolumeSet;
	}

	private void OnMusicVolumeSet (float _musicVolume)
	{
		ApplyMusicVolume();
	}

	public void DestroySelf ()
	{
		// Clearing the instance first lets a later copy take over instead of destroying itself.
		instance = null;
		DestroyImmediate(gameObject);
	}

	private void ApplyMusicVolume ()
	{
		float volume = soundManager.Volume_Music;
		track_instruments.volume = volume;
		// Both tracks always share the music volume.
		track_percussion.volume = volume;
	}

	public void SetPercussionTrackMuted (bool isMuted)
	{
		// Mute leaves the volume untouched, so unmuting restores the current music volume.
		track_percussion.mute = isMuted;
	}
}
