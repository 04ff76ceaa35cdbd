/*
 * Base class for level objects. It attaches a prop to a level and holds a camera-focus mode that
 * is broadcast whenever it changes. In edit mode it builds one main drag handle and a
 * subclass-chosen number of extra handles. Subclasses react through the abstract position callback
 * and virtual hooks to wire, unwire and place their extra handles. Teardown in OnDestroy removes
 * the handles, resets the focus mode and reports the prop to the level.
 */
using UnityEngine;

public abstract class Prop : MonoBehaviour {

    // Temp - @HandleSystem
    public const int CamFocusType_None = 0;
    public const int CamFocusType_Always = 1;
    public const int CamFocusType_OnlyFinale = 2;

    /// <summary>
    /// Lazily created eye sprite; null means no eyes are shown.
    /// </summary>
    private SpriteRenderer characterEyes;

    // Handle system variables
    protected int camFocusType;
    protected Level levelRef;
    protected SfxController sfxControllerRef;

    protected PropMainHandle mainHandle;
    protected PropExtraHandle[] extraHandles;

    protected abstract void OnMainHandlePositionChanged(Vector3 handlePos);

    // Exposed fields

    public virtual bool CanBeDestroyedFromLevel { get { return true; } }

    public int CamFocusType { get { return camFocusType; } }
    /// <summary>
    /// Returns -1 when the prop is not yet attached to a level.
    /// </summary>
    public int WorldIndex { get { return levelRef == null ? -1 : levelRef.WorldIndex; } }

    public Vector2 Pos {
        get { return gameObject.transform.localPosition; }
        set { gameObject.transform.localPosition = value; }
    }

    /// <summary>
    /// Needs levelRef, so it is only valid after Initialize.
    /// </summary>
    public Vector2 GlobalPos { get { return Pos + levelRef.AbsolutePos; } }

    /// <summary>
    /// Looks up a GameObject named SfxController by name, parents the prop under the level
    /// contents, and creates handles only in edit mode.
    /// </summary>
    protected virtual void Initialize(Level _levelRef) {
        levelRef = _levelRef;
        sfxControllerRef = GameObject.Find("SfxController").GetComponent<SfxController>();

        transform.SetParent(levelRef.ContentsGO.transform);
        transform.localScale = Vector3.one;

        if (levelRef.IsEditMode) {
            CreateHandles();
        }
    }

    /// <summary>
    /// Setting the focus type to None broadcasts the change if one was set, before the level is
    /// told the prop is gone.
    /// </summary>
    protected virtual void OnDestroy() {
        DestroyHandles();
        SetCamFocusType(CamFocusType_None);
        levelRef.OnPropDestroyed(this);
    }

    /// <summary>
    /// The event fires only when the value actually changes, so repeated calls with the same type
    /// are silent.
    /// </summary>
    protected void SetCamFocusType(int _type) {
        if (camFocusType != _type) {
            camFocusType = _type;
            GameManagers.Instance.EventManager.OnPropSetCamFocusType(this);
        }
    }

    // @HandleSystem

    public virtual void OnPropertyChanged() { }

    protected virtual bool DoMyHandlesSnapToGrid { get { return true; } }

    protected virtual int NUM_EXTRA_HANDLES { get { return 0; } }

    /// <summary>
    /// Handles are only created here; switching edit mode off leaves any existing handles in place.
    /// </summary>
    public virtual void OnEditModeEnabledOrDisabled(bool isEditMode) {
        if (isEditMode) {
            CreateHandles();
        }
    }

    private void CreateHandles() {
        // Guard so repeated calls from Initialize and the edit-mode toggle do not build duplicate
        // handles.
        if (mainHandle != null) { return; }

        GameObject handlePrefab = (GameObject)Resources.Load("Prefabs/Editor/LevelEditor/PropMainHandle");
        mainHandle = (Instantiate(handlePrefab) as GameObject).GetComponent<PropMainHandle>();
        mainHandle.transform.SetParent(levelRef.EditModeHandlesParentTF);
        mainHandle.Initialize(this, DoMyHandlesSnapToGrid);

        // Extra handles must exist before the subclass hooks wire and place them.
        CreateExtraHandles();

        AddEventListenersToHandles();
        PositionHandles();
    }

    private void DestroyHandles() {
        if (mainHandle == null) { return; }

        RemoveEventListenersFromHandles();
        Destroy(mainHandle.gameObject);
        mainHandle = null;

        DestroyExtraHandles();
    }

    private void CreateExtraHandles() {
        if (extraHandles != null) { return; }

        GameObject extraHandlePrefab = (GameObject)Resources.Load("Prefabs/Editor/LevelEditor/PropExtraHandle");
        // A count of zero still gives a non-null empty array, which also blocks re-creation.
        extraHandles = new PropExtraHandle[NUM_EXTRA_HANDLES];
        for (int i = 0; i < extraHandles.Length; i++) {
            extraHandles[i] = (Instantiate(extraHandlePrefab) as GameObject).GetComponent<PropExtraHandle>();
            extraHandles[i].transform.SetParent(levelRef.EditModeHandlesParentTF);
            extraHandles[i].Initialize(true);
        }
    }

    private void DestroyExtraHandles() {
        if (extraHandles == null) { return; }

        RemoveEventListenersFromExtraHandles();
        for (int i = extraHandles.Length - 1; i >= 0; i--) {
            Destroy(extraHandles[i].gameObject);
        }
        extraHandles = null;
    }

    private void AddEventListenersToHandles() {
        mainHandle.OnColorChanged += OnMainHandleColorChanged;
        mainHandle.OnMyPositionChanged += OnMainHandlePositionChanged;
        AddEventListenersToExtraHandles();
    }

    private void RemoveEventListenersFromHandles() {
        mainHandle.OnColorChanged -= OnMainHandleColorChanged;
        mainHandle.OnMyPositionChanged -= OnMainHandlePositionChanged;
        RemoveEventListenersFromExtraHandles();
    }

    protected void PositionHandles() {
        // The main handle copies the prop's local position.
        mainHandle.transform.localPosition = transform.localPosition;
        PositionExtraHandles();
    }

    protected virtual void OnMainHandleColorChanged(Color newColor, bool isDefaultColor) { }

    protected virtual void AddEventListenersToExtraHandles() { }
    protected virtual void RemoveEventListenersFromExtraHandles() { }
    protected virtual void PositionExtraHandles() { }

    // Character eyes

    public virtual void AddCharacterEyes() {
        // Created once and kept; it sits 16 units above the prop's origin and is sized to 40 by
        // 40.
        if (characterEyes == null) {
            GameObject characterEyesPrefab = (GameObject)Resources.Load("Prefabs/Props/CharacterEyes");
            characterEyes = (Instantiate(characterEyesPrefab) as GameObject).GetComponent<SpriteRenderer>();
            characterEyes.transform.SetParent(transform);
            characterEyes.transform.localPosition = new Vector3(0f, 16f, 0f);
            GameUtils.SizeSprite(characterEyes, 40.0f, 40.0f, true);
        }
    }

    protected void DestroyCharacterEyes() {
        if (characterEyes != null) {
            Destroy(characterEyes.gameObject);
            characterEyes = null;
        }
    }
}
