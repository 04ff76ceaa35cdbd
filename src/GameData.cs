/*
 * Serializable save records for level objects. Most derive from PropData, and those with a
 * position derive from LocerData, which adds pos. Cart records build on each other, so PlayerData,
 * EnemyData and CartEchoData carry every CartData field. Field initializers set the state a new
 * record starts in, such as both traffic flags on for streets, a live bomb and a locked padlock.
 * List, array and nested-record fields have no initializer, so they stay null until assigned.
 */
using UnityEngine;
using System.Collections.Generic;


#region Serialized Data Types

	[System.Serializable]
	public class CameraEffectZoneData : PropData
	{
		public Rect rectInner;
		public Rect rectOuter;
		public float posOffsetX;
		public float posOffsetY;
		/// <summary>
		/// A new zone starts with a full position effect of 1.0 and a zoom amount of 0.5.
		/// </summary>
		public float camPosEffectVolume = 1.0f;
		public float camZoomAmount = 0.5f;
	}
	
	[System.Serializable]
	public class StreetData : PropData
	{
		public Vector2 startPos;
		public Vector2 endPos;
		/// <summary>
		/// A new street starts open to both enemies and the player, at normal cart speed (scale
		/// 1.0), never lit, and neither flourish nor secret.
		/// </summary>
		public bool doAllowEnemy = true;
		public bool doAllowPlayer = true;
		public bool doFadeOutToEnd = false;
		public float cartSpeedScale = 1.0f;
		public bool hasEverBeenLit = false;
		public bool isFlourishStreet = false;
		public bool isSecretStreet = false;
	}
	
	[System.Serializable]
	public class OneWayStreetData : StreetData
	{
		/// <summary>
		/// Inherits every StreetData field and default, and adds a base speed that starts at 4.
		/// </summary>
		public float baseSpeed = 4.0f;
	}

	[System.Serializable]
	public class JointData
	{
		public Vector2 globalPos;
		public int streetIndex = -1;
		public int dirFacing = 1;
		public float loc = -1.0f;

		public JointData (int _streetIndex, float _loc, int _dirFacing, Vector2 _globalPos)
		{
			// Field initializers run first and these assignments then replace them, so a record
			// built through this constructor never keeps the -1 defaults.
			streetIndex = _streetIndex;
			loc = _loc;
			dirFacing = _dirFacing;
			globalPos = _globalPos;
		}
	}
	
	[System.Serializable]
	public class MovingStreetChannelData
	{
		public bool isMoving;
		public float locTarget;
		public float locLinear;
	}
	
	[System.Serializable]
	public class CartData : PropData
	{
		public System.Guid myGuid = System.Guid.Empty;

		public bool isDead;
		public bool isFinaleFriend;
		public float friction = 1.0f;
		public float baseSpeed;
		public float length;
		public int camFocusType;

		/// <summary>
		/// Has no initializer, so it is null on a new record. The two truncation counts beside it
		/// start at -1.
		/// </summary>
		public List<CartInputSnapshot> inputSnapshots;
		public int numInputSnapshotsToTruncateFrom = -1;
		public int numInputSnapshotsToTruncateTo = -1;

		public Vector2 pos;

		/// <summary>
		/// Null until assigned, like inputSnapshots.
		/// </summary>
		public JointData[] jointDatas;

		public string levelRefKey = string.Empty; // It may seem annoying to store level key on more than just the PlayerData... But we can have a cart transfer at a level even though the cart/player transfers at worldmap kind of thing... which we'll need to keep the current level in sync also for that cart.
	}
	
	[System.Serializable]
	public class CartEchoData : CartData
	{
		public System.Guid sourceCartGuid = System.Guid.Empty;
		public System.Guid sourceSpawnerGuid = System.Guid.Empty;

		/// <summary>
		/// Null on a new echo until the initial cart state is copied in.
		/// </summary>
		public CartData sourceCartInitialData; // The initial settings like jointdatas, etc before we began our run

		public float lifetimeDuration;
		public float timeAlive;

		public float timeBehindSourceCart; // ie, 2.5 means we are about 2.5 seconds behind our source cart
		
		public int inputSnapshotIndex;
	}

	[System.Serializable]
	public class CartEchoSpawnerData : LocerData
	{
		public System.Guid myGuid = System.Guid.Empty;

		public System.Guid sourceCartGuid = System.Guid.Empty;

		public bool doesSpawnFinaleFriends = false;
		public bool isRepeater = false;
		/// <summary>
		/// Starts at -1.
		/// </summary>
		public float echoPrepDurationOverride = -1.0f;

		public CartData sourceCartInitialData; // The initial settings of the source cart
		

		public float worldTimeWhenSpawnCartEcho;
		public float worldTimeWhenStartedPreparingCartEcho;
		public int dirFacing;
		public int numConsecutiveEchoesSpawned;
		public int numEchoesPerCart;

		/// <summary>
		/// Starts explicitly at Vector2.zero.
		/// </summary>
		public Vector2 myLocerGlobalPosWhenStartedRecording = Vector2.zero;
	}


	[System.Serializable]
	public class CartEchoSpawnerSwitchData : LocerData
	{
	}
	
	[System.Serializable]
	public class EnemyData : CartData
	{
		public float obedience; // Determines how much they listen to what the player wants (1.0f is 100% chance) (only used by monsters, never saved/loaded)
		public bool isLockstep; // Only when following do they attempt to match their speed with you (ebb and flow formation when chaining, etc)
		public float playerInputUsageXtoX; // You can determine whether to have an enemy follow your inputs, or use its own AI, by settin non-zeros in these fields as necessary
		public float playerInputUsageXtoY;
		public float playerInputUsageYtoX;
		public float playerInputUsageYtoY;
		public bool doChasePlayer;

		// Convenient method for checking if an enemy is given the player's inputs
		public bool UsesPlayerInput() {
			// Any non-zero weight counts. All four at 0 gives false, and XtoY at 0.5 with the rest
			// at 0 gives true.
			return playerInputUsageXtoX != 0.0f || playerInputUsageXtoY != 0.0f || playerInputUsageYtoX != 0.0f || playerInputUsageYtoY != 0.0f;
		}
	}
	
	[System.Serializable]
	public class PlayerData : CartData
	{
		public int currentWorldIndex;
		/// <summary>
		/// Kept alongside the levelRefKey inherited from CartData, which the cart comment explains.
		/// </summary>
		public string currentLevelKey;
	}
	
	[System.Serializable]
	public class LocerData : PropData
	{
		public Vector2 pos;
	}
	
	[System.Serializable]
	public class PlayerStartData : LocerData
	{
		public float playerLength;
	}
	
	[System.Serializable]
	public class ProgressGateData : LocerData
	{
		public bool hasBeenUnlocked;
		public bool doesRequireSecretStars;
		/// <summary>
		/// Starts at 0, and the unlock flag starts as false.
		/// </summary>
		public int numStarsRequired;
	}
	
	[System.Serializable]
	public class WorldWarpData : LocerData
	{
		public int nextWorldIndex;
		/// <summary>
		/// Starts as the text "unspecified" rather than an empty string.
		/// CartTeleporterData.levelKeyTo likewise starts as "undefined".
		/// </summary>
		public string nextLevelKey = "unspecified";
	}
	
	[System.Serializable]
	public class FastTravelSpotData : LocerData
	{
		public bool isAvailable;
	}
	
	[System.Serializable]
	public class StarData : LocerData
	{
		public bool isNotYours;
		public bool isSecretStar;
		/// <summary>
		/// Starts as true, so a collected star takes a snapshot unless this is turned off.
		/// </summary>
		public bool doSaveSnapshotWhenCollected = true;
	}

	[System.Serializable]
	public class LengtherData : LocerData
	{
		public float lengthCapacity;
		public float lengthLeft;
		/// <summary>
		/// Starts facing direction 1, the same as JointData.
		/// </summary>
		public int dirFacing = 1;
	}

	[System.Serializable]
	public class SaveSpotData : LocerData
	{
		/// <summary>
		/// Starts at 2.0.
		/// </summary>
		public float saveDelay = 2.0f;
	}

	[System.Serializable]
	public class RateGameLocerData : LocerData
	{
		public int starRating;
	}

	[System.Serializable]
	public class CartTeleporterData : LocerData
	{
		public int exitDir;
		public int worldIndexTo;
		public string levelKeyTo = "undefined";
	}

	[System.Serializable]
	public class PadlockData : LocerData
	{
		/// <summary>
		/// Starts on channel -1 and locked. CoverupData's channel also starts at -1.
		/// </summary>
		public int channel = -1;
		public bool isLocked = true;
	}

	[System.Serializable]
	public class CoverupData : LocerData
	{
		public int channel = -1;
		public int dirFacing;
	}

	[System.Serializable]
	public class BombData : LocerData
	{
		/// <summary>
		/// A new bomb starts live.
		/// </summary>
		public bool isLive = true;
	}

#endregion
