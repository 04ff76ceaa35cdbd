/*
 * Draws two large pulsing glow sprites behind one playable world and sets how visible they are
 * from the camera's view amounts and the world's lock and hidden state. Initialize must run first:
 * it moves the sprites under a shared parent, orders, centers and sizes them, and makes them
 * transparent. Update then re-applies a slow size pulse while either sprite is shown.
 * OnCameraViewStateLocChanged always caches the latest view amounts but leaves alpha alone during
 * unveiling, where UnveilCoroutine fades in against those cached values instead. For non-playable
 * worlds the sprites are destroyed and nulled, and the other methods check for that.
 */
using System.Collections;
using UnityEngine;

public class WorldBacking : MonoBehaviour
{
    #region Serialized Fields

    [SerializeField] private SpriteRenderer auraSpriteA;
    [SerializeField] private SpriteRenderer auraSpriteB;
    [SerializeField] private World         worldRef;
    
    #endregion // Serialized Fields

    #region Private Attributes

    /// <summary>
    /// Last alpha applied to each sprite, shared by the camera callback and the unveil fade.
    /// </summary>
    private float auraSpriteAAlpha;
    private float auraSpriteBAlpha;

    /// <summary>
    /// Base sprite sizes computed once in Initialize; the pulse scales these rather than the
    /// current size, so it never compounds.
    /// </summary>
    private float auraSpriteAWidthNeutral;
    private float auraSpriteAHeightNeutral;
    private float auraSpriteBWidthNeutral;
    private float auraSpriteBHeightNeutral;
    
    /// <summary>
    /// Cached even when nothing is drawn, so a later unveil fades toward the current view state.
    /// </summary>
    private float cachedViewAmountWorldAndBeyond;
    private float cachedViewAmountWorldSelect;
    private int WorldIndex;

    #endregion // Private Attributes
    
    #region Properties

    /// <summary>
    /// Unscaled delta keeps the fade moving while Time.timeScale is zero.
    /// </summary>
    private float frameTimeScaleUnscaled => Time.unscaledDeltaTime * GameVisualProperties.WorldTimeScale;

    #endregion // Properties
    
    public void Initialize(int _worldIndex, Transform auraSpriteParentTransform)
    {
        WorldIndex = _worldIndex;
        
        // Do not animate the standard aura for debug worlds
        if (!worldRef.WorldDataRef.IsPlayableWorld)
        {
            Destroy(auraSpriteA.gameObject);
            Destroy(auraSpriteB.gameObject);
            // Null sprites tell Update, OnCameraViewStateLocChanged and OnDestroy to skip their
            // work.
            auraSpriteA = auraSpriteB = null;
            
            return;
        }
        
        auraSpriteA.transform.SetParent(auraSpriteParentTransform);
        auraSpriteB.transform.SetParent(auraSpriteParentTransform);

        // Make it easier to locate these in the hierarchy.
        auraSpriteA.name = "AuraSpriteA_w" + WorldIndex;
        auraSpriteB.name = "AuraSpriteB_w" + WorldIndex;

        // A always sorts below B for fewer than 20 worlds, and each world sorts above
        // lower-indexed ones, e.g. world 3 gives A -117 and B -97.
        auraSpriteA.sortingOrder = -120 + WorldIndex;
        auraSpriteB.sortingOrder = -100 + WorldIndex;

        Rect boundsRect = worldRef.WorldDataRef.BoundsRectPlayableLevels;
        
        auraSpriteA.transform.localPosition = boundsRect.center;
        auraSpriteB.transform.localPosition = boundsRect.center;

        // Margins make A far wider than B, e.g. bounds 1000 wide give A 52000 and B 18000.
        auraSpriteAWidthNeutral  = boundsRect.size.x * 2f + 50000f;
        auraSpriteAHeightNeutral = boundsRect.size.y * 2f + 50000f;

        auraSpriteBWidthNeutral  = boundsRect.size.x * 2f + 16000;
        auraSpriteBHeightNeutral = boundsRect.size.y * 2f + 16000;
    
        ApplyAurasSizes();
        
        auraSpriteA.color = Colors.GetBGColor_ViewAllWorlds(Colors.GetBGTheme(WorldIndex));
        auraSpriteB.color = Colors.GetBGColor_ViewAllWorlds(Colors.GetBGTheme(WorldIndex));

        // Stay invisible until the camera callback or Unveil sets alpha.
        GameUtils.SetSpriteAlpha(auraSpriteA, 0f);
        GameUtils.SetSpriteAlpha(auraSpriteB, 0f);
    }

