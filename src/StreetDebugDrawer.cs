/*
 * Labels a street with its name. Initialize must run before the other methods because it finds the
 * child TextMesh. It also parents this object at the street's origin with unit scale, sets the
 * text and applies the angle.
 */
using UnityEngine;

public class StreetDebugDrawer : MonoBehaviour {

    TextMesh streetNameText;

    Street myStreet;

    public void Initialize(Street _myStreet) {
        myStreet = _myStreet;

        streetNameText = GetComponentInChildren<TextMesh>();

        transform.SetParent(myStreet.transform);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;

        streetNameText.text = myStreet.streetName;
        UpdateAngle();
    }

    /// <summary>
    /// Call this again after the street's Angle changes. It rotates only the text, about z.
    /// </summary>
    public void UpdateAngle() {
        streetNameText.transform.localEulerAngles = new Vector3(0f, 0f, myStreet.Angle);
    }

    public void SetVisibility(bool _isVisible) {
        streetNameText.gameObject.SetActive(_isVisible);
    }
}
