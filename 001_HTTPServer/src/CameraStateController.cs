/*
 * Turns per-frame touch drags or gamepad and mouse-keyboard axis input into two camera movement
 * values, MoveX and MoveY, which other code reads through State. Init allocates the state array
 * and records the screen size, so it must run before Tick or State. Each Tick zeroes the states,
 * then stops if the player's GetOpponent returns non-null or the controller is disabled, and
 * otherwise dispatches on the last input type. One finger at a time owns the camera, tracked in
 * m_touchCamera and m_touchCameraId, which OnActivate, OnDeactivate and ResetInput also set or
 * clear.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class CameraStateController : MonoBehaviour {
   /// <summary>
   /// Number is a count, not an action: it sizes m_states and bounds the reset loop, so any new
   /// action must go before it.
   /// </summary>
   public enum Action : int {
      MoveX,
      MoveY,
      Number
   }

   [SerializeField]
   protected bool m_showCamera = false;

   [SerializeField]
   protected Vector2 m_LeftDownCamera = new Vector2(0f, 0f);

   [SerializeField]
   protected Vector2 m_RightUpCamera = new Vector2(1f, 1f);

   protected float[] m_states;
   protected bool m_touchCamera;
   protected int m_touchCameraId;
   protected Resolution m_resolution;

   protected bool m_enabled = true;

   public float State(Action action) {
      return m_states[(int)action];
   }

   /// <summary>
   /// Keeps whichever value has the larger magnitude this frame, so when several sources write one
   /// action the strongest wins; e.g. 0.3 then -0.5 gives -0.5, and a later 0.2 leaves it at -0.5.
   /// On equal magnitudes the earlier value stays.
   /// </summary>
   public void SetState(Action action, float value) {
      if (Mathf.Abs(value) > Mathf.Abs(m_states[(int)action])) {
         m_states[(int)action] = value;
      }
   }

   virtual public void Init() {
      m_states = new float[(int)Action.Number];
      // Screen size is sampled only here, so area tests and drag scaling use the size from the
      // last Init call.
      m_resolution.height = Screen.height;
      m_resolution.width = Screen.width;
      m_touchCamera = false;
      m_touchCameraId = -1;
   }

   /// <summary>
   /// Corners are fractions of the screen in pixels measured from the bottom left, and the
   /// comparisons are strict, so a point exactly on an edge is outside; e.g. width 1000 with x
   /// fractions 0.5 and 1 accepts x above 500 and below 1000. Positions for which IsRunPosPressed
   /// returns true are excluded.
   /// </summary>
   bool IsCameraControlArea(Vector2 pos) {
      if (pos.x > m_resolution.width * m_LeftDownCamera.x && pos.x < m_resolution.width * m_RightUpCamera.x &&
          pos.y > m_resolution.height * m_LeftDownCamera.y && pos.y < m_resolution.height * m_RightUpCamera.y &&
          !CharacterStateControllerPlayer.IsRunPosPressed(pos)) {
         return true;
      }
      return false;
   }

   void UpdateTouch() {
      foreach (Touch touch in Input.touches) {
         if (touch.phase == TouchPhase.Began) {
            // Only the first finger to begin inside the area claims the camera; other fingers are
            // ignored until that one ends.
            if (!m_touchCamera && IsCameraControlArea(touch.position)) {
               m_touchCamera = true;
               m_touchCameraId = touch.fingerId;
            }
         } else if (touch.phase == TouchPhase.Moved) {
            // A claimed finger dragged outside the area keeps ownership but produces no movement
            // until it comes back inside.
            if (m_touchCamera && touch.fingerId == m_touchCameraId && IsCameraControlArea(touch.position)) {
               // Width / 50 is integer division on the int resolution, so a 1920-pixel width gives
               // 38 and a 76-pixel drag sets MoveX to 2.0.
               SetState(Action.MoveX, Helper.deltaPosition(touch).x / (m_resolution.width / 50));
               SetState(Action.MoveY, Helper.deltaPosition(touch).y / (m_resolution.height / 50));
            }
         } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
            if (m_touchCamera && touch.fingerId == m_touchCameraId) {
               m_touchCamera = false;
               m_touchCameraId = -1;
            }
         }
      }
   }

   void UpdateGamepad() {
      var player = SingletonManual<CharacterManager>.Instance.GetPlayer().GetStateController() as CharacterStateControllerPlayer;

      if (player.IsInLockPadLogic()) {
         return;
      }

      if (SingletonManual<PauseManager>.TryInstance != null && SingletonManual<PauseManager>.Instance.IsPause()) {
         return;
      }

      if (EnumHelpers.IsMPRealTimeMode(SingletonGameObject<GameManager>.Instance.GetState())) {
         if (SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.HUDPvPMode.IsRaitingTableOnly) {
            return;
         }
         if (SingletonManual<HudManager>.Instance.SurvivalMaclerScreen.IsEnabled()) {
            return;
         }
      }

      // When both integer axis readings are zero nothing is written, so both states stay at the
      // zero set by Tick.
      if (InputUtils.GetAxisInt("CameraFollowY") == 0 && InputUtils.GetAxisInt("CameraFollowX") == 0) {
         return;
      }

      SetState(Action.MoveX, Input.GetAxis("CameraFollowX") * m_gamePadSensitivity);
      SetState(Action.MoveY, Input.GetAxis("CameraFollowY") * m_gamePadSensitivity);
   }

   [SerializeField]
   private float m_gamePadSensitivity = 1.0f;

   void ResetStates() {
      for (int i = 0; i < (int)Action.Number; i++) {
         m_states[i] = 0;
      }
   }

   public void ResetInput() {
      m_touchCamera = false;
      m_touchCameraId = -1;
   }

   virtual public void Tick() {
      // Reset comes first so every early return below leaves both actions at zero for this frame.
      ResetStates();

      var character = SingletonManual<CharacterManager>.Instance.GetPlayer();

      if (character.GetOpponent() != null) {
         return;
      }

      if (!m_enabled) {
         return;
      }
      switch (SingletonGameObject<CursorController>.Instance.LastInputType) {
         default:
            Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType);
            break;
         case CursorController.InputType.Gamepad:
         // Mouse-keyboard shares the gamepad path here, and both drop any touch claim so a later
         // switch back to touch starts unclaimed.
         case CursorController.InputType.MouseKeyboard: {
               m_touchCamera = false;
               m_touchCameraId = -1;
               UpdateGamepad();
               break;
            }
         case CursorController.InputType.Touch: {
               UpdateTouch();
               break;
            }
      }
   }

   virtual public void OnActivate() {
      // Claims a finger that is already down on activation, whose Began phase has already passed;
      // if several qualify, the last one in Input.touches wins.
      foreach (Touch touch in Input.touches) {
         if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
            if (IsCameraControlArea(touch.position)) {
               m_touchCamera = true;
               m_touchCameraId = touch.fingerId;
            }
         }
      }
   }

   virtual public void OnDeactivate() {
      m_touchCamera = false;
      m_touchCameraId = -1;
   }

   /// <summary>
   /// Calls compile away outside editor builds. Top flips the y fraction because GUI rectangles
   /// measure from the top; e.g. RightUp.y 0.8 on a 1000-pixel-high screen gives top 200.
   /// </summary>
   [Conditional("UNITY_EDITOR")]
   public void DebugDraw() {
      if (m_showCamera) {
         float left = m_LeftDownCamera.x * m_resolution.width;
         float top = (1f - m_RightUpCamera.y) * m_resolution.height;
         float width = (m_RightUpCamera.x - m_LeftDownCamera.x) * m_resolution.width;
         float height = (m_RightUpCamera.y - m_LeftDownCamera.y) * m_resolution.height;
         GUI.Box(new Rect(left, top, width, height), string.Empty);
      }
   }

   public void Enable() {
      m_enabled = true;
   }

   public void Disable() {
      m_enabled = false;
   }

   public bool IsEnabled() {
      return m_enabled;
   }
}
