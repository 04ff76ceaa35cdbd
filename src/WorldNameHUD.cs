/*
 * Shows the selected world's name as a fading corner label during world select and world unveil.
 * Start clones the template Text into one tinted label per world, destroys the template and
 * subscribes to events. Those events only flip isOpen and set the selected index, and OnDestroy
 * unsubscribes them. Update eases a master alpha toward 0.6 or 0 and each label's own alpha toward
 * 1 when selected or 0 otherwise. It applies their product and deactivates textsGO once fully
 * faded out.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldNameHUD : MonoBehaviour 
{
    [SerializeField] private GameObject textsGO;
    [SerializeField] private Text sourceText;
    /// <summary>
    /// Per-label fade values in 0..1, indexed like worldTexts by world index and multiplied by
    /// masterAlpha when applied.
    /// </summary>
    private float[] worldTextsAlphas;
    private Text[] worldTexts;
    private bool isOpen;
    private float masterAlpha;
    private int currentlySelectedWorldIndex;

	void Start () 
	{
        // Starting
        isOpen = false;
        masterAlpha = 0f;

        // Create texts
        worldTexts = new Text[12];
        worldTextsAlphas = new float[12];
        for(int i=0; i<worldTexts.Length; ++i)
        {
            worldTexts[i] = ((GameObject)Instantiate(sourceText.gameObject)).GetComponent<Text>();
            worldTexts[i].gameObject.name = "WorldNameText_" + GameProperties.GetWorldNamePlayerFacing(i);
            worldTexts[i].transform.SetParent(sourceText.transform.parent);
            worldTexts[i].transform.localPosition = Vector3.zero;
            worldTexts[i].transform.localScale = Vector3.one;
            worldTexts[i].transform.localEulerAngles = Vector3.zero;
            // Tint is halfway between the world's view-all background colour and white. Alpha is
            // then forced to 0, so nothing shows until Update fades it in.
            worldTexts[i].color = Color.Lerp(Colors.GetBGColor_ViewAllWorlds(Colors.GetBGTheme(i)), Color.white, 0.5f);
            worldTexts[i].text = GameProperties.GetWorldNamePlayerFacing(i);
            worldTextsAlphas[i] = 0f;
            GameUtils.SetUIGraphicAlpha(worldTexts[i], 0f);
        }
        // The template is destroyed after cloning, so sourceText can't be used after Start.
        Destroy(sourceText.gameObject);
        AlignTextsToDeviceOrientation();

        // Add listeners
        GameManagers.Instance.EventManager.DeviceOrientationChangedEvent += AlignTextsToDeviceOrientation;
        GameManagers.Instance.EventManager.WorldSelectClosedEvent += OnWorldSelectClosed;
        GameManagers.Instance.EventManager.WorldSelectOpenedEvent += OnWorldSelectOpened;
        GameManagers.Instance.EventManager.WorldSelectControllerSelectWorldEvent += OnSelectWorld;
        GameManagers.Instance.EventManager.WorldBeginUnveilEvent += OnWorldBeginUnveil;
        GameManagers.Instance.EventManager.WorldFinishUnveilEvent += OnWorldFinishUnveil;
	}



    void OnDestroy()
    {
         // Remove listeners
        GameManagers.Instance.EventManager.DeviceOrientationChangedEvent -= AlignTextsToDeviceOrientation;
        GameManagers.Instance.EventManager.WorldSelectClosedEvent -= OnWorldSelectClosed;
        GameManagers.Instance.EventManager.WorldSelectOpenedEvent -= OnWorldSelectOpened;
        GameManagers.Instance.EventManager.WorldSelectControllerSelectWorldEvent -= OnSelectWorld;
        GameManagers.Instance.EventManager.WorldBeginUnveilEvent -= OnWorldBeginUnveil;
        GameManagers.Instance.EventManager.WorldFinishUnveilEvent -= OnWorldFinishUnveil;
    }



    private void AlignTextsToDeviceOrientation()
    {
        // LandscapeRight puts labels in the top-left corner, 50 units in from each edge. Every
        // other orientation uses the top-right corner.
        bool isLeftHandedLandscape = (ScreenController.DeviceOrientation == DeviceOrientation.LandscapeRight);
        for(int i=0; i<worldTexts.Length; ++i)
        {
            if(isLeftHandedLandscape)
            {
                worldTexts[i].alignment = TextAnchor.UpperLeft;
                // Pivot and both anchors share one corner, so anchoredPosition becomes a plain
                // offset from that corner.
                worldTexts[i].rectTransform.pivot = worldTexts[i].rectTransform.anchorMin = worldTexts[i].rectTransform.anchorMax = new Vector2(0f, 1f);
                worldTexts[i].rectTransform.anchoredPosition = new Vector3(+50f, -50f, 0f);
            }
            else
            {
                worldTexts[i].alignment = TextAnchor.UpperRight;
                worldTexts[i].rectTransform.pivot = worldTexts[i].rectTransform.anchorMin = worldTexts[i].rectTransform.anchorMax = new Vector2(1f, 1f);
                worldTexts[i].rectTransform.anchoredPosition = new Vector3(-50f, -50f, 0f);
            }
        }
    }

    private void Open()
    {
        isOpen = true;
    }

    private void Close()
    {
        isOpen = false;
    }

    #region Event Handlers
    private void OnWorldSelectClosed()
    {
        Close();
    }
    private void OnWorldSelectOpened()
    {
        Open();
    }
    private void OnSelectWorld(int _worldIndex)
    {
        if(currentlySelectedWorldIndex != _worldIndex)
        {
            currentlySelectedWorldIndex = _worldIndex;
        }
    }
    /// <summary>
    /// The index is set before opening, so the right label fades in with the unveil.
    /// </summary>
    private void OnWorldBeginUnveil(int _worldIndex)
    {
        currentlySelectedWorldIndex = _worldIndex;
        Open();
    }
    private void OnWorldFinishUnveil()
    {
        Close();
    }
    #endregion

	void Update () 
	{
        // Update master alpha
        float targetAlpha = (isOpen ? 0.6f : 0f);
        // Moves 1/42 of the remaining gap per frame, so speed depends on frame rate. From 0 toward
        // 0.6 the first frame gives about 0.0143. The snap below lets it reach exactly 0, which
        // the deactivation check needs.
        masterAlpha += (targetAlpha - masterAlpha) / 42f;
        if(Mathf.Abs(masterAlpha - targetAlpha) < 0.001f) { masterAlpha = targetAlpha; }

        // We know we're closed when master alpha hits 0, so deactive ourselves
        textsGO.SetActive(isOpen || masterAlpha > 0f);

        // Update texts
        if(textsGO.activeSelf)
        {
            // Sub-alphas advance only while textsGO is active. When hidden they keep their last
            // values and resume from them on reopen.
            for(int i=0; i<worldTexts.Length; ++i)
            {
                // currentlySelectedWorldIndex starts at 0, so world 0's label is the target until
                // a select or unveil event changes it.
                float targetSubAlpha = (currentlySelectedWorldIndex == i ? 1f : 0f);
                // Eases by 1/7 of the gap per frame. A label going from 0 to 1 reads 0.143, then
                // 0.265, then 0.370.
                worldTextsAlphas[i] += (targetSubAlpha - worldTextsAlphas[i]) / 7f;
                GameUtils.SetUIGraphicAlpha(worldTexts[i], masterAlpha * worldTextsAlphas[i]);
            }
        }
	}
}
