using UnityEngine;
using System.Collections.Generic;

public class CartUtils
{
	public static float GetLengthBetweenHeadAndTail(Cart cart)
	{
		float length = 0f;
		for (int i = 0; i < cart.joints.Count - 1; i++)
		{
			Joint jointA = cart.joints[i];
			Joint jointB = cart.joints[i + 1];
			length += GetLengthBetweenJoints(cart, jointA, jointB);
		}
		
		return length;
	}
	
	public static float GetLengthBetweenJoints(Cart cart, Joint jointA, Joint jointB)
	{
		return Vector2.Distance(jointA.PosWorld(), jointB.PosWorld());
	}

	// Cart Special Traits.

	public static int GetHeadStreetTailStreetDirFlip(Cart cart)
	{
		if (cart.joints.Count <= 1)
		{
			// A single-joint cart always wants both its Head and Tail to face the same way.
			return 1;
		}
		
		// Multi-joint carts, determine their directionality based on which direction they would want to turn to if their rear ends exited the mouth of their head street.
		
		int dirTowardsNeck = GetHeadDirTowardsNeck(cart);
		int dirTowardsHip = GetTailDirTowardsHip(cart);
		return -dirTowardsNeck * dirTowardsHip;
	}
	
	public static int GetHeadDirTowardsNeck(Cart cart)
	{
		if (cart.joints.Count <= 1)
		{
			return cart.SpeedSign;
		}
		else
		{
			float neckLocCenterOnHeadStreet = GetNeckLocCenterOnHeadStreet(cart);

			int dir = GameMathUtils.Sign(neckLocCenterOnHeadStreet - cart.Head.LocCenter, true);
			if (dir == 0)
			{
				dir = cart.Head.LocCenter == 0f ? -1 : 1;
			}
			return dir;
		}
	}
	
	public static int GetTailDirTowardsHip(Cart cart)
	{
		if (cart.joints.Count == 1)
		{
			return cart.Head.DirFacing;
		}
		if (cart.joints.Count == 2)
		{
			return GameMathUtils.Sign(cart.Head.LocCenter - cart.Tail.LocCenter, true);
		}
		
		float hipLocCenterOnTailStreet = GetHipLocCenterOnTailStreet(cart);
		
		int dir = GameMathUtils.Sign(hipLocCenterOnTailStreet - cart.Tail.LocCenter, true);
		
		if (dir == 0)
		{
			dir = 1;
		}
		
		return dir;
	}
	
	public static int GetHeadStreetOWSStreetDirFlip(Cart cart, OneWayStreet ows) // Temporarily only compatible with CartHead.
	{
		// Just in case. Should never happen.
		if (cart.Head.Street == ows)
		{
			return 1;
		}
		
		// Track whether a joint is even on this one-way street.
		for (int i = 0; i < cart.joints.Count; i++)
		{
			if (cart.joints[i].Street == ows || (cart.joints[i].MyConnection != null && cart.joints[i].MyConnection.Street == ows))
			{
				// Yep, we found at least one joint on this one-way street!
				return GetHeadDirTowardsJoint(cart, i);
			}
		}
		
		// This should never happen, if we're passing in a one-way street that is specifically on *this* cart.
		UnityEngine.Debug.LogError("Oops; a cart's asking for it's Head-dir-flip for the OWS it's on, but it's.... it's not ON an OWS.");
		return 1;
	}

	// Very Helper-related.
	
	// Get dir cart would like to face if one-way street ended AT THIS PARTICULAR JOINT.
	private static int GetHeadDirTowardsJoint(Cart cart, int jointFartherFromHeadIndex)
	{
		Joint joint = cart.joints[jointFartherFromHeadIndex];
		Joint jointCloserToHead = cart.joints[jointFartherFromHeadIndex + 1];

		Street consideringStreet = joint.Street != null ? joint.Street : joint.MyConnection.Street;
		float locOnConsideringStreet = joint.Street != null ? joint.LocCenter : joint.MyConnection.Loc;

		float jointCloserToHeadLocCenterOnStreet = GetJointLocCenterOnStreet(jointCloserToHead, consideringStreet);
		int towardsJointDir = GameMathUtils.Sign(locOnConsideringStreet - jointCloserToHeadLocCenterOnStreet, true);
		int headDirTowardsNeck = GetHeadDirTowardsNeck(cart); // 1 means Head is further forward than Neck (Maaaybe!)
		return -headDirTowardsNeck * towardsJointDir;
	}

	// Special getters:
	public static float GetNeckLocCenterOnHeadStreet(Cart cart)
	{
		return GetJointLocCenterOnStreet(cart.Neck, cart.Head.Street);
	}

