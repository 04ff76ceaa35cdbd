/*
 * Scripts a friend character that follows a fixed point path, and on the level keyed
 * "friendVictoryRegular" stages a timed cutscene around it. Reaching certain path indexes fires
 * camera moves, music cues and pauses. While timeUntilFinishedPausing is above zero the friend
 * slows by friction instead of moving at path speed. A single pending "special step" counts down
 * in FixedUpdate and then runs the next moment: reveal the player, exit after the star is
 * collected, then open the credits. On any other level the friend runs a short path and destroys
 * itself at its end.
 */
using UnityEngine;
using System.Collections;


public class FreeFinaleFriend_Regular : FreeFinaleFriend {

	private const int STEP_CAM_REVEAL_PLAYER_AGAIN = 0;
	private const int STEP_EXEUNT = 1;
	private const int STEP_CLOSE_SCENE = 2;
	
	private const string SOUND_PATH_FINAL_NOTE = "Audio/RegularFriendVictory_FinalNote";
	private const string SOUND_PATH_PRE_STAR_WIND_UP = "Audio/RegularFriendVictory_PreStarWindUp";
	private const string SOUND_PATH_STAR_CONSIDERATION = "Audio/RegularFriendVictory_StarConsideration";
	private const string SOUND_PATH_THANKFULNESS = "Audio/RegularFriendVictory_Thankfulness";

	
	/// <summary>
	/// Decides both which path DefineMyPathPoints builds and whether SetIndexInPath fires any
	/// moments.
	/// </summary>
	private bool isMyVictoryLevel;
	
	private FriendVictoriesController victoryControllerRef;
	private GameCameraController cameraControllerRef;
	private SfxController sfxControllerRef;
	
	private float topSpeed = 6; // for path - not for aiming at cart
	/// <summary>
	/// Seconds left in the current pause; -1 means no pause is running.
	/// </summary>
	private float timeUntilFinishedPausing = -1;
	/// <summary>
	/// Countdown to the one pending special step. Planning another step overwrites both this and
	/// plannedSpecialStepID, so a pending step can be replaced before it runs.
	/// </summary>
	private float timeUntilExecuteSpecialStep = -1;
	private int plannedSpecialStepID = -1;
	
	
	
	public FreeFinaleFriend_Regular() : base() {
	}
	
	
	
	
	/// <summary>
	/// The short path is shifted by pathPosOffset (-220, 80), and the victory path uses no offset.
	/// SetIndexInPath keys its moments on the victory path's point indexes (2, 7, 24, 32, 45), so
	/// inserting or removing points there moves every moment.
	/// </summary>
	protected override void DefineMyPathPoints() {
		if (!isMyVictoryLevel) {
			pathPosOffset = new Vector2(-220f, 80);
			pathPoints = new Vector2[]{
				new Vector2(980,120),
				new Vector2(1060,120),
				new Vector2(1260,120),
				new Vector2(1336,110),
				new Vector2(1380,93),
				new Vector2(1396,65),
				new Vector2(1388,38),
				new Vector2(1360,26),
				new Vector2(1326,35),
				new Vector2(1314,63),
				new Vector2(1327,92),
				new Vector2(1380,120),
				new Vector2(1464,149),
				new Vector2(1561,150),
				new Vector2(1605,123),
				new Vector2(1625,88),
				new Vector2(1614,52),
				new Vector2(1586,32),
				new Vector2(1545,27),
				new Vector2(1504,46),
				new Vector2(1489,83),
				new Vector2(1506,119),
				new Vector2(1591,173),
				new Vector2(1640,240),
				new Vector2(1652,302),
				new Vector2(1646,359),
				new Vector2(1660,400),
				new Vector2(1740,480),
				new Vector2(1766,529),
				new Vector2(1759,594),
				new Vector2(1724,646),
				new Vector2(1664,704),
				new Vector2(1641,798),
				new Vector2(1666,906),
				new Vector2(1719,1053),
				new Vector2(1760,1180),
			};
		} else {
			pathPosOffset = new Vector2(0f, 0);
			pathPoints = new Vector2[]{
				new Vector2(4980,-1160),
				new Vector2(5040,-1160),
				new Vector2(5180,-1140),
				new Vector2(5220,-1100),
				new Vector2(5240,-900),
				new Vector2(5220,-700),
				new Vector2(5160,-640),
				new Vector2(5060,-580),
				new Vector2(4900,-580),
				new Vector2(4800,-600),
				new Vector2(4780,-700),
				new Vector2(4800,-920),
				new Vector2(4760,-1120),
				new Vector2(4720,-1140),
				new Vector2(4620,-1100),
				new Vector2(4600,-1080),
				new Vector2(4607, -1040),
				new Vector2(4640,-1020),
				new Vector2(4680,-1040),
				new Vector2(4660,-1120),
				new Vector2(4620,-1100),
				new Vector2(4600,-1080),
				new Vector2(4607, -1040),
				new Vector2(4640,-1020),
				new Vector2(4680,-1040),
				new Vector2(4680,-1080),
				new Vector2(4660,-1100),
				new Vector2(4580,-1120),
				new Vector2(4540,-1100),
				new Vector2(4480,-1040),
				new Vector2(4460,-960),
				new Vector2(4500,-880),
				new Vector2(4600,-820),
				new Vector2(4740,-760),
				new Vector2(4820,-660),
				new Vector2(4840,-520),
				new Vector2(4820,-420),
				new Vector2(4760,-360),
				new Vector2(4660,-340),
				new Vector2(4480,-340),
				new Vector2(4340,-380),
				new Vector2(4285, -418),
				new Vector2(4261, -455),
				new Vector2(4260,-500),
				new Vector2(4300,-540),
				new Vector2(4338,-560),
				new Vector2(4391, -580),
				new Vector2(4426, -580),
				new Vector2(4460, -580),
				new Vector2(4640,-580),
				new Vector2(4700,-580),
			};
		}
	}
	
	
	public override Color GetPrimaryColor() {
		return Colors.GetFinaleFriendVersionOfColor(Colors.ENEMY_HEAD_LINE_COLOR);
	}

