/*
 * Base for world-select particles; they run on unscaled time and take their bounds from the
 * world-select rect.
 */
using UnityEngine;

public class BPBaseWorld : BPBase {
    protected override float DeltaTime() {
        return Time.unscaledDeltaTime;
    }

    protected override Rect GetMyCameraViewRect() {
        if (cameraControllerRef != null) {
            return cameraControllerRef.ViewRect_WorldSelect;
        } else {
            return DefaultCameraViewRect();
        }
    }

    protected override void OnCameraZoomChanged(float zoomAmount) {
        // Alpha is 0 at zoom 1 or above and 1 at 0.5 or below; for example, zoom 0.75 gives 0.5.
        float masterAlpha = Mathf.InverseLerp(1f, 0.5f, zoomAmount);
        SetMasterAlpha(masterAlpha);
    }
}
