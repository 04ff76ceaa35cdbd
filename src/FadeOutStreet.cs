/*
 * Draws a fixed street line that can fade away, used as a single final street. Initialize must run
 * first: it zeroes the transform, takes the default street colour for the level's world theme, and
 * lays a white-gradient sprite line between fixed start and end points. After FadeOut is called,
 * Update lowers the stored alpha each frame until it reaches zero.
 */
using UnityEngine;

public class FadeOutStreet : MonoBehaviour {

    [SerializeField] private SpriteLine spriteLine = null;

    private bool isFadingOut;
    private float alpha;
    private Level levelRef;

    [SerializeField] private Sprite whiteGradientSpriteRef = null;
    
    // Exposed fields

    public Level LevelRef { get { return levelRef; } }

    public void Initialize(Level _levelRef) {
        levelRef = _levelRef;

        transform.localPosition = Vector2.zero;
        transform.localScale = Vector3.one;

        int worldIndex = levelRef.WorldIndex;
        Color color = Colors.GetStreetColorDefault(Colors.GetBGTheme(worldIndex));
        // Keep the theme colour's own alpha as the starting point, so the fade starts from the
        // colour's real opacity.
        alpha = color.a;

        Vector2 startPos = new Vector2(PlayerVictoryController.FINAL_STREET_START_POS_X, PlayerVictoryController.FINAL_STREET_START_POS_Y);
        Vector2 endPos = new Vector2(PlayerVictoryController.FINAL_STREET_END_POS_X, PlayerVictoryController.FINAL_STREET_END_POS_Y);
        spriteLine.Initialize(startPos, endPos);
        spriteLine.SetSourceSprite(whiteGradientSpriteRef);
        spriteLine.SetThickness(GameVisualProperties.StreetBodyThickness);
        spriteLine.SetColor(color);
    }

    // Fading

    private void Update() {
        // Once alpha hits zero the check fails, so no more SetAlpha calls are made.
        if (isFadingOut && alpha > 0f) {
            // Fades at 0.1 alpha per second regardless of frame rate; for example, a starting
            // alpha of 1.0 reaches 0 after 10 seconds. Mathf.Max stops it from going negative.
            alpha = Mathf.Max(0.0f, alpha - Time.deltaTime * 0.1f);
            spriteLine.SetAlpha(alpha);
        }
    }

    public void FadeOut() {
        isFadingOut = true;
    }
}
