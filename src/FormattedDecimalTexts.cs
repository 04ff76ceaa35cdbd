/*
 * Splits a number across two child Text components: the whole part, or a time string, goes into
 * the first, and a dot followed by the decimal digits goes into the second if one exists. When
 * doShowHyphenIf0 is set, values of zero or below show as "-".
 */
using UnityEngine;

public class FormattedDecimalTexts : MonoBehaviour
{
	UnityEngine.UI.Text t_nonDecimals;
	UnityEngine.UI.Text t_decimals;
	[SerializeField] bool doShowHyphenIf0;
	[SerializeField] bool alwaysShowMinutes = true;

	private void Awake()
	{
		// The texts are assigned by child order: the first Text found holds the whole part, and at
		// least one Text child is required.
		UnityEngine.UI.Text[] textComponents = GetComponentsInChildren<UnityEngine.UI.Text>();
		t_nonDecimals = textComponents[0];
		t_decimals = textComponents.Length > 1 ? textComponents[1] : null;
	}

	public void UpdateText(float valueFloat, bool _isTimeText)
	{
		if (doShowHyphenIf0 && valueFloat <= 0)
		{
			this.t_nonDecimals.text = "-";
			if (this.t_decimals != null)
				this.t_decimals.text = string.Empty;
			return;
		}

		if (_isTimeText)
		{
			this.t_nonDecimals.text = TextUtils.ToTimeString_ms(valueFloat, alwaysShowMinutes);
		}
		else
		{
			// The cast truncates toward zero, so 12.9 shows as "12".
			this.t_nonDecimals.text = ((int)valueFloat).ToString();
		}
		if (this.t_decimals != null)
			this.t_decimals.text = "." + TextUtils.DecimalPlaces(valueFloat);
	}

	public void SetVisibility(bool _isVisible)
	{
		this.gameObject.SetActive(_isVisible);
	}
}
