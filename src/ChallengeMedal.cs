/*
 * Shows one challenge medal whose icon sprite is loaded by the integer value of its rank. The icon
 * shows only when the medal is earned and its rank is not None, and the front aura shows only on
 * an earned Gold medal. SetRank and SetIsEarned each refresh the visuals, so they can be called in
 * either order. AnimateMedalIn decides whether the medal is earned from the player's best rank,
 * waits a delay that depends on the rank, fades and shrinks the icon in, and then spawns a landing
 * effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeMedal : MonoBehaviour {

	/// <summary>
	/// Base alphas for the back aura and the backing, which UpdateAlphaFromChallengeTileIsLocked
	/// scales down when the tile is locked.
	/// </summary>
	const float auraBackAlphaNeutral = 55f/255f;
	const float backingAlphaNeutral = 171f/255f;

	[SerializeField] Image backingImage;
	[SerializeField] Image medalAuraBack;
	[SerializeField] Image medalAuraFront;
	[SerializeField] Image medalIcon;

	ChallengeRank rank;
	bool isEarned = true;

	public void SetRank (ChallengeRank _rank) {
		rank = _rank;
		UpdateVisuals();
	}

	public void SetIsEarned (bool _isEarned) {
		isEarned = _isEarned;
		UpdateVisuals();
	}

	public void SetIsEarned (ChallengeRank _bestRank) {
		// The medal counts as earned when the best rank is at or below this medal's rank in enum
		// order.
		SetIsEarned(_bestRank <= rank);
	}

	void UpdateVisuals () {
		medalIcon.sprite = Resources.Load<Sprite>("Images/medal" + (int)rank);
		if (medalAuraFront != null) {
			medalAuraFront.enabled = isEarned && rank == ChallengeRank.Gold;
		}
		medalIcon.enabled = isEarned && rank != ChallengeRank.None;
	}

	public void UpdateAlphaFromChallengeTileIsLocked (bool _isTileLocked) {
		// On a locked tile both alphas drop to 0.3 of their neutral value, so the backing goes
		// from 171/255 (about 0.67) to about 0.20.
		float masterAlpha = _isTileLocked ? 0.3f : 1;
		GameUtils.SetUIGraphicAlpha(medalAuraBack, masterAlpha * auraBackAlphaNeutral);
		GameUtils.SetUIGraphicAlpha(backingImage, masterAlpha * backingAlphaNeutral);
	}

	public void AnimateMedalIn (ChallengeRank _bestRank, float extraDelay) {
		SetIsEarned(_bestRank);
		if (isEarned) {
			// A lower rank value waits longer: rank value 1 waits extraDelay + 1 s, and rank value
			// 3 waits only extraDelay.
			float delay = extraDelay + (3-(int)rank) * 0.5f;
			StartCoroutine(AnimateMedalInCoroutine(delay));
		}
	}

	IEnumerator AnimateMedalInCoroutine (float delay) {
		// The icon stays hidden through the wait, which runs on real time and so ignores
		// Time.timeScale.
		medalIcon.enabled = false;
		yield return new WaitForSecondsRealtime(delay);
		medalIcon.enabled = true;
		float medalScaleNeutral = medalIcon.transform.localScale.x;
		// The scale starts at 1.4 times neutral and falls toward 1.0 as alpha rises. The last step
		// uses 14/15 before easing, so the final alpha and scale are set after the loop.
		for (int n = 0; n < 15; n++) {
			float loc = n / 15f;
			loc = GameMathUtils.EaseInQuad(loc);
			float medalAlpha = loc;
			float medalScale = 1.4f -(medalAlpha * 0.4f);
			GameUtils.SetUIGraphicAlpha(medalIcon, medalAlpha);
			medalIcon.transform.localScale = Vector3.one * medalScale * medalScaleNeutral;
			if (medalAlpha >= 1) {
				break;
			}
			yield return null;
		}
		GameUtils.SetUIGraphicAlpha(medalIcon, 1);
		medalIcon.transform.localScale = Vector3.one * medalScaleNeutral;
		
		// show effect
		GameObject effectPrefab = Resources.Load<GameObject>("Prefabs/Effects/ChallengeMedalLandingEffect");
		ChallengeMedalLandingEffect landingEffect = Instantiate(effectPrefab).GetComponent<ChallengeMedalLandingEffect>();
		// The effect is given this medal's transform, the icon's width and the rank as an int.
		landingEffect.Initialize(transform, medalIcon.rectTransform.sizeDelta.x, (int)rank);

	}


}
