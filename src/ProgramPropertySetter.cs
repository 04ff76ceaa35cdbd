/*
 * On Awake, applies platform visual settings first, since the frame-rate cap reads them, then
 * loads the saved language.
 */
using UnityEngine;

public class ProgramPropertySetter : MonoBehaviour
{
	private void Awake()
	{
		this.SetProgramProperties();
	}
	
	private void SetProgramProperties()
	{
		GameVisualProperties.SetPropertiesByCurrentPlatform();
		Application.targetFrameRate = GameVisualProperties.TargetFrameRate;
		GameManagers.Instance.LocalizationManager.SetCurrentLanguageFromSave();
	}
}
