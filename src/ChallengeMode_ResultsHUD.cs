/*
 * Shows the results panel. Slots 0 to 2 hold fixed Gold, Silver and Bronze medals, and each child
 * graphic's original alpha is recorded in Awake. OnFinishChallenge fills in the texts and animates
 * the medals with an extra 2 s delay. After 1.3 s of unscaled time, Update fades and shrinks the
 * whole panel in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMode_ResultsHUD : MonoBehaviour {

	[SerializeField] ChallengeMedal[] targetMedals;
	[SerializeField] FormattedDecimalTexts[] fdts_targetValues;
	[SerializeField] FormattedDecimalTexts fdt_thisValue;
	[SerializeField] FormattedDecimalTexts fdt_bestValue;
	[SerializeField] ChallengeNameDisplay challengeNameDisplay;
	Graphic[] allGraphics;

	bool isFadingIn;
	float masterAlpha;
	float timeUntilFadeIn;

	float[] graphicAlphaDefaults;

	void Awake () {
		targetMedals[0].SetRank(ChallengeRank.Gold);
		targetMedals[1].SetRank(ChallengeRank.Silver);
		targetMedals[2].SetRank(ChallengeRank.Bronze);
		// The original alphas are captured once here, so each change to the master alpha scales
		// the authored alpha instead of compounding on the last one.
		allGraphics = GetComponentsInChildren<Graphic>();
		graphicAlphaDefaults = new float[allGraphics.Length];
		for (int n = 0; n < allGraphics.Length; n++) {
			graphicAlphaDefaults[n] = allGraphics[n].color.a;
		}
	}

	void SetMasterAlpha (float _masterAlpha) {
		masterAlpha = Mathf.Min(1f, _masterAlpha);
		ApplyMasterAlpha();
	}

	void ApplyMasterAlpha () {
		for (int n = 0; n < allGraphics.Length; n++) {
			GameUtils.SetUIGraphicAlpha(allGraphics[n], graphicAlphaDefaults[n] * masterAlpha);
		}
		// The panel scale runs from 1.8 at alpha 0 down to 1.0 at full alpha.
		float masterScale = 1.8f - (masterAlpha * 0.8f);
		transform.localScale = Vector3.one * masterScale;
	}

	public void OnFinishChallenge (Challenge challenge, float thisValue) {
		gameObject.SetActive(true);
		bool isTimeChallenge = ChallengesManager.IsTimeChallenge(challenge);
		challengeNameDisplay.SetChallengeText(challenge);
		for (int n = 0; n < targetMedals.Length; n++) {
			targetMedals[n].AnimateMedalIn(challenge.BestRank, 2f);
			// Medals, value texts and TargetValues share an index, so fdts_targetValues and
			// TargetValues need at least as many entries as targetMedals.
			fdts_targetValues[n].UpdateText(challenge.TargetValues[n], isTimeChallenge);
		}
		fdt_thisValue.UpdateText(thisValue, isTimeChallenge);
		fdt_bestValue.UpdateText(challenge.BestValue, isTimeChallenge);
		
		SetMasterAlpha(0f);
		timeUntilFadeIn = 1.3f;
		isFadingIn = true;
	}

	void Update () {
		if (isFadingIn) {
			if (timeUntilFadeIn > 0) {
				timeUntilFadeIn -= Time.unscaledDeltaTime;
			} else if (masterAlpha < 1f) {
				// Each frame closes a ninth of the remaining gap, 0 → 0.111 → 0.210, so the alpha
				// approaches 1 without passing it.
				SetMasterAlpha(masterAlpha + (1-masterAlpha) / 9);
			}
		}
	}

}
