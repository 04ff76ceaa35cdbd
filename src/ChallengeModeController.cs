/*
 * Runs a challenge through its states. Static calls pick a challenge and build its world data
 * before the gameplay scene opens, and Initialize then enters PreCountdown and locks input. When
 * the game starts at a level, a coroutine frames the camera, waits for Submit, plays the countdown
 * and unlocks input. The first nonzero movement switches to Playing, where FixedUpdate adds
 * elapsed time or scaled speed to currentValue. Reaching the finish line stores a lower value as
 * the new best and submits it. Being static, the challenge and state persist across scene loads,
 * and OnDestroy resets only the state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChallengeModeController : MonoBehaviour
{
	public enum ChallengeModeState
	{
		NoChallenge,
		PreCountdown,
		Countdown,
		WaitingForInputToPlay,
		Playing,
		Results
	}
	
	/// <summary>
	/// Static, so it is reset explicitly in OnDestroy and NullifyCurrentChallenge rather than with
	/// each new instance.
	/// </summary>
	private static ChallengeModeController.ChallengeModeState currentState = ChallengeModeController.ChallengeModeState.NoChallenge;

	private static bool isTimeChallenge;
	/// <summary>
	/// Holds seconds for a time challenge and otherwise the sum of |Speed| × 0.01 per physics step;
	/// the finish-line check treats lower as better.
	/// </summary>
	private float currentValue;

	[SerializeField] private AudioClip ac_startMoving = null;
	[SerializeField] private AudioClip ac_zoomIn = null;
	
	[SerializeField] private ChallengeModeCountdownHUD countdownHUD = null;
	[SerializeField] private ChallengeModeHUD challengeModeHUD = null;

	[SerializeField] private GameController gameControllerRef = null;
	[SerializeField] private SfxController sfxControllerRef = null;
	
	private static Challenge currentChallenge;
	/// <summary>
	/// Kept when NullifyCurrentChallenge clears currentChallenge, so the last run can still be read
	/// afterwards.
	/// </summary>
	private static Challenge lastPlayedChallenge;

	private Player playerRef;
	
	
	public static bool IsChallengeMode
	{
		get { return currentChallenge != null; }
	}

	public static bool IsTimeChallenge
	{
		get { return isTimeChallenge; }
	}

	public static Challenge CurrentChallenge
	{
		get { return currentChallenge; }
	}
	
	public static Challenge LastPlayedChallenge
	{
		get { return lastPlayedChallenge; }
	}

	public static ChallengeModeController.ChallengeModeState CurrentState
	{
		get { return currentState; }
	}

	/// <summary>
	/// True in PreCountdown, Countdown and Results during a challenge; outside a challenge, and
	/// once the player may move, pausing is allowed.
	/// </summary>
	public bool IsPausingProhibited
	{
		get { return IsChallengeMode && currentState != ChallengeModeState.WaitingForInputToPlay && currentState != ChallengeModeState.Playing; }
	}
	
	public float CurrentValue
	{
		get { return currentValue; }
	}
	
	
	public static void NullifyCurrentChallenge() 
	{
		currentChallenge = null;
		currentState = ChallengeModeState.NoChallenge;
	}

	/// <summary>
	/// Also resets the star values, so calling it again with the same challenge gives a fresh
	/// attempt; RestartChallenge relies on this.
	/// </summary>
	public static void SetCurrentChallenge(Challenge _challenge)
	{
		currentChallenge = _challenge;
		lastPlayedChallenge = _challenge;

		isTimeChallenge = ChallengesManager.IsTimeChallenge(currentChallenge);

		GameManagers.Instance.DataManager.MakeChallengeWorldData(_challenge);
		GameManagers.Instance.DataManager.starStatuses.ResetChallengeModeValues(currentChallenge);
	}

	public static void DEBUG_SetLastPlayedChallenge(Challenge _challenge)
	{
		lastPlayedChallenge = _challenge;
	}


	/// <summary>
	/// Reads the static challenge, so SetCurrentChallenge must run first for the run to enter
	/// PreCountdown with input locked.
	/// </summary>
	public void Initialize()
	{
		if (IsChallengeMode)
		{
			currentState = ChallengeModeState.PreCountdown;
			gameControllerRef.SetIsPlayerInputLocked(true);
		}
		else
		{
			currentState = ChallengeModeState.NoChallenge;
		}
	}

	private void Start()
	{
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += OnStartedGameAtLevel;
		GameManagers.Instance.EventManager.ReachChallengeModeFinishLineEvent += OnReachChallengeModeFinishLine;
	}

	private void OnDestroy()
	{
		// Without this, the static state would carry over to the next scene's instance.
		currentState = ChallengeModeState.NoChallenge;
		
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= OnStartedGameAtLevel;
		GameManagers.Instance.EventManager.ReachChallengeModeFinishLineEvent -= OnReachChallengeModeFinishLine;
	}

	public void RestartChallenge()
	{
		// Rebuilds world data and star values before the scene reopens.
		SetCurrentChallenge(currentChallenge);
		gameControllerRef.OpenGameplayScene();
	}

	public void PlayNextChallenge()
	{
		Challenge nextChallenge = GameManagers.Instance.ChallengesManager.GetNextChallenge(currentChallenge);
		
		SetCurrentChallenge(nextChallenge);
		gameControllerRef.OpenGameplayScene();
	}
	
	private void OnStartedGameAtLevel(Level currentLevel)
	{
		playerRef = gameControllerRef.Player;
		
		// The coroutine moves the state out of PreCountdown, so a later level start does not begin
		// a second countdown.
		if (IsChallengeMode && currentState == ChallengeModeState.PreCountdown)
		{
			StartCoroutine(PrepareAndBeginCountdownCoroutine());
		}
	}

	private void OnReachChallengeModeFinishLine()
	{
		currentState = ChallengeModeState.Results;
		
		gameControllerRef.SetIsPlayerInputLocked(true);

		// A stored best of zero or less counts as no record. For example, best 42.5 and current
		// 40.1 replaces and submits the score, while current 45 leaves it unchanged.
		if (currentChallenge.BestValue <= 0f || CurrentValue < currentChallenge.BestValue)
		{
			currentChallenge.BestValue = CurrentValue;

			GameManagers.Instance.LeaderboardManager.SubmitLeaderboardScore(currentChallenge, CurrentValue);
		}
		
		gameControllerRef.CameraController.OnReachChallengeModeFinishLine();

		challengeModeHUD.OnFinishChallenge();
		
		GameManagers.Instance.AnalyticsManager.OnFinishChallenge(currentChallenge.WorldIndex, currentChallenge.TrackName, currentChallenge.Type, CurrentValue, (int)currentChallenge.GetRank(CurrentValue));
	}

	private IEnumerator PrepareAndBeginCountdownCoroutine()
	{
		gameControllerRef.CameraController.OnPrepareChallengeCountdown();
		
		// Waits two frames after the camera is prepared before the HUD prompt is shown.
		yield return null;
		yield return null;
		
		challengeModeHUD.OnPrepareChallengeCountdown();

		// The state stays PreCountdown until Submit is pressed, so pausing stays prohibited while
		// the game waits.
		while (!GameManagers.Instance.InputManager.GetButtonDown_Submit())
		{
			yield return null;
		}
		
		currentState = ChallengeModeState.Countdown;
		
		
		challengeModeHUD.OnBeginChallengeCountdown();
		
		sfxControllerRef.PlaySound(ac_zoomIn, 1f, false);
		
		gameControllerRef.CameraController.OnBeginChallengeCountdown();
		
		// Realtime wait, so the 1.4 seconds pass even if the time scale is changed.
		yield return new WaitForSecondsRealtime(1.4f);

		countdownHUD.ShowGoText();
		
		gameControllerRef.SetIsPlayerInputLocked(false);
		// Input is unlocked here, but value accumulation waits for the first movement in
		// UpdateCumulativeValues.
		currentState = ChallengeModeState.WaitingForInputToPlay;
		
		GameManagers.Instance.AnalyticsManager.OnStartChallenge(currentChallenge.WorldIndex, currentChallenge.TrackName, currentChallenge.Type);
	}

	private void FixedUpdate()
	{
		if (IsChallengeMode)
		{
			UpdateCumulativeValues();
		}
	}

	private void UpdateCumulativeValues()
	{
		// Any nonzero input axes counts as starting to play.
		if (currentState == ChallengeModeState.WaitingForInputToPlay && gameControllerRef.Player.Controller.InputAxes != Vector2.zero)
		{
			currentState = ChallengeModeState.Playing;
			
			sfxControllerRef.PlaySound(ac_startMoving, 0.6f, true);
		}
		
		// Accumulation stops while the player is dead and after Results is set.
		if (currentState == ChallengeModeState.Playing && playerRef != null && !playerRef.IsDead)
		{
			if (isTimeChallenge)
			{
				// Inside FixedUpdate, deltaTime is the fixed step; with 0.02 seconds, 50 steps add
				// one second.
				currentValue += Time.deltaTime;
			}
			else
			{
				// Direction is ignored, so a speed of −300 adds 3 each step, the same as +300.
				currentValue += Mathf.Abs(playerRef.Speed) * 0.01f;
			}
		}
	}
}