	/// <summary>
	/// The level flag is set before base.Initialize and StartUsingPath so that DefineMyPathPoints,
	/// which reads it, sees the right level. On the victory level the friend is kept at the path's
	/// end for the star scene; elsewhere it is destroyed when the path runs out.
	/// </summary>
	public void InitializeRegular(Cart _cartRef, FriendVictoriesController _friendVictoriesController, SfxController _sfxControllerRef) {
		victoryControllerRef = _friendVictoriesController;
		cameraControllerRef = victoryControllerRef.CameraControllerRef;
		sfxControllerRef = _sfxControllerRef;

		isMyVictoryLevel = (_cartRef.Head.Street.GetLevelRef ().LevelKey == "friendVictoryRegular");
		base.Initialize(_cartRef);
		StartUsingPath();
		
		if (isMyVictoryLevel) {
			doDestroySelfWhenHitEndOfPathPoints = false;
		} else {
			doDestroySelfWhenHitEndOfPathPoints = true;
		}
	}

	
	/// <summary>
	/// Zero sensitivity, together with the empty UpdateInputForce, leaves speed entirely to
	/// UpdateVel. frictionFVel 0.84 is the per-tick decay used while pausing.
	/// </summary>
	protected override void SetMovementProperties() {
		frictionAngle = 0.94f;
		frictionFVel = 0.84f;
		movementSensitivity = 0f;
		movementSensitivityAngle = 0f;
		
		SetPosBounds(new Rect());
	}
	
	
	/// <summary>
	/// Runs after the base index update, so each listed index starts its moment as the friend
	/// reaches that point. Order of the scene: 2 aims the camera at the star, 7 pauses and
	/// schedules the player reveal, 24 pans back, 32 zooms in and darkens the background, 45 pauses
	/// before the star.
	/// </summary>
	protected override void SetIndexInPath(int _index, float distPastStartTraveled) {
		base.SetIndexInPath(_index, distPastStartTraveled);
		
		if (!isMyVictoryLevel) {
			return;
		}
		
		if (indexInPath == 2) {
			Moment_PrePauseBeforeGoingDownToPlayer();
			
		} else if (indexInPath == 7) {
			Moment_PauseBeforeGoingDownToPlayer();
			
		} else if (indexInPath == 24) {
			Moment_BeginPanningBackToStar();
			
		} else if (indexInPath == 32) {
			Moment_BeginZoomingIntoStar();
			
		} else if (indexInPath == 45) {
			Moment_PauseBeforeCollectingStar();
			
		}
	}
	
