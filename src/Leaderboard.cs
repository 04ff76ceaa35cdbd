/*
 * Holds one leaderboard's name, set once by the constructor and then exposed read-only.
 */
using UnityEngine; 

public class Leaderboard
{
	#region Private variables

		private string myName;

	#endregion


	#region Public Properties

		public string MyName {
			get { return myName; }
		}

	#endregion


	#region Public Methods
	
	public Leaderboard (string _myName)
	{
		myName = _myName;
	}

	#endregion
}
