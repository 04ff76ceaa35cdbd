/*
 * The ambient loop heard in world select. It plays all the time at a volume of the music volume
 * times MusicController's WorldViewAmbientLoopVolume (how far the camera shows world select), so it
 * is silent in gameplay. MusicController calls ApplyVolume when that amount changes; a change of
 * the music volume applies it too.
 */
using UnityEngine;

public class WorldViewAmbientLoop : MonoBehaviour {

	[SerializeField] private AudioSource audioSource;
	[SerializeField] private MusicController musicControllerRef;

	private void Awake() {
		if (audioSource == null) {
			audioSource = GetComponent<AudioSource>();
		}
		if (musicControllerRef == null) {
			musicControllerRef = FindObjectOfType<MusicController>();
		}
	}

	private void Start() {
		audioSource.loop = true;
		ApplyVolume();
		if (!audioSource.isPlaying) {
			audioSource.Play();
		}
		GameManagers.Instance.SoundManager.SetMusicVolumeEvent += OnMusicVolumeSet;
	}

	private void OnDestroy() {
		GameManagers.Instance.SoundManager.SetMusicVolumeEvent -= OnMusicVolumeSet;
	}

	private void OnMusicVolumeSet(float _musicVolume) {
		ApplyVolume();
	}

	public void ApplyVolume() {
		float loopVolume = (musicControllerRef != null) ? musicControllerRef.WorldViewAmbientLoopVolume : 0f;
		audioSource.volume = loopVolume * GameManagers.Instance.SoundManager.Volume_Music;
	}
}
