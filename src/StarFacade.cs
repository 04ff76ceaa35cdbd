/*
 * Builds a star display from a StarBody prefab. The prefab is chosen with the secret check first,
 * then not-yours, then regular, and is parented at this object's origin. The body is initialized,
 * its particle systems are turned off, and the facade is moved to the star's position.
 */
using UnityEngine;

public class StarFacade : MonoBehaviour {

	StarBody body;

	public void Initialize (StarData data, bool _isCollected) {
		string starTypeString;
		if (data.isSecretStar) {
			starTypeString = "Secret";
		} else if (data.isNotYours) {
			starTypeString = "NotYours";
		} else {
			starTypeString = "Regular";
		}
		GameObject starBodyPrefab = (GameObject)Resources.Load("Prefabs/Props/StarBody" + starTypeString);
		body = Instantiate<GameObject>(starBodyPrefab).GetComponent<StarBody>();
		body.transform.SetParent(transform);
		body.transform.localScale = Vector3.one;
		body.transform.localPosition = Vector3.zero;
		body.Initialize(data, _isCollected);
		body.DisableAllParticleSystems();
		transform.localPosition = data.pos;
		UpdateComponentVisuals();
	}

	public void SetAlpha (float _alpha) {
		// Any alpha above zero shows the whole body, and zero hides it, with nothing partly
		// transparent in between.
		body.gameObject.SetActive(_alpha > 0);
	}

	public void SetIsCollected (bool _isCollected) {
		body.IsCollected = _isCollected;
	}

	public void UpdateComponentVisuals () {
		body.UpdateComponentVisibilities();
	}

}
