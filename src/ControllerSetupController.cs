/*
 * Declares a component class with no fields or methods.
 */
using TMPro.SpriteAssetUtilities;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ControllerSetupController : MonoBehaviour
{
	
}
