/*
 * Plays two looping ambient sounds and sets their volume every frame. The first follows the
 * player's speed while the player's head is on a flourish street. The second ramps in while carts
 * are obediently pulling. The cart events only set a flag that Update reads. Both loops then pass
 * through one shared routine that scales by the sound-effects volume, plays or pauses the source
 * around a small threshold, and matches pitch to the current song.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using DigitalRuby.Tween;

public class SpecialMusicFeedbackController : MonoBehaviour
{
    //===========================================================
    // FIELDS
    //===========================================================

    // INSPECTOR REFERENCES 

    [SerializeField] private AudioSource flourishStreetLoop;
    [SerializeField] private AudioSource obedientPullingLoop;


    // AUDIO

    private bool isObedientPulling;

    private float flourishStreetLoopVolume;
    private float obedientPullingLoopVolume;


    [SerializeField] private GameController gameControllerRef;

    //===========================================================
    // PROPERTIES
    //===========================================================
    private Player PlayerRef
    { get { return gameControllerRef.Player; } }

    //===========================================================
    // FUNCTIONS
    //===========================================================

    private void Start()
    {
        // Paired with the unsubscribes in OnDestroy, so the handlers are removed when this object
        // is destroyed.
        GameManagers.Instance.EventManager.CartStartObedientPullingEvent += OnCartStartObedientPulling;
        GameManagers.Instance.EventManager.NoCartsObedientPullingEvent += OnNoCartsObedientPulling;
    }
    private void OnDestroy()
    {
        GameManagers.Instance.EventManager.CartStartObedientPullingEvent -= OnCartStartObedientPulling;
        GameManagers.Instance.EventManager.NoCartsObedientPullingEvent -= OnNoCartsObedientPulling;
    }

    //===========================================================
    // EVENTS

    private void OnCartStartObedientPulling(Cart cart)
    {
        // Starts the source right away; the per-frame ramp then raises its volume from its current
        // level, so it fades in rather than jumping.
        obedientPullingLoop.Play();
        isObedientPulling = true;
    }
    private void OnNoCartsObedientPulling()
    {
        // Only clears the flag; the loop fades out by 0.08 per frame and is paused once its volume
        // reaches the threshold.
        isObedientPulling = false;
    }

    //===========================================================
    // UPDATE

    private void Update()
    {
        UpdateFlourishStreetLoop();
        UpdateObedientPullingLoop();
    }


    private void UpdateFlourishStreetLoop()
    {
        if (PlayerRef != null && !PlayerRef.IsDead && PlayerRef.Head != null
          && PlayerRef.Head.Street.IsFlourishStreet)
        {
            // The target runs from 0.05 at standstill to 0.25 at speed 5 or more; for example,
            // speed 2.5 gives InverseLerp 0.5 and a target of 0.15.
            float targetVolume = 0.05f +
              Mathf.InverseLerp(0, 5, Mathf.Abs(PlayerRef.Speed)) * 0.20f;
            // Closes one eighth of the remaining gap each frame, an exponential ease toward the
            // target.
            flourishStreetLoopVolume += (targetVolume - flourishStreetLoopVolume) / 8;
        }
        else
        {
            // Off the street or after death, the volume decays more slowly, losing one twentieth
            // of what is left per frame.
            flourishStreetLoopVolume += (0 - flourishStreetLoopVolume) / 20;
        }

        UpdateAudioLoopProperties(flourishStreetLoop, flourishStreetLoopVolume);
    }


    private void UpdateObedientPullingLoop()
    {
        if (isObedientPulling)
        {
            // A linear ramp capped at 1: from silence it takes 12 frames to reach full volume, and
            // 13 frames at 0.08 to fall back to 0.
            obedientPullingLoopVolume = Mathf.Min(1.0f, obedientPullingLoopVolume + 0.09f);
        }
        else
        {
            obedientPullingLoopVolume = Mathf.Max(0.0f, obedientPullingLoopVolume - 0.08f);
        }

        UpdateAudioLoopProperties(obedientPullingLoop, obedientPullingLoopVolume);
    }
    private void UpdateAudioLoopProperties(AudioSource _audio, float _volume)
    {
        _volume *= GameManagers.Instance.SoundManager.Volume_Sfx;

        _audio.volume = _volume;

        // The 0.001 threshold picks play or pause, so a zero sfx volume also pauses both loops;
        // pausing keeps the playback position for when the source resumes.
        if (_volume > 0.001f && !_audio.isPlaying)
        { _audio.Play(); }
        if (_volume <= 0.001f && _audio.isPlaying)
        { _audio.Pause(); }

        // (Synchronize to music)
        if (_audio.isPlaying)
        {
            _audio.pitch = GameManagers.Instance.DataManager.currentSongPitchScaleFromE;
        }
    }
}
