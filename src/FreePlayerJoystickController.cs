/*
 * Turns a held touch or left mouse button into a steering vector clamped to the unit circle, and
 * otherwise reports InputManager's movement axis with y negated. Update must run every frame. The
 * first contact becomes the stick center, which is then dragged along so it stays within
 * JOYSTICK_RADIUS pixels of the finger.
 */
using UnityEngine;

public class FreePlayerJoystickController
{
  private const float JOYSTICK_RADIUS = 40f;

  /// <summary>
  /// This is computed once; on other platforms Update only reports the InputManager axes.
  /// </summary>
  private static bool isEnabled = (PlatformManager.IsPlatformMobile() || Application.isEditor);

  #region Fields

  private bool isDown;

  private Vector2 appliedJoystickAxes;
  private Vector2 joystickCenter;
  private Vector2 touchPos;

  #endregion

  public FreePlayerJoystickController() { }

  #region Properties
  public bool IsDown
  {
    get { return isDown; }
  }
  public Vector2 InputAxes
  {
    get { return appliedJoystickAxes; }
  }
  #endregion

  #region Methods

  private Vector2 GetTouchPos()
  {
    return Input.touchCount > 0 ? 
      Input.touches[0].position : 
      new Vector2(Input.mousePosition.x, Input.mousePosition.y);
  }

  public void Update()
  {
    appliedJoystickAxes = new Vector2(GameManagers.Instance.InputManager.MovementAxis.x, -GameManagers.Instance.InputManager.MovementAxis.y);

    if (isEnabled)
    {
      if (Input.touchCount > 0 || Input.GetMouseButton(0))
      {
        if (!isDown) OnTouchDown();

        touchPos = GetTouchPos();
        KeepCenterTetheredToTouch();
        // For example, a center of (100,100) and a touch at (120,70) give (20,30)/40 = (0.5,0.75).
        // Pushing upward therefore yields negative y, the same convention as the negated fallback.
        appliedJoystickAxes = new Vector2(touchPos.x - joystickCenter.x,
                                          joystickCenter.y - touchPos.y) / JOYSTICK_RADIUS;
        appliedJoystickAxes = Vector2.ClampMagnitude(appliedJoystickAxes, 1);
      }
      else if (isDown)
      {
        OnTouchUp();
      }
    }
  }

  private void KeepCenterTetheredToTouch()
  {
    float joystickTouchDist = Vector2.Distance(touchPos, joystickCenter);

    if (joystickTouchDist > JOYSTICK_RADIUS)
    {
      float angle = Mathf.Atan2(touchPos.y - joystickCenter.y, touchPos.x - joystickCenter.x);
      // This puts the center exactly JOYSTICK_RADIUS away along the line to the touch, so full
      // deflection holds while the stick follows the finger.
      joystickCenter = touchPos - new Vector2(Mathf.Cos(angle) * JOYSTICK_RADIUS, Mathf.Sin(angle) * JOYSTICK_RADIUS);
    }
  }

  private void OnTouchDown()
  {
    isDown = true;
    joystickCenter = GetTouchPos();
  }

  private void OnTouchUp()
  {
    isDown = false;
  }

  #endregion
}
