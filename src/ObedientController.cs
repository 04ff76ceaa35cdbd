/*
 * Keeps a list of carts that raised the obedient-pulling event and prunes it each physics step of
 * destroyed carts, dead carts and carts no longer pulling. When pruning empties a previously
 * non-empty list, a single no-carts event is raised. The list is created in Start before the
 * subscription, so the handler always has a list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObedientController : MonoBehaviour {

	List<Cart> cartsPullingObedients;
	public List<Cart> CartsPullingObedients { get { return cartsPullingObedients; } }

	[SerializeField] GameController gameControllerRef;
	Player Player { get { return gameControllerRef.Player; } }

	#region Main Methods
	void Start() {
		cartsPullingObedients = new List<Cart>();

		GameManagers.Instance.EventManager.CartStartObedientPullingEvent += new EventManager.CartAction(OnCartStartObedientPulling);
	}

	void OnDestroy() {
		GameManagers.Instance.EventManager.CartStartObedientPullingEvent -= new EventManager.CartAction(OnCartStartObedientPulling);
	}
	#endregion

	void OnCartStartObedientPulling(Cart cart) {
		// A cart already present is logged as an error and not added twice.
		if (!cartsPullingObedients.Contains(cart)) {
			cartsPullingObedients.Add(cart);
		} else {
			Debug.LogError("Huh, we're trying to add a cart to SpecialEnemiesController's cartsPullingObedients list, but it's ALREADY in that list! " + cart);
		}
	}

	void FixedUpdate() {
		RemoveCartsNotPullingObedientsFromList();
	}
	void RemoveCartsNotPullingObedientsFromList() {
		int initialListCount = cartsPullingObedients.Count;
		// Iterates backward so RemoveAt does not shift entries that are still unvisited.
		for (int i = cartsPullingObedients.Count - 1; i >= 0; i--) {
			// The null check also catches destroyed Unity objects, which compare equal to null.
			if (cartsPullingObedients[i] == null || cartsPullingObedients[i].IsDead || !cartsPullingObedients[i].IsObedientPulling) {
				cartsPullingObedients.RemoveAt(i);
			}
		}

		// Fires only when this pass empties the list, not on every step while it stays empty.
		if (initialListCount > 0 && cartsPullingObedients.Count == 0) {
			GameManagers.Instance.EventManager.OnNoCartsObedientPulling();
		}
	}
}
