/*
 * Base for particles in the gameplay view. Their bounds come from the camera's actual view rect
 * and refresh whenever the camera's view sector changes. They fade as zoom moves away from 1.
 */
using UnityEngine;

public class BPBaseGameplay : BPBase {
    protected override Rect GetMyCameraViewRect() {
        if (cameraControllerRef != null) {
            return cameraControllerRef.ViewRect_Actual;
        } else {
            return DefaultCameraViewRect();
        }
    }

    protected override void AddEventListeners() {
        base.AddEventListeners();
        GameManagers.Instance.EventManager.CameraViewSectorChangedEvent += OnCameraViewSectorChanged;
    }

    protected override void RemoveEventListeners() {
        base.RemoveEventListeners();
        GameManagers.Instance.EventManager.CameraViewSectorChangedEvent -= OnCameraViewSectorChanged;
    }

    protected override void OnCameraZoomChanged(float zoomAmount) {
        // Alpha falls linearly with distance from zoom 1: zoom 1.5 gives 0.4, and any zoom about
        // 0.83 or more away gives 0.
        float zoomDist = Mathf.Abs(1 - zoomAmount);
        float masterAlpha = Mathf.Max(0, 1 - zoomDist * 1.2f);
        SetMasterAlpha(masterAlpha);
    }

    private void OnCameraViewSectorChanged(Rect viewRectActual, Rect viewRectGameplay) {
        UpdateBounds(viewRectActual);
    }
}