	private void Moment_PrePauseBeforeGoingDownToPlayer() {
		cameraControllerRef.SetSpecialTargetValues(FriendVictoriesController.REGULAR_FRIENDS_STAR_SECOND_POS + levelRef.AbsolutePos, 1.2f, -1);
		cameraControllerRef.SetSpecialTargetViewLocSpeed(0.0028f, false);
		PlayMusicCue(SOUND_PATH_STAR_CONSIDERATION, 1);
	}
	private void Moment_PauseBeforeGoingDownToPlayer() {
		// The pause outlasts the 5-second reveal step by 1.5 seconds, so the camera is already
		// heading to the player before the friend moves on.
		timeUntilFinishedPausing = 6.5f;
		PlanSpecialStep(5f, STEP_CAM_REVEAL_PLAYER_AGAIN);
	}
	/// <summary>
	/// Places the player below the star's second position, rotated with the path, and frames them.
	/// When the rotation leaves vectors unchanged, the unit vector is (1, 0) and the point is (star
	/// x, 0) + (0, -1200) = (star x, -1200). The camera then aims at that point plus (0, 60) at
	/// zoom 1.4, shifted into absolute coordinates by the level position.
	/// </summary>
	private void Moment_RevealPlayerAgain() {
		// move cam to player:
		Vector2 unitPointingToCart = GameMathUtils.GetRotatedVector2(new Vector2(1, 0), pathRotationOffset);
		Vector2 pointGoingToPlayerNormally = new Vector2(FriendVictoriesController.REGULAR_FRIENDS_STAR_SECOND_POS.x * unitPointingToCart.x, FriendVictoriesController.REGULAR_FRIENDS_STAR_SECOND_POS.y * unitPointingToCart.y);
		pointGoingToPlayerNormally += GameMathUtils.GetRotatedVector2(new Vector2(0f, -1200f), pathRotationOffset);
		victoryControllerRef.PlayerRef.TeleportToStreetWithinLevelAtPos(pointGoingToPlayerNormally);
		
		cameraControllerRef.SetViewRectFrom(cameraControllerRef.ViewRect_Actual);
		Vector2 cameraTargetPos = pointGoingToPlayerNormally + GameMathUtils.GetRotatedVector2(new Vector2(0f, 60f), pathRotationOffset) + levelRef.AbsolutePos;
		cameraControllerRef.SetSpecialTargetValues(cameraTargetPos, 1.4f, 0);
		cameraControllerRef.SetSpecialTargetViewLocSpeed(0.0028f, false);
		PlayMusicCue(SOUND_PATH_THANKFULNESS, 2);
	}
	
	private void Moment_BeginPanningBackToStar() {
		cameraControllerRef.SetViewRectFrom(cameraControllerRef.ViewRect_Actual);
		cameraControllerRef.SetSpecialTargetValues(FriendVictoriesController.REGULAR_FRIENDS_STAR_SECOND_POS + levelRef.AbsolutePos, 0.8f, 0);
		cameraControllerRef.SetSpecialTargetViewLocSpeed(0.004f, false);
	}
	
	private void Moment_BeginZoomingIntoStar() {
		cameraControllerRef.SetViewRectFrom(cameraControllerRef.ViewRect_Actual);
		cameraControllerRef.SetViewRectFrom(cameraControllerRef.ViewRect_Actual);
		cameraControllerRef.SetSpecialTargetValues(FriendVictoriesController.REGULAR_FRIENDS_STAR_SECOND_POS + levelRef.AbsolutePos, 1.6f, 0f);
		cameraControllerRef.SetSpecialTargetViewLocSpeed(0.0012f, false);
		victoryControllerRef.SnuffBackgroundToBlackForRegularFriend();
		victoryControllerRef.GetRegularFriendsStar().SetAuraAlphaTarget(0.1f);
	}
	
	
	
	/// <summary>
	/// The wind-up cue starts 3 seconds into this 5-second pause.
	/// </summary>
	private void Moment_PauseBeforeCollectingStar() {
		timeUntilFinishedPausing = 5f;
		PlayMusicCue(SOUND_PATH_PRE_STAR_WIND_UP, 3);
	}
	
	
	
	/// <summary>
	/// Moving the index past the last point ends path following. The teleport follows 0.1 seconds
	/// later, and the exit step is timed to land as the 10.25-second pause runs out.
	/// </summary>
	private void Moment_PauseAfterCollectingStar() {
		timeUntilFinishedPausing = 10.25f;
		indexInPath = pathPoints.Length; // to stop movement
		StartCoroutine(TeleportToStarAndHaltVelocityCoroutine(0.10f));
		PlanSpecialStep(timeUntilFinishedPausing, STEP_EXEUNT); // 1
	}
	
