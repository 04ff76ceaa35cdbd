/*
 * Creates a fixed pool of twelve leaderboard rows once in Awake, stacked downward under the
 * contents object. The contents are hidden when nothing or a world box is selected. When a
 * challenge tile is selected they are shown, and every row is rewritten with its rank 1 to 12 plus
 * the tag and value set in the loop.
 */
using UnityEngine;




public class ChallengesMenu_LeaderboardFriends : MonoBehaviour
{
	const int numRows = 12;
	[SerializeField] GameObject go_contents;
	const float ROW_SPACING = 36f;

	ChallengesMenu_LeaderboardRow[] rows;
	[SerializeField] GameObject go_rowPrefab;



	private void Awake()
	{
		rows = new ChallengesMenu_LeaderboardRow[numRows];
		for(int i=0;i<numRows;i++)
		{
			rows[i] = GameObject.Instantiate(go_rowPrefab).GetComponent<ChallengesMenu_LeaderboardRow>();
			// Row i sits at y = -140 - 36i, so row 0 is at -140 and row 11 is at -536.
			rows[i].Initialize(go_contents.transform, -140f - i * ROW_SPACING);
		}
	}

	public void OnNoChallengesSelected()
	{
		this.go_contents.SetActive(false);
	}

	public void OnWorldBoxSelected(ChallengesMenu_WorldBox worldBox)
	{
		this.go_contents.SetActive(false);
	}

	public void OnChallengeTileSelected(ChallengesMenu_ChallengeTile challengeTile)
	{
		Challenge challenge = challengeTile.MyChallenge;
		int worldIndex = challenge.WorldIndex;

		go_contents.SetActive(true);

		for(int i=0;i<rows.Length;i++)
		{
			int rank = i+1;
			string gamertag = "chunkyLover53";
			float value = 102.34f;
			rows[i].SetValues(rank, gamertag, value);
		}
	}
}
