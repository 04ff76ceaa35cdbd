/*
 * Central publish point for game-wide notifications. Each public event has a matching method that
 * producers call, and that method forwards its arguments unchanged to every listener subscribed
 * with +=. The delegates declared at the top fix each event's argument list, so a listener's
 * method must match the delegate named in that event's declaration. The only state kept is the
 * subscriber lists. Raising an event runs every handler synchronously on the caller's thread, in
 * subscription order, before the raising method returns. A listener that never unsubscribes with
 * -= stays referenced by the hub and keeps being called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This is a plain class rather than a MonoBehaviour, so it has no Unity lifecycle of its own.
/// Producers and listeners only reach each other if they all use the same instance.
/// </summary>
public class EventManager
{
  #region Delegates
  /// <summary>
  /// Each delegate's name spells out its parameter types in order; for example, IntBoolAction takes
  /// (int, bool). Several events share one delegate, so a single listener method can subscribe to
  /// any of them.
  /// </summary>
  public delegate void BoolAction(bool _bool);
  public delegate void BoolFloatAction(bool _bool, float _float);
  public delegate void CameraPosChangedAction(Vector3 deltaPos);
  /// <summary>
  /// The parameters are positional. OnCameraViewStateLocChanged fills them in this order:
  /// pviewState, viewState, viewStateLoc, then the gameplay, world-and-beyond and world-select view
  /// amounts.
  /// </summary>
  public delegate void CameraViewStateLocChangedAction(int i1, int i2, float f1, float f2, float f3, float f4);
  public delegate void CartAction(Cart _cart);
  /// <summary>
  /// The argument order is cart, teleporter, level, matching OnCartUseCartTeleporter, so listeners
  /// must declare their parameters in that same order.
  /// </summary>
  public delegate void CartCartTeleporterLevelAction(Cart _cart, CartTeleporter _cartTeleporter, Level _level);
  public delegate void CartEchoSpawnerSwitchCartAction(CartEchoSpawnerSwitch spawnerSwitch, Cart cart);
  public delegate void CartIntAction(Cart _cart, int _int);
  public delegate void CurrentLevelAction(Level currentLevel);
  public delegate void FloatAction(float _float);
  public delegate void FloatFloatAction(float _float1, float _float2);
  public delegate void FloatIntIntAction(float _float, int _int1, int _int2);
  public delegate void IntAction(int _int);
  public delegate void IntBoolAction(int _int, bool _bool);
  public delegate void IntIntAction(int _int1, int _int2);
  public delegate void IntIntIntAction(int _int1, int _int2, int _int3);
  public delegate void IntStringAction(int _int, string _string);
  public delegate void LevelCartAction(Level level, Cart cart);
  public delegate void LevelChannelAction(Level level, int channel);
  public delegate void LevelLevelAction(Level _level1, Level _level2);
  public delegate void NoParamAction();
  public delegate void PropAction(Prop _prop);
  public delegate void RectRectAction(Rect rect1, Rect rect2);
  public delegate void ResetButtonActionsAction(ResetButtonActions _rba);
  public delegate void ResetButtonActionsBoolAction(ResetButtonActions _rba, bool _bool);
  public delegate void SegueStreetAction(SegueStreet street);
  public delegate void StarAction(Star star);
  public delegate void Vector2Action(Vector2 _vector);
  public delegate void WorldAction(World world);
  #endregion

  #region Events
  /// <summary>
  /// These are declared with the event keyword, so code outside this class can only add or remove
  /// handlers. Raising an event is possible only here, which is why each event has a forwarding
  /// method in the Handlers region.
  /// </summary>
  public event BoolAction EditModeEnabledOrDisabledEvent;
  public event BoolAction IsZoomedOutChangedEvent;
  public event BoolFloatAction FastTravelZoomLocChangedEvent;
  public event CameraPosChangedAction CameraPosChangedEvent;
  public event CameraViewStateLocChangedAction CameraViewStateLocChangedEvent;
  public event CartAction CartDestroyedEvent;
  public event CartAction CartInitializedEvent;
  public event CartAction CartStartObedientPullingEvent;
  public event CartCartTeleporterLevelAction CartUseCartTeleporterEvent;
  public event CartEchoSpawnerSwitchCartAction CartEchoSpawnerSwitchTriggeredEvent;
  public event CartIntAction CartTruncatedInputSnapshotsEvent;
  public event CurrentLevelAction GameControllerSetCurrentLevelEvent;
  /// <summary>
  /// It shares CurrentLevelAction with GameControllerSetCurrentLevelEvent and PlayerDiedEvent, so
  /// one listener method taking a Level can handle all three.
  /// </summary>
  public event CurrentLevelAction GameControllerStartedGameAtLevelEvent;
  public event CurrentLevelAction PlayerDiedEvent;
  public event FloatAction CameraRotationChangedEvent;
  public event FloatAction CameraZoomChangedEvent;
  public event FloatAction PlayerLengthChangedEvent;
  public event FloatAction ResetButtonHeldEvent;
  public event FloatFloatAction CameraChangedStreetDisplayPropertiesEvent;
  public event IntAction CartStartRecordingInputSnapshotsEvent;
  public event IntAction CartStopRecordingInputSnapshotsEvent;
  public event IntAction SetControllerTypeEvent;
  public event IntAction WorldBeginUnveilEvent;
  public event IntAction WorldSelectControllerSelectWorldEvent;
  public event ResetButtonActionsAction ResetButtonDownEvent;
  /// <summary>
  /// OnDisabledSavingSnapshotsUntilReload raises this with the reset-button action currently
  /// available and a flag saying whether a reload is needed.
  /// </summary>
  public event ResetButtonActionsBoolAction DisabledSavingSnapshotsUntilReloadEvent;
  public event IntIntAction CameraSetViewStateEvent;
  /// <summary>
  /// The counts arrive as regular, secret, then not-yours stars, in the order
  /// OnStarsCollectedTotalsChanged passes them.
  /// </summary>
  public event IntIntIntAction StarsCollectedTotalsChangedEvent;
  public event LevelChannelAction CoverupChannelUnlockedEvent;
  public event LevelChannelAction MovingStreetChannelFinishedMovingEvent;
  public event LevelCartAction CartDiedEvent;
  public event LevelCartAction CartDropPadkeyEvent;
  public event LevelCartAction CartTakePadkeyEvent;
  public event NoParamAction CameraReachSpecialTargetEvent;
  public event NoParamAction CloseFastTravelEvent;
  public event NoParamAction OpenFastTravelEvent;
  public event NoParamAction DeviceOrientationChangedEvent;
  public event NoParamAction GameSoftCrashEvent;
  public event NoParamAction FreeFinaleFriendCollectFriendsStarEvent;
  public event NoParamAction LevelSelectOpenedEvent;
  public event NoParamAction LevelSelectClosedEvent;
  public event NoParamAction NoCartsObedientPullingEvent;
  public event NoParamAction PauseMenuOpenedEvent;
  public event NoParamAction PauseMenuClosedEvent;
  public event NoParamAction PauseScreenClosedEvent;
  public event NoParamAction PauseScreenOpenedEvent;
  public event NoParamAction PlayerInKnownTrappedScenarioEvent;
  /// <summary>
  /// This event is raised by OnUnlockWorldWarp, not by a method whose name matches the event.
  /// </summary>
  public event NoParamAction PlayerTouchWorldWarpEvent;
  public event NoParamAction PlayerTriggerEnterFastTravelSpotEvent;
  public event NoParamAction PlayerTriggerExitFastTravelSpotEvent;
  public event NoParamAction QualityLevelChangedEvent;
  public event NoParamAction ReachChallengeModeFinishLineEvent;
  public event NoParamAction ResetButtonUpEvent;
  public event NoParamAction ScreenSizeChangedEvent;
  public event NoParamAction SetCurrentLanguageEvent;
  public event NoParamAction StreetOpacityChangedEvent;
  /// <summary>
  /// This event is raised by UpdatePauseButtonMobileVisibility, the one raising method whose name
  /// lacks the On prefix.
  /// </summary>
  public event NoParamAction UpdatePauseButtonMobileVisibilityEvent;
  public event NoParamAction WorldFinishUnveilEvent;
  public event NoParamAction WorldSelectClosedEvent;
  public event NoParamAction WorldSelectOpenedEvent;
  public event PropAction PropSetCamFocusTypeEvent;
  public event RectRectAction CameraViewSectorChangedEvent;
  public event SegueStreetAction PlayerHeadExitSegueStreetToNonSegueStreetEvent;
  public event StarAction StarCollectedEvent;
  /// <summary>
  /// It carries the screen position of the finger that OnUserFingerOutsideVJTouchZone receives.
  /// </summary>
  public event Vector2Action UserFingerOutsideVJTouchZoneEvent;
  public event WorldAction WorldUpdateNumCartTypesActiveEvent;
  #endregion

  #region Handlers
  /// <summary>
  /// This is the usual handler shape. A null event field means nobody has subscribed, so the check
  /// skips the call. Otherwise the values pass straight through: calling with (0.5, 0.2) gives
  /// every listener thicknessScale 0.5 and alphaBump 0.2.
  /// </summary>
  public void OnCameraChangedStreetDisplayProperties(float thicknessScale, float alphaBump)
  {
    if (CameraChangedStreetDisplayPropertiesEvent != null)
    {
      CameraChangedStreetDisplayPropertiesEvent(thicknessScale, alphaBump);
    }
  }

  /// <summary>
  /// The delta is forwarded as given and never accumulated here. A listener that needs the absolute
  /// camera position must track it itself.
  /// </summary>
  public void OnCameraPosChanged(Vector3 deltaPos)
  {
    if (CameraPosChangedEvent != null)
    {
      CameraPosChangedEvent(deltaPos);
    }
  }

  public void OnCameraRotationChanged(float rotation)
  {
    if (CameraRotationChangedEvent != null)
    {
      CameraRotationChangedEvent(rotation);
    }
  }

  /// <summary>
  /// The previous and new view states are sent together, in that order, so listeners can react to
  /// the transition and not only to its end state.
  /// </summary>
  public void OnCameraSetViewState(int pviewState, int viewState)
  {
    if (CameraSetViewStateEvent != null)
    {
      CameraSetViewStateEvent(pviewState, viewState);
    }
  }

  public void OnCameraReachSpecialTarget()
  {
    if (CameraReachSpecialTargetEvent != null)
    {
      CameraReachSpecialTargetEvent();
    }
  }

  public void OnCameraViewSectorChanged(Rect viewRectActual, Rect viewRectGameplay)
  {
    if (CameraViewSectorChangedEvent != null)
    {
      CameraViewSectorChangedEvent(viewRectActual, viewRectGameplay);
    }
  }

  /// <summary>
  /// All six values are forwarded in the order received, and nothing here checks that the view
  /// amounts are within any range.
  /// </summary>
  public void OnCameraViewStateLocChanged(
    int pviewState,
    int viewState,
    float viewStateLoc,
    float viewAmountGameplay,
    float viewAmountWorldAndBeyond,
    float viewAmountWorldSelect)
  {
    if (CameraViewStateLocChangedEvent != null)
    {
      CameraViewStateLocChangedEvent(
        pviewState, 
        viewState, 
        viewStateLoc, 
        viewAmountGameplay, 
        viewAmountWorldAndBeyond,
        viewAmountWorldSelect);
    }
  }

  public void OnCameraZoomChanged(float zoomAmount)
  {
    if (CameraZoomChangedEvent != null)
    {
      CameraZoomChangedEvent(zoomAmount);
    }
  }

  /// <summary>
  /// The switch comes first and the triggering cart second, matching
  /// CartEchoSpawnerSwitchCartAction.
  /// </summary>
  public void OnCartEchoSpawnerSwitchTriggered(CartEchoSpawnerSwitch spawnerSwitch, Cart cart)
  {
    if (CartEchoSpawnerSwitchTriggeredEvent != null)
    {
      CartEchoSpawnerSwitchTriggeredEvent(spawnerSwitch, cart);
    }
  }

  public void OnCartDestroyed(Cart cart)
  {
    if (CartDestroyedEvent != null)
    {
      CartDestroyedEvent(cart);
    }
  }

  /// <summary>
  /// Unlike the guarded handlers, this raises the event directly, so it relies on at least one
  /// listener having subscribed to CartDiedEvent before a cart dies.
  /// </summary>
  public void OnCartDied(Level currentLevel, Cart cart)
  {
    CartDiedEvent(currentLevel, cart);
  }

  public void OnCartDropPadkey(Level level, Cart cart)
  {
    if (CartDropPadkeyEvent != null)
    {
      CartDropPadkeyEvent(level, cart);
    }
  }

  public void OnCartInitialized(Cart cart)
  {
    if (CartInitializedEvent != null)
    {
      CartInitializedEvent(cart);
    }
  }

  /// <summary>
  /// This is raised directly, so at least one listener to CartStartObedientPullingEvent is expected
  /// before it is called.
  /// </summary>
  public void OnCartStartObedientPulling(Cart cart)
  {
    CartStartObedientPullingEvent(cart);
  }

  /// <summary>
  /// This is raised directly, whereas its counterpart OnCartStopRecordingInputSnapshots checks for
  /// subscribers first.
  /// </summary>
  public void OnCartStartRecordingInputSnapshots(int worldIndex)
  {
    CartStartRecordingInputSnapshotsEvent(worldIndex);
  }

  public void OnCartStopRecordingInputSnapshots(int worldIndex)
  {
    if (CartStopRecordingInputSnapshotsEvent != null)
    {
      CartStopRecordingInputSnapshotsEvent(worldIndex);
    }
  }

  public void OnCartTakePadkey(Level level, Cart cart)
  {
    CartTakePadkeyEvent(level, cart);
  }

  /// <summary>
  /// numRemoved is forwarded as given, so listeners see how many snapshots were dropped from that
  /// cart.
  /// </summary>
  public void OnCartTruncatedInputSnapshots(Cart cart, int numRemoved)
  {
    if (CartTruncatedInputSnapshotsEvent != null)
    {
      CartTruncatedInputSnapshotsEvent(cart, numRemoved);
    }
  }

  public void OnCartUseCartTeleporter(Cart cart, CartTeleporter teleporter, Level level)
  {
    if (CartUseCartTeleporterEvent != null)
    {
      CartUseCartTeleporterEvent(cart, teleporter, level);
    }
  }

  public void OnCoverupChannelUnlocked(Level level, int channel)
  {
    if (CoverupChannelUnlockedEvent != null)
    {
      CoverupChannelUnlockedEvent(level, channel);
    }
  }

  /// <summary>
  /// It forwards the action still available on the reset button together with whether a reload is
  /// required.
  /// </summary>
  public void OnDisabledSavingSnapshotsUntilReload(ResetButtonActions resetButtonActionAvailable, bool doNeedToReload)
  {
    if (DisabledSavingSnapshotsUntilReloadEvent != null)
    {
      DisabledSavingSnapshotsUntilReloadEvent(resetButtonActionAvailable, doNeedToReload);
    }
  }

  public void OnEditModeEnabledOrDisabled(bool isEditMode)
  {
    if (EditModeEnabledOrDisabledEvent != null)
    {
      EditModeEnabledOrDisabledEvent(isEditMode);
    }
  }

  /// <summary>
  /// The bool gives the direction of the transition and the float gives how far along it the zoom
  /// is. Both are passed every time the location changes.
  /// </summary>
  public void OnFastTravelZoomLocChanged(bool isFastTravelOpening, float fastTravelZoomLoc)
  {
    if (FastTravelZoomLocChangedEvent != null)
    {
      FastTravelZoomLocChangedEvent(isFastTravelOpening, fastTravelZoomLoc);
    }
  }

  public void OnFreeFinaleFriendCollectFriendsStar()
  {
    if(FreeFinaleFriendCollectFriendsStarEvent != null)
    {
      FreeFinaleFriendCollectFriendsStarEvent();
    }
  }

  /// <summary>
  /// This is raised directly, so something must have subscribed to
  /// GameControllerSetCurrentLevelEvent before the current level is set.
  /// </summary>
  public void OnGameControllerSetCurrentLevel(Level currentLevel)
  {
    GameControllerSetCurrentLevelEvent(currentLevel);
  }

  public void OnGameControllerStartedGameAtLevel(Level currentLevel)
  {
    if (GameControllerStartedGameAtLevelEvent != null)
    {
      GameControllerStartedGameAtLevelEvent(currentLevel);
    }
  }

  /// <summary>
  /// This is raised directly, so GameSoftCrashEvent needs a listener before it is called.
  /// </summary>
  public void OnGameSoftCrash()
  {
    GameSoftCrashEvent();
  }

  public void OnIsZoomedOutChanged(bool isZoomedOut)
  {
    if (IsZoomedOutChangedEvent != null)
    {
      IsZoomedOutChangedEvent(isZoomedOut);
    }
  }

  /// <summary>
  /// The three totals are forwarded as-is. This class neither sums them nor remembers earlier
  /// values.
  /// </summary>
  public void OnStarsCollectedTotalsChanged(int numRegular, int numSecret, int numNotYours)
  {
    if (StarsCollectedTotalsChangedEvent != null)
    {
      StarsCollectedTotalsChangedEvent(numRegular, numSecret, numNotYours);
    }
  }

  /// <summary>
  /// Opening and closing are separate events, and nothing here enforces that they alternate.
  /// Listeners that track open state must handle repeated or unmatched calls.
  /// </summary>
  public void OnOpenFastTravel()
  {
    if (OpenFastTravelEvent != null)
    {
      OpenFastTravelEvent();
    }
  }

  public void OnCloseFastTravel()
  {
    if (CloseFastTravelEvent != null)
    {
      CloseFastTravelEvent();
    }
  }

  public void OnWorldSelectOpened()
  {
    if (WorldSelectOpenedEvent != null)
    {
      WorldSelectOpenedEvent();
    }
  }

  public void OnWorldSelectClosed()
  {
    if (WorldSelectClosedEvent != null)
    {
      WorldSelectClosedEvent();
    }
  }

  public void OnLevelSelectOpened()
  {
    if (LevelSelectOpenedEvent != null)
    {
      LevelSelectOpenedEvent();
    }
  }

  public void OnLevelSelectClosed()
  {
    if (LevelSelectClosedEvent != null)
    {
      LevelSelectClosedEvent();
    }
  }

  public void OnMovingStreetChannelFinishedMoving(Level level, int channel)
  {
    if (MovingStreetChannelFinishedMovingEvent != null)
    {
      MovingStreetChannelFinishedMovingEvent(level, channel);
    }
  }

  public void OnNoCartsObedientPulling()
  {
    if (NoCartsObedientPullingEvent != null)
    {
      NoCartsObedientPullingEvent();
    }
  }

  /// <summary>
  /// The pause menu and the pause screen each have their own open and close pair, raised
  /// independently of each other.
  /// </summary>
  public void OnPauseMenuOpened()
  {
    if (PauseMenuOpenedEvent != null)
    {
      PauseMenuOpenedEvent();
    }
  }

  public void OnPauseMenuClosed()
  {
    if (PauseMenuClosedEvent != null)
    {
      PauseMenuClosedEvent();
    }
  }

  public void OnPauseScreenOpened()
  {
    if (PauseScreenOpenedEvent != null)
    {
      PauseScreenOpenedEvent();
    }
  }

  public void OnPauseScreenClosed()
  {
    if (PauseScreenClosedEvent != null)
    {
      PauseScreenClosedEvent();
    }
  }

  /// <summary>
  /// The level where the death happened is passed along, so listeners don't need to ask who is
  /// current.
  /// </summary>
  public void OnPlayerDied(Level currentLevel)
  {
    if (PlayerDiedEvent != null)
    {
      PlayerDiedEvent(currentLevel);
    }
  }

  /// <summary>
  /// The argument is the segue street the player's head just left.
  /// </summary>
  public void OnPlayerHeadExitSegueStreetToNonSegueStreet(SegueStreet segueStreetLeft)
  {
    if (PlayerHeadExitSegueStreetToNonSegueStreetEvent != null)
    {
      PlayerHeadExitSegueStreetToNonSegueStreetEvent(segueStreetLeft);
    }
  }

  public void OnPlayerInKnownTrappedScenario()
  {
    if (PlayerInKnownTrappedScenarioEvent != null)
    {
      PlayerInKnownTrappedScenarioEvent();
    }
  }

  public void OnPlayerLengthChanged(float length)
  {
    if (PlayerLengthChangedEvent != null)
    {
      PlayerLengthChangedEvent(length);
    }
  }

  public void OnPlayerTriggerEnterFastTravelSpot()
  {
    if (PlayerTriggerEnterFastTravelSpotEvent != null)
    {
      PlayerTriggerEnterFastTravelSpotEvent();
    }
  }

  public void OnPlayerTriggerExitFastTravelSpot()
  {
    if (PlayerTriggerExitFastTravelSpotEvent != null)
    {
      PlayerTriggerExitFastTravelSpotEvent();
    }
  }

  public void OnPropSetCamFocusType(Prop prop)
  {
    if (PropSetCamFocusTypeEvent != null)
    {
      PropSetCamFocusTypeEvent(prop);
    }
  }

  public void OnQualityLevelChanged()
  {
    if (QualityLevelChangedEvent != null)
    {
      QualityLevelChangedEvent();
    }
  }

  public void OnReachChallengeModeFinishLine()
  {
    if (ReachChallengeModeFinishLineEvent != null)
    {
      ReachChallengeModeFinishLineEvent();
    }
  }

  /// <summary>
  /// The reset button's down, up and held events are all raised directly, so each needs a listener
  /// before the button can be pressed.
  /// </summary>
  public void OnResetButtonDown(ResetButtonActions actionAvailable)
  {
    ResetButtonDownEvent(actionAvailable);
  }

  public void OnResetButtonUp()
  {
    ResetButtonUpEvent();
  }

  /// <summary>
  /// timeHeldButton is forwarded unchanged on every call, so a listener sees the running hold time.
  /// </summary>
  public void OnResetButtonHeld(float timeHeldButton)
  {
    ResetButtonHeldEvent(timeHeldButton);
  }

  public void OnScreenSizeChanged()
  {
    if (ScreenSizeChangedEvent != null)
    {
      ScreenSizeChangedEvent();
    }
  }

  public void OnDeviceOrientationChanged()
  {
    if (DeviceOrientationChangedEvent != null)
    {
      DeviceOrientationChangedEvent();
    }
  }

  public void OnSetControllerType(int controllerType)
  {
    if (SetControllerTypeEvent != null)
    {
      SetControllerTypeEvent(controllerType);
    }
  }

  public void OnSetCurrentLanguage()
  {
    if (SetCurrentLanguageEvent != null)
    {
      SetCurrentLanguageEvent();
    }
  }

  public void OnStarCollected(Star star)
  {
    if (StarCollectedEvent != null)
    {
      StarCollectedEvent(star);
    }
  }

  public void OnStreetOpacityChanged()
  {
    if (StreetOpacityChangedEvent != null)
    {
      StreetOpacityChangedEvent();
    }
  }

  /// <summary>
  /// This raises PlayerTouchWorldWarpEvent; the method name and the event name differ.
  /// </summary>
  public void OnUnlockWorldWarp()
  {
    if(PlayerTouchWorldWarpEvent != null)
    {
      PlayerTouchWorldWarpEvent();
    }
  }

  /// <summary>
  /// It receives the touch position and forwards it to listeners of
  /// UserFingerOutsideVJTouchZoneEvent.
  /// </summary>
  public void OnUserFingerOutsideVJTouchZone(Vector2 touchPos)
  {
    if (UserFingerOutsideVJTouchZoneEvent != null)
    {
      UserFingerOutsideVJTouchZoneEvent(touchPos);
    }
  }

  /// <summary>
  /// It forwards the index of the world starting to unveil. The finish event that follows carries
  /// no index.
  /// </summary>
  public void OnWorldBeginUnveil(int worldIndex)
  {
    if (WorldBeginUnveilEvent != null)
    {
      WorldBeginUnveilEvent(worldIndex);
    }
  }

  public void OnWorldFinishUnveil()
  {
    if (WorldFinishUnveilEvent != null)
    {
      WorldFinishUnveilEvent();
    }
  }

  public void OnWorldSelectControllerSelectWorld(int selectedWorldIndex)
  {
    if (WorldSelectControllerSelectWorldEvent != null)
    {
      WorldSelectControllerSelectWorldEvent(selectedWorldIndex);
    }
  }

  /// <summary>
  /// It passes the whole World, so listeners read whatever cart-type counts they need from it.
  /// </summary>
  public void OnWorldUpdateNumCartTypesActive(World world)
  {
    if (WorldUpdateNumCartTypesActiveEvent != null)
    {
      WorldUpdateNumCartTypesActiveEvent(world);
    }
  }

  /// <summary>
  /// This follows the same guarded pattern as the other handlers, although its name lacks the On
  /// prefix.
  /// </summary>
  public void UpdatePauseButtonMobileVisibility()
  {
    if (UpdatePauseButtonMobileVisibilityEvent != null)
    {
      UpdatePauseButtonMobileVisibilityEvent();
    }
  }
  #endregion
}
