/*
 * Shows one leaderboard line. Initialize parents the row and sets its vertical offset, and
 * SetValues writes the rank with a trailing dot, the name and the value into three Text fields.
 */
using UnityEngine;




public class ChallengesMenu_LeaderboardRow : MonoBehaviour
{
	[SerializeField] UnityEngine.UI.Text t_rank;
	[SerializeField] UnityEngine.UI.Text t_gamertag;
	[SerializeField] UnityEngine.UI.Text t_value;

	public void Initialize(Transform _parentTransform, float _posY)
	{
		this.transform.SetParent(_parentTransform);
		// SetParent keeps the world transform by default, which can change the local scale under a
		// scaled canvas, so the scale is reset to one.
		this.transform.localScale = Vector3.one;
		this.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _posY);
	}

	public void SetValues(int _rank, string _gamertag, float _value)
	{
		// A rank of 3 displays as "3.".
		this.t_rank.text = _rank + ".";
		this.t_gamertag.text = _gamertag;
		this.t_value.text = _value.ToString();
	}
}
