/*
 * A straight line drawn as dashes: each dash is dashSize long and followed by a gap of the same
 * size, so the pattern repeats every two dash sizes. TextureOffsetX shifts the pattern along the
 * line by that fraction of one repeat, which lets a caller scroll the dashes. Dashes are SpriteLine
 * children, made as the line's length needs them and clipped to its ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class DashedLine : MonoBehaviour {

	private List<SpriteLine> dashes = new List<SpriteLine>();

	private float dashSize = 10f;
	private Vector2 startPos = Vector2.zero;
	private Vector2 endPos = Vector2.zero;
	private float thickness = 1f;
	private Color color = Color.white;
	private float textureOffsetX = 0f;
	private bool isVisible = true;

	public bool IsVisible {
		get { return isVisible; }
		set {
			isVisible = value;
			UpdateDashes();
		}
	}

	public float TextureOffsetX {
		get { return textureOffsetX; }
		set {
			textureOffsetX = value;
			UpdateDashes();
		}
	}

	public void Initialize(float _dashSize) {
		dashSize = Mathf.Max(0.01f, _dashSize);
		UpdateDashes();
	}

	#region Setters

	public void SetStartAndEndPos(Vector2 _startPos, Vector2 _endPos) {
		startPos = _startPos;
		endPos = _endPos;
		UpdateDashes();
	}

	public void SetThickness(float _thickness) {
		thickness = _thickness;
		for (int i = 0; i < dashes.Count; i++) {
			dashes[i].SetThickness(thickness);
		}
	}

	public void SetColor(Color _color) {
		color = _color;
		for (int i = 0; i < dashes.Count; i++) {
			dashes[i].SetColor(color);
		}
	}

	public void SetColor(Color _color, float _alpha) {
		SetColor(new Color(_color.r, _color.g, _color.b, _alpha));
	}

	#endregion

	private SpriteLine AddDash() {
		SpriteLine dash = new GameObject().AddComponent<SpriteLine>();
		dash.gameObject.name = "Dash" + dashes.Count;
		dash.transform.SetParent(transform);
		dash.transform.localPosition = Vector3.zero;
		dash.Initialize();
		dash.SetThickness(thickness);
		dash.SetColor(color);
		dashes.Add(dash);
		return dash;
	}

	private void UpdateDashes() {
		float length = Vector2.Distance(startPos, endPos);
		float period = dashSize * 2f;

		// The pattern's first dash may begin before the start; a whole repeat before it covers any
		// offset.
		float offsetDist = (textureOffsetX - Mathf.Floor(textureOffsetX)) * period;
		float dashStartDist = offsetDist - period;

		int numDashesUsed = 0;
		if (isVisible && length > 0f) {
			while (dashStartDist < length) {
				float clippedStart = Mathf.Max(0f, dashStartDist);
				float clippedEnd = Mathf.Min(length, dashStartDist + dashSize);
				if (clippedEnd > clippedStart) {
					SpriteLine dash = (numDashesUsed < dashes.Count) ? dashes[numDashesUsed] : AddDash();
					dash.SetStartAndEndPos(Vector2.Lerp(startPos, endPos, clippedStart / length), Vector2.Lerp(startPos, endPos, clippedEnd / length));
					dash.IsVisible = true;
					numDashesUsed++;
				}
				dashStartDist += period;
			}
		}

		for (int i = numDashesUsed; i < dashes.Count; i++) {
			dashes[i].IsVisible = false;
		}
	}
}
