/*
 * A polyline drawn as a chain of SpriteLines, one for each pair of neighbouring points. Points are
 * added and removed at the end, and each one can be moved; the segments follow. Colour, thickness
 * and visibility apply to every segment.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteLines : MonoBehaviour {

	private List<Vector2> points = new List<Vector2>();
	/// <summary>
	/// Segment i joins points i and i+1, so there is one fewer segment than points, and none when
	/// there are fewer than two points.
	/// </summary>
	private List<SpriteLine> segments = new List<SpriteLine>();

	private float thickness = 1f;
	private Color color = Color.white;

	public int NumPoints { get { return points.Count; } }

	public void Initialize(Transform _parentTF) {
		transform.SetParent(_parentTF);
		transform.localPosition = Vector3.zero;
		transform.localScale = Vector3.one;
		transform.localEulerAngles = Vector3.zero;
	}

	#region Points

	public void AddPoint(Vector2 _point) {
		points.Add(_point);
		if (points.Count > 1) {
			AddSegment();
			// The new segment's index is the old point count minus one. For example, adding a
			// third point creates segment 1, joining points 1 and 2.
			UpdateSegment(points.Count - 2);
		}
	}

	public void AddPoint(Vector3 _point) {
		AddPoint(new Vector2(_point.x, _point.y));
	}

	public void RemovePoint() {
		if (points.Count == 0) { return; }

		points.RemoveAt(points.Count - 1);
		// Keeps one fewer segment than points. For example, removing from 2 points leaves 1 point
		// and 1 segment, so that segment goes. Removing the only point leaves no segment to drop.
		if (segments.Count > 0 && segments.Count >= points.Count) {
			SpriteLine lastSegment = segments[segments.Count - 1];
			segments.RemoveAt(segments.Count - 1);
			Destroy(lastSegment.gameObject);
		}
	}

	public void SetPoint(int _index, Vector2 _point) {
		points[_index] = _point;
		// Point i ends segment i-1 and starts segment i. The last point starts no segment, so only
		// the one before it is redrawn.
		if (_index > 0) {
			UpdateSegment(_index - 1);
		}
		if (_index < segments.Count) {
			UpdateSegment(_index);
		}
	}

	private void AddSegment() {
		SpriteLine segment = new GameObject().AddComponent<SpriteLine>();
		segment.gameObject.name = gameObject.name + "Segment" + segments.Count;
		segment.transform.SetParent(transform);
		segment.transform.localPosition = Vector3.zero;
		segment.Initialize();
		// Applies the stored look, so segments added after SetThickness or SetColor match the
		// rest.
		segment.SetThickness(thickness);
		segment.SetColor(color);
		segments.Add(segment);
	}

	private void UpdateSegment(int _segmentIndex) {
		segments[_segmentIndex].SetStartAndEndPos(points[_segmentIndex], points[_segmentIndex + 1]);
	}

	#endregion

	#region Look

	public void SetThickness(float _thickness) {
		thickness = _thickness;
		for (int i = 0; i < segments.Count; i++) {
			segments[i].SetThickness(thickness);
		}
	}

	public void SetColor(Color _color) {
		color = _color;
		for (int i = 0; i < segments.Count; i++) {
			segments[i].SetColor(color);
		}
	}

	public void SetActive(bool _isActive) {
		// The segments are children of this object, so they show and hide with it.
		gameObject.SetActive(_isActive);
	}

	#endregion
}