	public static float GetHipLocCenterOnTailStreet(Cart cart)
	{
		return GetJointLocCenterOnStreet(cart.Hip, cart.Tail.Street);
	}

	private static float GetJointLocCenterOnStreet(Joint joint, Street street)
	{
		if (joint.Street == street)
		{
			return joint.LocCenter;
		}
		else
		{
			return street.GetLocFromPosWorld(joint.PosWorld());
		}
	}

	// Distance between head-end and location on street.
	public static float CalculateCartHeadCenterDistanceFromStreetLoc(Cart cart, Street street, float loc)
	{
		if (cart.Head.Street == street && cart.joints.Count <= 3)
		{
			return Mathf.Abs(cart.Head.LocCenter - loc) * street.Length;
		}
		else
		{
			Vector2 streetPos = street.GetPosWorldFromLoc(loc);

			float jointDistance = 0f;
			for (int i = 0; i < cart.joints.Count - 1; i++)
			{
				Vector2 jointPosA = cart.joints[i].PosWorld();
				Vector2 jointPosB = cart.joints[i + 1].PosWorld();

				float jointLength = Vector2.Distance(jointPosA, jointPosB);

				float streetToJointADist = Vector2.Distance(streetPos, jointPosA);
				float streetToJointBDist = Vector2.Distance(streetPos, jointPosB);
				float difference = jointLength - (streetToJointADist + streetToJointBDist);

				if (Mathf.Abs(difference) < 1f) // I don't think this override needs to be higher than 1. Just noticed it switching between 15 & 16, and that threw off stuff. Just noticed it switching between 1 & 2, and that threw off stuff. Just noticed it switching between 0.1f & 1f, and that threw off stuff.
				{
					jointDistance += streetToJointADist;
					break;
				}
				else
				{
					jointDistance += jointLength;
				}
			}
			
			return jointDistance;
		}
	}

	public static float GetCollisionCorrectionDistribution(Cart cartA, Cart cartB)
	{
		// Determines how much the head-end and tail-end will each be offset by when correcting a collision.
		// A value of... 0.9 means the head will be corrected 90% of the collision overlap distance, and the tail will be moved 10% of the overlap distance.
		// Accuracy is not especially important here.

		float speedA = Mathf.Abs(cartA.Speed);
		float speedB = Mathf.Abs(cartB.Speed);
		
		if (speedA == 0f && speedB == 0f)
		{
			// If two carts are pushing each other and both aren't moving, this is an okay default.
			return 0.5f;
		}
		
		bool isEnemyLockstepA = IsLockstepEnemy(cartA);
		bool isEnemyLockstepB = IsLockstepEnemy(cartB);
		
		bool isEnemyObedientA = IsObedientEnemy(cartA);
		bool isEnemyObedientB = IsObedientEnemy(cartB);

		if (isEnemyObedientA && !isEnemyObedientB && speedA < speedB)
		{
			// Obedient enemies always back down when they crash into other carts. If there's just one obedient enemy and one non-obedient cart, move the other cart.
			return 1f;
		}
		
		if (isEnemyObedientB && !isEnemyObedientA && speedB < speedA)
		{
			return 0f;
		}
		
		if (isEnemyLockstepA && !isEnemyLockstepB && speedA < speedB)
		{
			// Lockstep enemies always back down when they crash into other carts. If there's just one lockstep enemy and one non-lockstep cart, move the other cart.
			return 1f;
		}
		
		if (isEnemyLockstepB && !isEnemyLockstepA && speedB < speedA)
		{
			return 0f;
		}
		
		return speedA / (speedA + speedB);
	}

	// Checking special attributes of carts:
	
	private static bool IsLockstepEnemy(Cart cart)
	{
		return cart is Enemy && (cart as Enemy).IsLockstep;
	}
	
	private static bool IsObedientEnemy(Cart cart)
	{
		return cart is Enemy && (cart as Enemy).IsObedient;
	}
	
	public static bool IsCartOnOneStreet(Cart cart)
	{
		// Less than 2 joints is considered on one street.
		if (cart.joints.Count <= 1)
		{
			return true;
		}
		
		for (int i = 0; i < cart.joints.Count; i++)
		{
			// If the Joint is, conditionally, on a Connection, check its MyConnection for what it's on.
			if (cart.joints[i].Street != null)
			{
				if (cart.joints[i].Street != cart.Head.Street)
				{
					return false;
				}
			}
			else
			{
				if (cart.joints[i].MyConnection.Street != cart.Head.Street || cart.joints[i].MyConnection.OtherStreet != cart.Head.Street)
				{
					return false;
				}
			}
		}
		
		return true;
	}
	