    /// <summary>
    /// The sprites were reparented away from this object, so they are not destroyed with it and
    /// must be destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        if (auraSpriteA != null)
        {
            Destroy(auraSpriteA.gameObject);
        }
        
        if (auraSpriteB != null)
        {
            Destroy(auraSpriteB.gameObject);
        }
    }

    private void Update()
    {        
        if (auraSpriteA == null)
        {
            return;
        }
        
        // Resizing is skipped while both sprites are hidden.
        if (auraSpriteA.enabled || auraSpriteB.enabled)
        {
            ApplyAurasSizes();
        }
    }

    /// <summary>
    /// Resizes the aura sprites to their neutral sizes, scaled by a slow pulse.
    /// </summary>
    private void ApplyAurasSizes()
    {
        // Pulse, but stay big and noticeable when zoomed in.
        float scaleAdjust = 1f + Mathf.Sin((Time.unscaledTime + WorldIndex * .2f) * .3f) * 0.08f;
        
        // Sine in [-1,1] gives scale 0.92 to 1.08 over about 21 seconds, and the index offset
        // shifts each world's phase.
        GameUtils.SizeSprite(auraSpriteA, auraSpriteAWidthNeutral * scaleAdjust, auraSpriteAHeightNeutral * scaleAdjust, false);
        GameUtils.SizeSprite(auraSpriteB, auraSpriteBWidthNeutral * scaleAdjust, auraSpriteBHeightNeutral * scaleAdjust, false);
    }
    
    public void OnCameraViewStateLocChanged(float _viewAmountWorldAndBeyond, float _viewAmountWorldSelect)
    {
        cachedViewAmountWorldAndBeyond = _viewAmountWorldAndBeyond;
        cachedViewAmountWorldSelect = _viewAmountWorldSelect;
        
        if (auraSpriteA == null)
        {
            return;
        }
        
        // The unveil fade owns the alphas until it finishes.
        if (worldRef.IsInUnveilingSequence)
        {
            return;
        }
        
        // A shows in either view, B only in world select, e.g. amounts 0.5 and 0.2 give A 0.17 and
        // B 0.18.
        auraSpriteAAlpha = Mathf.Max(cachedViewAmountWorldAndBeyond, cachedViewAmountWorldSelect) * .34f;
        auraSpriteBAlpha = cachedViewAmountWorldSelect * .9f;
        
        GameUtils.SetSpriteAlpha(auraSpriteA, auraSpriteAAlpha);
        GameUtils.SetSpriteAlpha(auraSpriteB, auraSpriteBAlpha);
        
        auraSpriteA.enabled = auraSpriteAAlpha > 0;
        auraSpriteB.enabled = auraSpriteBAlpha > 0;
        
        // Locked worlds lose B, and locked hidden worlds lose both, whatever the alphas.
        if (!worldRef.WorldDataRef.IsWorldUnlocked)
        {
            auraSpriteB.enabled = false;
            
            if (worldRef.WorldDataRef.IsHiddenWorld)
            {
                auraSpriteA.enabled = false;
            }
        }
    }
    
    public void Unveil()
    {
        StartCoroutine(UnveilCoroutine());
    }
    
    /// <summary>
    /// Fades the aura sprite in. Sprite alpha is scaled against the cached view amounts
    /// for the two camera view states, meaning it will not be visible at all if the world
    /// is completely removed from the player's view.
    /// </summary>
    private IEnumerator UnveilCoroutine()
    {
        // Both are enabled up front so the fade is drawn even if earlier alpha or lock state had
        // disabled them.
        auraSpriteA.enabled = auraSpriteB.enabled = true;
        
        float masterAlpha = 0f;

        while (masterAlpha < 1)
        {
            // Reaching 1 takes 1/(0.007 × WorldTimeScale) seconds of unscaled time.
            masterAlpha += 0.007f * frameTimeScaleUnscaled;
            // Snapping to 1 ends the loop with a frame at full strength.
            if (masterAlpha > 0.99)
            {
                masterAlpha = 1f;
            }
            
            // Matches the camera callback's formula times masterAlpha, so the last frame agrees
            // with it.
            auraSpriteAAlpha = masterAlpha * Mathf.Max(cachedViewAmountWorldAndBeyond, cachedViewAmountWorldSelect) * .34f;
            auraSpriteBAlpha = masterAlpha * cachedViewAmountWorldSelect * .9f;
            
            GameUtils.SetSpriteAlpha(auraSpriteA, auraSpriteAAlpha);
            GameUtils.SetSpriteAlpha(auraSpriteB, auraSpriteBAlpha);
            
            yield return null;
        }
    }
}
