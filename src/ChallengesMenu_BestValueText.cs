/*
 * Moves a best-value label to the row of the player's best rank and rewrites its value, easing the
 * move with a damped spring in FixedUpdate. Initialize must run first to record the target rows' y
 * positions.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengesMenu_BestValueText : MonoBehaviour
{
    [SerializeField]
    FormattedDecimalTexts fdt;

    float yVel = 0;
    float yTarget = 0;
    float[] yTargetPoses;

    /// <summary>
    /// Gold uses Silver's slot, and any rank is clamped into the array, so a negative rank gets
    /// slot 0.
    /// </summary>
    float GetYTargetPosForRank(int rank)
    {
        if (rank == (int)ChallengeRank.Gold)
        {
            rank = (int)ChallengeRank.Silver;
        }

        return yTargetPoses[Mathf.Max(0, Mathf.Min(rank, yTargetPoses.Length - 1))];
    }

    public void Initialize(FormattedDecimalTexts[] targetTexts)
    {
        yTargetPoses = new float[targetTexts.Length];
        for (int i = 0; i < targetTexts.Length; i++)
        {
            yTargetPoses[i] = targetTexts[i].transform.localPosition.y;
        }
    }

    public void OnChallengeSelected(Challenge challenge)
    {
        float bestValue = challenge.BestValue;
        int bestRankAsInt = (int)challenge.BestRank;
        bool isTimeChallenge = ChallengesManager.IsTimeChallenge(challenge);

        yTarget = GetYTargetPosForRank(bestRankAsInt);

        fdt.UpdateText(bestValue, isTimeChallenge);

        // If the label is already at its target, it gets a downward kick of 1, so it still
        // bounces.
        if (Mathf.Abs(yTarget - transform.localPosition.y) < 0.5f)
        {
            yVel += -1;
        }
    }

    /// <summary>
    /// Each step keeps 68% of the velocity and adds a ninth of the remaining gap. Starting 18 units
    /// below the target at rest, the first step moves the label up by 2.
    /// </summary>
    void FixedUpdate()
    {
        yVel *= 0.68f;
        yVel += (yTarget - transform.localPosition.y) / 9.0f;
        transform.localPosition += new Vector3(0, yVel, 0);
    }
}
