/*
 * Makes an echo trail the player by a fixed number of physics steps: each fixed step it records
 * the player's position and moves to the one recorded 50 steps earlier. Its collider stays off
 * until that much history exists, and a player touching it is blown up. The history restarts
 * whenever the game starts at a level.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerPosEcho : MonoBehaviour
{
	[SerializeField] private CircleCollider2D myCollider = null;
	[SerializeField] private SpriteRenderer bodySprite = null, auraSprite = null;
	private const int framesBehindPlayer = 50;
	private List<Vector2> globalPoses = null;
	[SerializeField] private GameController gameControllerRef = null;

	
	private void Start()
	{
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent += OnStartGameAtLevel;
	}
	private void OnDestroy()
	{
		GameManagers.Instance.EventManager.GameControllerStartedGameAtLevelEvent -= OnStartGameAtLevel;
	}

	void OnStartGameAtLevel(Level _currentLevel)
	{
		// FixedUpdate expects this list to exist once a player is present.
		globalPoses = new List<Vector2>();
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		Cart otherCart = CartUtils.GetCartFromCollider2D(col);	
		if(otherCart is Player)
		{
			((Player)otherCart).BlowUpAfterUpdate(null);
		}
	}

	private void FixedUpdate()
	{
		if(gameControllerRef.Player == null)
		{
			return;
		}
		globalPoses.Add(gameControllerRef.Player.GlobalPos);
		// Example: after 10 steps the index is -40 and is clamped to 0; after 60 steps it is 10.
		int positionIndex = globalPoses.Count - framesBehindPlayer;
		// This will just set to first index until we have a position
		transform.localPosition = globalPoses[Mathf.Max(0, positionIndex)];
		if(positionIndex < 0)
		{
			myCollider.enabled = false;
		}
		else
		{
			myCollider.enabled = true;
		}
	}
}