	public static bool IsCartOverStreetLoc(Cart cart, Street street, float loc)
	{
		if (cart.joints.Count <= 1)
		{
			return false;
		}
		
		Vector2 levelPosWorld = street.GetLevelRef().PosWorld;
		Vector2 locOnStreetPos = street.GetPosFromLoc(loc);
		
		// Adding const values usw.ed to be relative to level so no more floating point rounding errors!
		for (int i = cart.joints.Count - 1; i >= 1; i--)
		{
			Vector2 jointPosA = cart.joints[i].PosWorld() - levelPosWorld;
			Vector2 jointPosB = cart.joints[i - 1].PosWorld() - levelPosWorld;
			
			float jointAToB = Vector2.Distance(jointPosA, jointPosB);
			float jointAToCoverup = Vector2.Distance(locOnStreetPos, jointPosA);
			float jointBToCoverup = Vector2.Distance(locOnStreetPos, jointPosB);
			
			float difference = jointAToB - (jointAToCoverup + jointBToCoverup);
			if (Mathf.Abs(difference) < 0.001f)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static bool IsCartFacingRightWayInCoverup(Cart cart, Coverup coverup)
	{
		if (coverup.DirFacing == 0)
		{
			return true;
		}

		if (cart.joints.Count <= 1)
		{
			return true;
		}
		
		// Has at least 2 joints.
		int dirTowardsNeck = GetHeadDirTowardsNeck(cart);
		bool towardsNeckMatchesCoverupDir = dirTowardsNeck == coverup.DirFacing;
		return !towardsNeckMatchesCoverupDir; // A cart wants its Neck to be on the cartHead-street marching backwards. Conversely, it wants its Head to be further forward on the street than its Neck is.
	}
	
	// Collides:
	
	public static Cart GetCartFromCollider2D(Collider2D col)
	{
		CartBodyEnd cbe = col.gameObject.GetComponent<CartBodyEnd>();
		if (cbe != null)
		{
			return cbe.CartRef;
		}
		else
		{
			return null;
		}
	}
	
	public static FreeCart GetFreeCartFromCollider2D(Collider2D col)
	{
		FreeCartBody fcb = col.gameObject.GetComponent<FreeCartBody>();
		if (fcb != null)
		{
			return fcb.FreeCartRef;
		}
		else
		{
			return null;
		}
	}

	public static bool IsCollider2DFromCartHead(Collider2D col)
	{
		CartBodyEnd cbe = col.gameObject.GetComponent<CartBodyEnd>();
		return cbe != null && cbe.IsHeadEnd;
	}

	public static bool DoCartsOverlapIllegally(Cart cartA, Cart cartB)
	{
		for (int i = 0; i < cartA.joints.Count; i++)
		{
			if (cartA.joints[i].Street == null)
			{
				// Temporarily ignoring connections.
				continue;
			}

			if (CartUtils.IsCartOverStreetLoc(cartB, cartA.joints[i].Street, cartA.joints[i].LocRear))
			{
				return true;
			}
		}
		
		return false;
	}
	
	// Touches:

	public static void AddJointAt(Cart cart, int index, Street street, float loc, int dirFacing)
	{
		Joint newJoint = new Joint(cart, street, loc, dirFacing);
		cart.joints.Insert(index, newJoint);
	}

	public static void AddJointAt(Cart cart, int index, StreetConnection connection)
	{
		Joint newJoint = new Joint(cart, connection);
		cart.joints.Insert(index, newJoint);
	}

	// Should CartUtils just be for static methods? It seems like safe to move stuff into here, and not worry about whether it's in Street.cs or Cart.cs.
	public static void RemoveJoint(Cart cart, int index)
	{
		RemoveJoint(cart, cart.joints[index]);
	}

	public static void RemoveJoint(Cart cart, Joint removedJoint)
	{
		cart.joints.Remove(removedJoint);

		if (removedJoint.myIntersection != null && removedJoint.myIntersection.JointOnMe == removedJoint)
		{
			// Dunno if we *need* to do this, but it's nice to "disconnect" this referencing. This joint is the "last" one that touches this intersection.
			removedJoint.myIntersection.JointOnMe = null;
		}

		removedJoint.SetStreet(null, 0);
	}

	public static void ReverseJoints(Cart cart)
	{
		if (cart.joints.Count < 2)
		{
			// Not sure how this function was called, but there's nothing to do here. The Head and Tail will theoretically stay in their positions.
			return;
		}
		
		List<Joint> reversedJoints = new List<Joint>();
		
		for (int i = cart.joints.Count - 1; i >= 0; i--)
		{
			Joint jointToBeReversed = cart.joints[i];
			reversedJoints.Add(jointToBeReversed);
		}
		
		cart.joints = reversedJoints;
		
		cart.Head.ResetLocerSegmentIndexes();
	}
	
	public static void SimulateCartEchoMovementToPlayerBetweenEchoFinaleLevels(Level levelEntered, Level levelExited, Player player, CartEcho echo)
	{
		// Don't sim-echo through the wormholes levels. I forget why, but this causes crashes.
		if (levelEntered.GetNumSegueStreetsTo(levelExited.LevelKey) > 1)
		{
			return;
		}

		if (levelEntered.GetNumSegueStreets() <= 1)
		{
			return;
		}
		
		SegueStreet streetEntered = levelEntered.GetSegueStreetTo(levelExited.LevelKey);
		SegueStreet streetExited = levelExited.GetSegueStreetTo(levelEntered.LevelKey);
		
		float distanceToCover = streetEntered.Length + streetExited.Length;
		distanceToCover -= 32; // echo's gotta make it some distance into the other level before it would exit the screen.

		// First off, teleport and rotate echo to where it would have been waiting.
		echo.OverwriteInputSnapshotIndex(0);
		echo.BaseSpeed = 0f;
		echo.TeleportToStreet(streetExited, 0f, 0);
		if (echo.joints.Count > 1)
		{
			while (echo.joints.Count > 1)
			{
				echo.RemoveTail();
			}

			echo.AddTail(streetExited.GetBestFitConnectionStart(echo).MyIntersection);
		}
		
		List<CartInputSnapshot> inputSnapshots = new List<CartInputSnapshot>();
		
		float distanceCovered = 0;
		CartInputSnapshot snapshot;
		Street mockStreet;
		int dirToMove;
		float speed = echo.BaseSpeed;
		float echoTimeInOtherLevels = 0f;
		
		float timeScale = 1f;
		float timeSpan = timeScale / GameVisualProperties.WorldTimeScaleFixed;
		
		float timeBehindSourceCart = echo.TimeBehindSourceCart;
		
		float minInput = VirtualJoystick.IsEnabled ? 40f : 60f;
		
		while (distanceCovered < distanceToCover)
		{
			if (distanceCovered <= distanceToCover * 0.5f)
			{
				mockStreet = streetExited;
				dirToMove = 1;
			}
			else
			{
				mockStreet = streetEntered;
				dirToMove = -1;
			}
			
			Vector2 input = StreetUtils.GetInputFromForceOnStreet(mockStreet, dirToMove);
			
			float friction = input == Vector2.zero ? 0.72f : 0.82f;
			
			snapshot = new CartInputSnapshot(input, friction, minInput, false, false, false, 0, timeSpan);
			
			inputSnapshots.Add(snapshot);
			
			speed += StreetUtils.GetForceFromInputOnStreet(mockStreet, input) * echo.MovementSensitivity * timeScale;
			speed *= Mathf.Pow(echo.Friction, timeScale);
			distanceCovered += Mathf.Abs(speed) * timeScale;
			
			echoTimeInOtherLevels += timeSpan;
		}
		
		// Add some filler-lines to make up for the fact that we're cutting down the time-scale in breaking down tiny steps in moving the echo in between levels independently.
		while (echoTimeInOtherLevels < timeBehindSourceCart)
		{
			echoTimeInOtherLevels += timeSpan;
			
			float friction = 0.72f;
			snapshot = new CartInputSnapshot(Vector2.zero, friction, minInput, false, false, false, 0, timeSpan);
			
			inputSnapshots.Insert(0, snapshot);
		}
		
		StreetConnection bestFitConnection = streetEntered.GetBestFitConnectionStart(player);
		int newPlayerHeadDir = bestFitConnection.OtherLoc < 0.5f ? 1 : -1;
		float newPlayerBaseSpeed = -speed * newPlayerHeadDir;
		
		// Move the player.
		Street newStreet = bestFitConnection.OtherStreet;
		float newLoc = bestFitConnection.OtherLoc;
		player.TeleportToStreet(newStreet, newLoc, 0);
		player.Head.SetDirFacing(newPlayerHeadDir);
		player.BaseSpeed = newPlayerBaseSpeed;
		player.Head.LocCenter = player.Head.LocCenter + newPlayerBaseSpeed / newStreet.Length;
		
		// Overwrite Player's CartInputSnapshots.
		player.OverwriteInputSnapshots(inputSnapshots, echoTimeInOtherLevels);
	}
}
