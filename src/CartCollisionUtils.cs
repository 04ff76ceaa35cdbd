using UnityEngine;

public class CartCollisionUtils
{
	public static bool DoCartsInteract(Cart cartA, Cart cartB)
	{
		// If A and B are both CartEchoes, never allow collisions.
		if (cartA is CartEcho && cartB is CartEcho)
		{
			return false;
		}
		// If A and B are both Players, also never allow collisions.
		if (cartA is Player && cartB is Player)
		{
			return false;
		}
		
		return true;
	}
	
	public static void OnCartEndTriggerEnter(Cart cart, Collider2D col)
	{
		if (Time.timeScale == 0f) { return; } // Don't allow crashing if trying to manipulate the level-editor.
		
		Cart otherCart = CartUtils.GetCartFromCollider2D(col);
		
		// If hitting your own cart, do nothing.
		if (otherCart == cart) { return; }
		
		if (otherCart != null && cart.IsVulnerable(otherCart))
		{
			cart.BlowUp(otherCart);
		}
	}

	// Callbacks.
	
	public static void OnCartCreatedIllegallyInsideAnotherCart(Cart cartCreated, Cart cartAlreadyHere)
	{
		if (cartCreated.IsVulnerable(cartAlreadyHere))
		{
			cartCreated.BlowUpAfterUpdate(cartAlreadyHere);
		}
		
		if (cartAlreadyHere.IsVulnerable(cartCreated))
		{
			cartAlreadyHere.BlowUp(cartCreated);
		}
	}

	public static bool OnJointsCollide(Joint jointA, Joint jointB)
	{
		Cart cartA = jointA.CartRef;
		Cart cartB = jointB.CartRef;
		
		if (cartA == cartB)
		{
			// A cart should never destroy itself by its own volition.
			return false;
		}
		
		bool isGameOver = false;
		
		if (cartA.IsVulnerable(cartB))
		{
			cartA.BlowUpAfterUpdate(cartB);
			isGameOver = true;
		}
		
		if (cartB.IsVulnerable(cartA))
		{
			cartB.BlowUpAfterUpdate(cartA);
			isGameOver = true;
		}
		
		return isGameOver;
	}
}
