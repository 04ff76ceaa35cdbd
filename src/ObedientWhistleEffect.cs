/*
 * Shows four expanding ripple circles around a cart while it is being pulled. Each FixedUpdate
 * eases a velocity toward a fixed maximum while pulling and damps it otherwise. That velocity both
 * advances a phase that wraps between 0 and 1 and sets the overall alpha, so the ripples fade as
 * they slow. SetCartRef must be called before the first FixedUpdate.
 */
using UnityEngine;

public class ObedientWhistleEffect : MonoBehaviour {

	readonly float RADIUS_MIN = (PlatformManager.IsPlatformMobile() ? 80 : 13);
	readonly float RADIUS_FULL = (PlatformManager.IsPlatformMobile() ? 150 : 28);

	readonly Color rippleColor = Colors.ENEMY_HEAD_LINE_COLOR_OBEDIENT;

	const int NUM_RIPPLES = 4;

	const float MAX_RIPPLES_LOC_VEL = 0.07f;


	private Vectrosity.VectorLine[] rippleLines;


	private bool areLinesVisible;

	private float ripplesAlpha;


	float ripplesLoc;

	float ripplesLocVel;

	Cart cartRef;



	void Start () {
		CreateRippleLines();

		ripplesLoc = 0f;
		ripplesLocVel = 0f;
	}


	public void SetCartRef (Cart _cartRef) {
		cartRef = _cartRef;
	}


	void CreateRippleLines () {
		DestroyRippleLines();

		rippleLines = new Vectrosity.VectorLine[NUM_RIPPLES];

		for (int i = 0; i < NUM_RIPPLES; i ++) {
			rippleLines[i] = new Vectrosity.VectorLine("ObedientWhistleEffectRipple", new Vector3[20], null, 2f, Vectrosity.LineType.Continuous);
			rippleLines[i].drawTransform = transform;
			rippleLines[i].Draw3DAuto();
		}
	}

	void FixedUpdate () {
		bool previouslyVisible = areLinesVisible;

		if (cartRef.IsObedientPulling) {
			// While pulling, each step closes a sixth of the gap to −0.07. After release, the
			// velocity decays by 14% per step until the alpha drops below 0.0001.
			ripplesLocVel += (-MAX_RIPPLES_LOC_VEL - ripplesLocVel) / 6;
		} else {
			ripplesLocVel *= 0.86f;
		}

		ripplesLoc += ripplesLocVel;
		if (ripplesLoc < 0) {
			ripplesLoc ++;
		} else if (ripplesLoc > 1) {
			ripplesLoc --;
		}

		ripplesAlpha = (Mathf.Abs(ripplesLocVel) / MAX_RIPPLES_LOC_VEL) * 0.7f;
		
		areLinesVisible = Mathf.Abs(ripplesAlpha) > 0.0001f;

		if (areLinesVisible && !previouslyVisible) {
			SetLinesVisibility(true);
		} else if (!areLinesVisible && previouslyVisible) {
			SetLinesVisibility(false);
		}

		
		if (areLinesVisible) {
			for (int i = 0; i < NUM_RIPPLES; i ++) {
				// Ring i sits at the squared fraction (i + phase)/4 of RADIUS_FULL, which bunches
				// the rings near the centre. For example, with phase 0.5, ring 1 gets t = 0.1406.
				float t = Mathf.Pow((i + ripplesLoc) / NUM_RIPPLES, 2);
				float radius = t * RADIUS_FULL;
				
				float alpha;
				// Rings under 12 units fade in from the centre at 72% strength, and larger rings
				// fade out toward RADIUS_FULL. RADIUS_MIN is added only when the circle is drawn.
				if (radius > 12) {
					alpha = (1 - (radius / RADIUS_FULL)) * ripplesAlpha;
				} else {
					alpha = Mathf.InverseLerp(0, 12, radius) * ripplesAlpha * 0.72f;
				}

				rippleLines[i].SetWidth(1 + alpha);
				rippleLines[i].MakeCircle(Vector3.zero, radius + RADIUS_MIN);
				rippleLines[i].SetColor(new Color(rippleColor.r, rippleColor.g, rippleColor.b, alpha));
			}
		}
	}


	void SetLinesVisibility (bool _areVisible) {
		for (int i = 0; i < NUM_RIPPLES; i ++) {
			// A line is also kept inactive whenever this object is inactive in the hierarchy.
			rippleLines[i].active = _areVisible && gameObject.activeInHierarchy;
		}
	}



	void DestroyRippleLines () {
		if (rippleLines != null) {
			for (int i = 0; i < rippleLines.Length; i ++) {
				Vectrosity.VectorLine.Destroy(ref rippleLines[i]);
			}
		}
	}

	void OnDestroy () {
		DestroyRippleLines();
	}

}
