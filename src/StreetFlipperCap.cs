/*
 * Sizes a fill sprite and a stroke sprite to a 12 by 8 cap on Start. It tints both in one colour,
 * with the stroke opaque and the fill alpha scaled from a 0 to 1 channel value.
 */
using UnityEngine;

public class StreetFlipperCap : MonoBehaviour {

    private const float capW = 12.0f;
    private const float capH = 8.0f;

    [SerializeField] private SpriteRenderer fillSprite = null;
    [SerializeField] private SpriteRenderer strokeSprite = null;
    private float fillAlpha;
    private float strokeAlpha;

    private void Start() {
        GameUtils.SizeSprite(fillSprite, capW, capH, false);
        GameUtils.SizeSprite(strokeSprite, capW, capH, false);
        fillAlpha = 1.0f;
        strokeAlpha = 1.0f;
    }

    /// <summary>
    /// The colour is assigned before the alpha because assigning a colour also replaces the alpha.
    /// For example, channelLoc 0.5 gives a fill alpha of 0.4.
    /// </summary>
    public void SetColor(Color color, float channelLoc) {
        fillAlpha = channelLoc * 0.8f;
        strokeAlpha = 1.0f;

        fillSprite.color = color;
        strokeSprite.color = color;
        GameUtils.SetSpriteAlpha(fillSprite, fillAlpha);
        GameUtils.SetSpriteAlpha(strokeSprite, strokeAlpha);
    }
}
