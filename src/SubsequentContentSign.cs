/*
 * Shows a sign that is either a numbered box or, for numbers above MAX_DISPLAY_NUMBER, a glow orb.
 * Initialize parents the sign, fills and sizes the text and border, picks the display, and
 * subscribes to camera zoom, which OnDestroy unsubscribes. LightUpWithDelay either shows the
 * content at once or hides it and lets Update count down to Appear. The loc offset tells callers
 * how much room the box takes, and it is zero for the orb.
 */
using UnityEngine;

public class SubsequentContentSign : MonoBehaviour
{
    private const float BOX_WIDTH = 24;
    private const float BOX_HEIGHT = 24;
    private const float PARTICLES_START_SIZE = 1.1f;
    private const int MAX_DISPLAY_NUMBER = 4;

    [SerializeField] private GameObject allContentGO = null;
    [SerializeField] private GameObject numberBoxGO = null;
    [SerializeField] private ParticleSystem glowOrbParticleSystem = null;
    [SerializeField] private SpriteRenderer borderSprite = null;
    [SerializeField] private TextMesh text = null;

    private bool doShowGlowOrbInsteadOfNumberBox;
    private float timeUntilAppear;
    private int signNumber;

    public int SignNumber { get { return signNumber; } }

    /// <summary>
    /// Returns 0 for the orb. For the box it returns half the box width plus 2: (24 + 2) * 0.5 =
    /// 13.
    /// </summary>
    public float GetLocOffset()
    {
        if (doShowGlowOrbInsteadOfNumberBox) return 0;

        float boxWidth = BOX_WIDTH; //word wrap isn't aware of text size, so we don't really support double-digit font loading in
        return (boxWidth + 2) * 0.5f;
    }

    #region Initialization
    
    public void Initialize(Transform parentTransform, int _signNumber)
    {
        transform.SetParent(parentTransform);
        transform.localScale = Vector3.one;

        timeUntilAppear = -1;
        signNumber = _signNumber;

        // Sign numbers below 1 are displayed as 1.
        string displayNumber = Mathf.Max(1, signNumber).ToString();

        // For example, sign 5 shows the glow orb and sign 4 shows the number box.
        doShowGlowOrbInsteadOfNumberBox = signNumber > MAX_DISPLAY_NUMBER;

        GameUtils.SizeSprite(borderSprite, BOX_WIDTH, BOX_HEIGHT, false);

        // 24 * 0.8 = 19.2, which rounds to a font size of 19.
        text.fontSize = Mathf.RoundToInt(24 * 0.8f);
        text.text = displayNumber;
        text.transform.localPosition = new Vector3(0, -1.68f, 0);

        glowOrbParticleSystem.gameObject.SetActive(doShowGlowOrbInsteadOfNumberBox);
        numberBoxGO.SetActive(!doShowGlowOrbInsteadOfNumberBox);

        GameManagers.Instance.EventManager.CameraZoomChangedEvent += OnCameraZoomChanged;
        // Applies the handler once for zoom 1, although the handler currently has an empty body.
        OnCameraZoomChanged(1);
    }

    #endregion


    #region Core

    private void Appear()
    {
        timeUntilAppear = -1;

        allContentGO.SetActive(true);
    }

    public void LightOff()
    {
        allContentGO.SetActive(false);
    }

    /// <summary>
    /// A delay of zero or less shows the content immediately. A positive delay hides it and starts
    /// the countdown.
    /// </summary>
    public void LightUpWithDelay(float _timeUntilAppear)
    {
        if (_timeUntilAppear <= 0)
        {
            Appear();
            return;
        }

        LightOff();

        timeUntilAppear = _timeUntilAppear;
    }

    /// <summary>
    /// Appear sets timeUntilAppear to -1, so the countdown stops after firing once.
    /// </summary>
    void Update()
    {
        if (timeUntilAppear > 0)
        {
            timeUntilAppear -= Time.deltaTime;
            if (timeUntilAppear <= 0) Appear();
        }
    }

    #endregion


    #region Event Handlers
    
    void OnCameraZoomChanged(float zoomAmount)
    {
    }

    public void DisappearAndDestroy()
    {
        Destroy(gameObject);
    }
   
    void OnDestroy()
    {
        GameManagers.Instance.EventManager.CameraZoomChangedEvent -= OnCameraZoomChanged;
    }

    #endregion
}
