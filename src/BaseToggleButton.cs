/*
 * Builds a checkbox from two Images created at runtime and parented to this object. Every frame it
 * shows the tick only when the overridable IsCriteriaTrue returns true, which the base class never
 * does. The checkbox alpha follows the serialized text's alpha, so both fade together.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseToggleButton : MonoBehaviour
{
	[SerializeField] protected TextMeshProUGUI buttonText;

	private Image checkboxBacking;
	private Image checkboxTick;

	[SerializeField] private float checkboxXPos = 30f;
	[SerializeField] private float checkboxDiameter = 30f;

	/// <summary>
	/// Subclasses override this to report their state. It is polled every frame through
	/// UpdateVisuals.
	/// </summary>
	protected virtual bool IsCriteriaTrue()
	{
		return false;
	}

	protected virtual void Start()
	{
		AddCheckboxImages();

		UpdateVisuals();
	}

	private void AddCheckboxImages()
	{
		Vector3 localPos = new Vector3(checkboxXPos, 0, 0);

		checkboxBacking = (new GameObject()).AddComponent<Image>();
		// The tick is created and parented second, so as the later sibling it draws over the
		// backing. Both share the same position and size.
		checkboxTick = (new GameObject()).AddComponent<Image>();

		checkboxBacking.gameObject.name = "CheckboxBacking";
		checkboxTick.gameObject.name = "CheckboxTick";

		Sprite checkboxBackingSprite = Resources.Load<Sprite>("Images/Common/checkbox_backing");
		Sprite checkboxTickSprite = Resources.Load<Sprite>("Images/Common/checkbox_tick");

		checkboxBacking.sprite = checkboxBackingSprite;
		checkboxTick.sprite = checkboxTickSprite;

		checkboxBacking.transform.SetParent(transform);
		checkboxTick.transform.SetParent(transform);

		checkboxBacking.rectTransform.localPosition = localPos;
		checkboxTick.rectTransform.localPosition = localPos;

		// SetParent keeps world transforms by default, so the local scale is set back to one to
		// undo the parent's scale.
		checkboxBacking.rectTransform.localScale = Vector3.one;
		checkboxTick.rectTransform.localScale = Vector3.one;

		checkboxBacking.rectTransform.sizeDelta = new Vector2(checkboxDiameter, checkboxDiameter);
		checkboxTick.rectTransform.sizeDelta = new Vector2(checkboxDiameter, checkboxDiameter);

		ApplyCheckboxAlpha();
	}

	private void Update()
	{
		UpdateVisuals();

		if (checkboxBacking.gameObject.activeInHierarchy)
		{
			ApplyCheckboxAlpha();
		}
	}

	public virtual void UpdateVisuals()
	{
		SetCheckboxTickVisibility(IsCriteriaTrue());
	}

	private void ApplyCheckboxAlpha()
	{
		// Pure white, so the checkbox alpha follows the text's alpha while its colour stays the
		// sprite's own.
		checkboxBacking.color = new Color(1, 1, 1, 1 * buttonText.color.a);
		checkboxTick.color = new Color(1, 1, 1, 1 * buttonText.color.a);
	}

	private void SetCheckboxTickVisibility(bool _isVisible)
	{
		checkboxTick.enabled = _isVisible;
	}
}
