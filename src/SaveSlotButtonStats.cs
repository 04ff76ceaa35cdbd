/*
 * Shows the regular and secret star counts for one save slot. Each "/ total" label is placed just
 * after the width of its count text, and a count's colours change once all stars of that kind are
 * collected. The whole body is hidden when the slot has no regular stars.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveSlotButtonStats : MonoBehaviour
{
	// COMPONENTS

	[SerializeField] private GameObject bodyGO;
	[SerializeField] private Image secretStarIcon;
	[SerializeField] private Text numStarsCollectedRegularText;
	[SerializeField] private Text numStarsCollectedSecretText;
	[SerializeField] private Text numStarsTotalRegularText;
	[SerializeField] private Text numStarsTotalSecretText;


	/// <summary>
	/// Slot shown by Start; UpdateVisuals(int) replaces it before refreshing.
	/// </summary>
	[SerializeField] private int saveSlotIndex = 0;




	/// <summary>
	/// Colours are applied only when every star of that kind is collected; otherwise the text keeps
	/// its current colour.
	/// </summary>
	Color collectedAllRegularStarsTextColor = new Color( 1.000f, 0.9411765f, 0.43137255f, 0.55f );
	Color collectedAllSecretStarsTextColor = new Color( 0.6862745f, 1.000f, 0.43137255f, 0.55f );




	void Start()
	{
		UpdateVisuals();
	}




	public void UpdateVisuals(int _saveSlotIndex)
	{
		saveSlotIndex = _saveSlotIndex;
		UpdateVisuals();
	}


	public void UpdateVisuals()
	{
		int numStarsCollectedRegular = StarsStatuses.GetTotalStarsCollectedRegular( saveSlotIndex );
		int numStarsCollectedSecret = StarsStatuses.GetTotalStarsCollectedSecret( saveSlotIndex );

		int numStarsTotalRegular = GameProperties.NUM_TOTAL_STARS_REGULAR;
		int numStarsTotalSecret = GameProperties.NUM_TOTAL_STARS_SECRET;

		numStarsCollectedRegularText.text = numStarsCollectedRegular.ToString();
		numStarsCollectedSecretText.text = numStarsCollectedSecret.ToString();
		numStarsTotalRegularText.text = "/ " + numStarsTotalRegular.ToString();
		numStarsTotalSecretText.text = "/ " + numStarsTotalSecret.ToString();

		TextGenerator textGenerator = new TextGenerator();


		// Measures the preferred width of the count text using the label's own settings and rect
		// size.
		var textGenerationSettings_regular = numStarsCollectedRegularText.GetGenerationSettings( numStarsCollectedRegularText.rectTransform.rect.size );
		// Width is multiplied by the x scale so it matches local-position units.
		float regularTextWidthScaled = textGenerator.GetPreferredWidth( numStarsCollectedRegularText.text, textGenerationSettings_regular ) * numStarsCollectedRegularText.transform.localScale.x;

		var textGenerationSettings_secret = numStarsCollectedSecretText.GetGenerationSettings( numStarsCollectedSecretText.rectTransform.rect.size );
		float secretTextWidthScaled = textGenerator.GetPreferredWidth( numStarsCollectedSecretText.text, textGenerationSettings_secret ) * numStarsCollectedSecretText.transform.localScale.x;

		const float PADDING_AFTER_STARS_TEXT = 7f;
		// "/ total" x = count x + count width + 7; e.g. count at x = 10 and 20 units wide puts the
		// total at 37.
		float numStarsTotalRegular_targetLocalPositionX = numStarsCollectedRegularText.transform.localPosition.x + regularTextWidthScaled + PADDING_AFTER_STARS_TEXT;
		float numStarsTotalSecret_targetLocalPositionX = numStarsCollectedSecretText.transform.localPosition.x + secretTextWidthScaled + PADDING_AFTER_STARS_TEXT;
		numStarsTotalRegularText.transform.localPosition = new Vector3( numStarsTotalRegular_targetLocalPositionX, numStarsTotalRegularText.transform.localPosition.y, numStarsTotalRegularText.transform.localPosition.z );
		numStarsTotalSecretText.transform.localPosition = new Vector3( numStarsTotalSecret_targetLocalPositionX, numStarsTotalSecretText.transform.localPosition.y, numStarsTotalSecretText.transform.localPosition.z );

		// The >= test also applies the colour if the count exceeds the total.
		if( numStarsCollectedRegular >= numStarsTotalRegular )
		{
			numStarsCollectedRegularText.color = collectedAllRegularStarsTextColor;
			numStarsTotalRegularText.color = collectedAllRegularStarsTextColor;
		}

		if( numStarsCollectedSecret >= numStarsTotalSecret )
		{
			numStarsCollectedSecretText.color = collectedAllSecretStarsTextColor;
			numStarsTotalSecretText.color = collectedAllSecretStarsTextColor;
		}


		// A slot with zero regular stars hides its body, even when it has secret stars.
		bodyGO.SetActive( ( numStarsCollectedRegular > 0 ) );
	}
}
