/*
 * A straight line whose colour runs from a start colour to an end colour. Sprites take one colour
 * each, so the line is cut into equal SpriteLine pieces, and each piece takes the blend at its
 * middle. The start and end alphas scale the alphas of the two colours.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every public setter calls EnsurePieces first, so the line can be set up in any order, even
/// before Initialize. Positions and colours are stored and reapplied to all pieces whenever either
/// changes. Thickness and sorting order are passed straight to the pieces.
/// </summary>
public class GradientSpriteLine : MonoBehaviour {

	/// <summary>
	/// Six pieces give six flat colour bands along the line; raising this count makes the gradient
	/// smoother.
	/// </summary>
	private const int NUM_PIECES = 6;

	private List<SpriteLine> pieces;

	private Vector2 startPos = Vector2.zero;
	private Vector2 endPos = Vector2.zero;
	private Color startColor = Color.white;
	private Color endColor = Color.white;
	private float startAlpha = 1f;
	private float endAlpha = 1f;
	/// <summary>
	/// Kept so that pieces created later by EnsurePieces start with the current visibility.
	/// </summary>
	private bool isVisible = true;

	#region Properties

	public Vector2 StartPos {
		get { return startPos; }
		set {
			startPos = value;
			UpdatePiecePositions();
		}
	}

	public Vector2 EndPos {
		get { return endPos; }
		set {
			endPos = value;
			UpdatePiecePositions();
		}
	}

	public float Length { get { return Vector2.Distance(startPos, endPos); } }

	public bool IsVisible {
		get { return isVisible; }
		set {
			isVisible = value;
			EnsurePieces();
			for (int i = 0; i < pieces.Count; i++) {
				pieces[i].IsVisible = isVisible;
			}
		}
	}

	#endregion

	public void Initialize() {
		EnsurePieces();
		transform.localScale = Vector3.one;
		UpdatePiecePositions();
		ApplyColors();
	}

	/// <summary>
	/// Runs only once. It creates NUM_PIECES child objects at local zero under this transform,
	/// which is why every other method can safely call it first.
	/// </summary>
	private void EnsurePieces() {
		if (pieces != null) { return; }

		pieces = new List<SpriteLine>();
		for (int i = 0; i < NUM_PIECES; i++) {
			SpriteLine piece = new GameObject().AddComponent<SpriteLine>();
			piece.gameObject.name = "GradientPiece" + i;
			piece.transform.SetParent(transform);
			piece.transform.localPosition = Vector3.zero;
			piece.Initialize();
			piece.IsVisible = isVisible;
			pieces.Add(piece);
		}
	}

	#region Setters

	public void SetThickness(float _thickness) {
		EnsurePieces();
		for (int i = 0; i < pieces.Count; i++) {
			pieces[i].SetThickness(_thickness);
		}
	}

	public void SetSortingOrder(int _sortingOrder) {
		EnsurePieces();
		for (int i = 0; i < pieces.Count; i++) {
			pieces[i].SetSortingOrder(_sortingOrder);
		}
	}

	public void SetColors(Color _startColor, Color _endColor) {
		startColor = _startColor;
		endColor = _endColor;
		ApplyColors();
	}

	public void SetAlphas(float _startAlpha, float _endAlpha) {
		startAlpha = _startAlpha;
		endAlpha = _endAlpha;
		ApplyColors();
	}

	#endregion

	private void UpdatePiecePositions() {
		EnsurePieces();
		for (int i = 0; i < pieces.Count; i++) {
			// For example, piece 2 spans 2/6 to 3/6 of the way from start to end. Neighbouring
			// pieces share an endpoint, so there are no gaps between them.
			float locStart = i / (float)NUM_PIECES;
			float locEnd = (i + 1) / (float)NUM_PIECES;
			pieces[i].SetStartAndEndPos(Vector2.Lerp(startPos, endPos, locStart), Vector2.Lerp(startPos, endPos, locEnd));
		}
	}

	private void ApplyColors() {
		EnsurePieces();
		// The alphas multiply each colour's own alpha; a start colour alpha of 0.8 with startAlpha
		// 0.5 gives 0.4.
		Color startColorApplied = new Color(startColor.r, startColor.g, startColor.b, startColor.a * startAlpha);
		Color endColorApplied = new Color(endColor.r, endColor.g, endColor.b, endColor.a * endAlpha);
		for (int i = 0; i < pieces.Count; i++) {
			// Each piece takes the colour at its middle: piece 0 samples at 1/12 and piece 5 at
			// 11/12. So neither end shows its pure end colour.
			float locMiddle = (i + 0.5f) / NUM_PIECES;
			pieces[i].SetColor(Color.Lerp(startColorApplied, endColorApplied, locMiddle));
		}
	}
}