	/// <summary>
	/// The final note plays with no delay and the credits are scheduled 9 seconds later. A
	/// frictionFVel of 1 makes any pause hold the current speed instead of decaying it.
	/// </summary>
	private void Moment_Exeunt() {
		frictionFVel = 1f;
		PlanSpecialStep(9.0f, STEP_CLOSE_SCENE); // 2
		PlayMusicCue(SOUND_PATH_FINAL_NOTE, .0f);
	}
	
	private void Moment_OpenCreditsLevel() {
		victoryControllerRef.OpenCreditsLevel ();
	}
	
	
	/// <summary>
	/// Zeroing fVel after the delay leaves the friend resting 8 units along local x from the star's
	/// second position.
	/// </summary>
	private IEnumerator TeleportToStarAndHaltVelocityCoroutine(float delay) {
		yield return new WaitForSeconds(delay);
		transform.localPosition = FriendVictoriesController.REGULAR_FRIENDS_STAR_SECOND_POS + new Vector2(8f, 0);
		fVel = 0;
	}
	
	
	
	
	private void PlanSpecialStep(float _delay, int _stepID) {
		timeUntilExecuteSpecialStep = _delay;
		plannedSpecialStepID = _stepID;
	}
	/// <summary>
	/// The plan is cleared before dispatching, so a moment that plans the next step (Exeunt plans
	/// the credits) is not wiped out afterwards. An unknown ID does nothing.
	/// </summary>
	private void ExecutePlannedSpecialStep() {
		int stepID = plannedSpecialStepID;
		timeUntilExecuteSpecialStep = -1;
		plannedSpecialStepID = -1;
		
		if (stepID == STEP_CAM_REVEAL_PLAYER_AGAIN) {
			Moment_RevealPlayerAgain();
		} else if (stepID == STEP_EXEUNT) {
			Moment_Exeunt();
		} else if (stepID == STEP_CLOSE_SCENE) {
			Moment_OpenCreditsLevel();
		}
	}
	
	
	private void PlayMusicCue(string _path, float _delay) {
		StartCoroutine(PlayMusicCueCoroutine(_path, _delay));
	}
	
	
	/// <summary>
	/// Resources.Load returns null for a missing path, and the as cast gives null for an asset that
	/// isn't a clip; in either case PlaySound receives null.
	/// </summary>
	private IEnumerator PlayMusicCueCoroutine(string _path, float _delay) {
		yield return new WaitForSeconds(_delay);
		Object clipObj = Resources.Load(_path);
		AudioClip clip = clipObj as AudioClip;
		sfxControllerRef.PlaySound(clip, 1f, false);
	}
	
	
	
	
	public override void OnCollectFriendsStar() {
		Moment_PauseAfterCollectingStar();
	}
	
	
	
	
	
	
	/// <summary>
	/// Inside FixedUpdate, Time.deltaTime is the fixed step, so both countdowns run in seconds. A
	/// step fires on the first tick its timer reaches zero; a timer at -1 is idle and never
	/// triggers.
	/// </summary>
	protected override void FixedUpdate() {
		base.FixedUpdate();
		
		if (timeUntilFinishedPausing > 0) {
			timeUntilFinishedPausing -= Time.deltaTime;
		}
		
		if (timeUntilExecuteSpecialStep > 0) {
			timeUntilExecuteSpecialStep -= Time.deltaTime;
			if (timeUntilExecuteSpecialStep <= 0) {
				ExecutePlannedSpecialStep();
			}
		}
		
	}
	
	/// <summary>
	/// While pausing, speed decays by frictionFVel each tick: 6, 5.04, 4.23 with 0.84. Otherwise
	/// speed is reset each tick to topSpeed scaled by Mathf.Lerp(1, 0.1, quarterNoteCount), which
	/// clamps t to [0,1]. A count of 0 gives 6, and any count from 1 up gives 0.6.
	/// </summary>
	protected override void UpdateVel() {
		if (timeUntilFinishedPausing > 0) {
			fVel *= frictionFVel;
		} else {
			fVel = topSpeed * Mathf.Lerp(1, .1f, MusicController.quarterNoteCount);
		}
	}
	/// <summary>
	/// Left empty so no input ever pushes the friend.
	/// </summary>
	protected override void UpdateInputForce() {}
	
}
