/*
 * Converts touch, mouse-keyboard or gamepad input into five free-camera movement values read
 * through State: MoveX and MoveY for look drags, and MoveZ, MoveL and MoveR for held on-screen
 * movement areas. Init must run first to allocate the state array and record the screen size that
 * every area test scales by. Each Tick zeroes the states and dispatches on the last input type.
 * Touch tracks one owning finger per area in paired bool and id fields, while the mouse reuses the
 * camera pair with id 0. OnGUI outlines the configured rectangles when their flags are set.
 */
using System.Diagnostics;
using UnityEngine;

public class CameraStateControllerFree : MonoBehaviour {
   /// <summary>
   /// Number only sizes m_states and bounds ResetStates, so any new action must be added before it.
   /// </summary>
   public enum Action : int {
      MoveX,
      MoveY,
      MoveZ,
      MoveL,
      MoveR,
      Number
   }

   [SerializeField]
   private bool m_isNeedFollowTheMouse = true;
   [SerializeField]
   protected bool m_showCamera = false;
   [SerializeField]
   protected bool m_forward = false;
   [SerializeField]
   protected bool m_back = false;
   [SerializeField]
   protected bool m_left = false;
   [SerializeField]
   protected bool m_right = false;

   [SerializeField]
   protected Vector2 m_LeftDownCamera = new Vector2(0f, 0f);

   [SerializeField]
   protected Vector2 m_RightUpCamera = new Vector2(1f, 1f);

   [SerializeField]
   protected Vector2 m_LeftDownForward = new Vector2(0f, 0f);

   [SerializeField]
   protected Vector2 m_RightUpForward = new Vector2(1f, 1f);

   [SerializeField]
   protected Vector2 m_LeftDownBack = new Vector2(0f, 0f);

   [SerializeField]
   protected Vector2 m_RightUpBack = new Vector2(1f, 1f);

   [SerializeField]
   protected Vector2 m_LeftDownLeft = new Vector2(0f, 0f);

   [SerializeField]
   protected Vector2 m_RightUpLeft = new Vector2(1f, 1f);

   [SerializeField]
   protected Vector2 m_LeftDownRight = new Vector2(0f, 0f);

   [SerializeField]
   protected Vector2 m_RightUpRight = new Vector2(1f, 1f);

   protected float[] m_states;
   protected bool m_touchCamera;
   protected int m_touchCameraId;
   protected bool m_touchForward;
   protected int m_touchForwardId;
   protected bool m_touchBack;
   protected int m_touchBackId;
   protected bool m_touchLeft;
   protected int m_touchLeftId;
   protected bool m_touchRight;
   protected int m_touchRightId;
   protected Resolution m_resolution;
   private Vector3 m_mousePosition = new Vector3();

   public float State(Action action) {
      return m_states[(int)action];
   }

   /// <summary>
   /// Keeps the larger magnitude; e.g. when forward and back are both held, MoveZ gets 0.001 and
   /// then -0.001, the magnitudes are equal, and it stays at 0.001.
   /// </summary>
   public void SetState(Action action, float value) {
      if (Mathf.Abs(value) > Mathf.Abs(m_states[(int)action])) {
         m_states[(int)action] = value;
      }
   }

   /// <summary>
   /// True while the camera pair is claimed, by a finger or by the mouse with id 0, or while either
   /// gamepad free-follow axis reads non-zero.
   /// </summary>
   public bool IsTouch() {
      return m_touchCamera || IsGamePadInputing();
   }

   bool IsGamePadInputing() {
      return InputUtils.GetAxisInt("CameraFreeFollowY") != 0 || InputUtils.GetAxisInt("CameraFreeFollowX") != 0;
   }

   /// <summary>
   /// Only the camera pair is reset here; the forward, back, left and right pairs keep whatever
   /// values they already hold.
   /// </summary>
   virtual public void Init() {
      m_states = new float[(int)Action.Number];
      m_resolution.height = Screen.height;
      m_resolution.width = Screen.width;
      m_touchCamera = false;
      m_touchCameraId = -1;
   }

   /// <summary>
   /// The look area is the camera rectangle minus all four movement rectangles, so a press on a
   /// movement area never starts a look drag. With the movement rectangles left at their default
   /// (0,0)-(1,1) bounds, they cover the whole screen and this returns false everywhere.
   /// </summary>
   bool IsCameraControlArea(Vector2 pos) {
      if (pos.x > m_resolution.width * m_LeftDownCamera.x && pos.x < m_resolution.width * m_RightUpCamera.x &&
          pos.y > m_resolution.height * m_LeftDownCamera.y && pos.y < m_resolution.height * m_RightUpCamera.y &&
          !IsCameraMoveForwardArea(pos) && !IsCameraMoveBackArea(pos) && !IsCameraMoveLeftArea(pos) && !IsCameraMoveRightArea(pos)) {
         return true;
      }
      return false;
   }

   /// <summary>
   /// Each area test compares strictly against fractions of the screen size taken at Init, with y
   /// measured from the bottom; e.g. on a 1080-pixel-high screen with y fractions 0 and 0.25, y
   /// must be above 0 and below 270.
   /// </summary>
   bool IsCameraMoveForwardArea(Vector2 pos) {
      if (pos.x > m_resolution.width * m_LeftDownForward.x && pos.x < m_resolution.width * m_RightUpForward.x &&
          pos.y > m_resolution.height * m_LeftDownForward.y && pos.y < m_resolution.height * m_RightUpForward.y) {
         return true;
      }
      return false;
   }

   bool IsCameraMoveBackArea(Vector2 pos) {
      if (pos.x > m_resolution.width * m_LeftDownBack.x && pos.x < m_resolution.width * m_RightUpBack.x &&
          pos.y > m_resolution.height * m_LeftDownBack.y && pos.y < m_resolution.height * m_RightUpBack.y) {
         return true;
      }
      return false;
   }

   bool IsCameraMoveLeftArea(Vector2 pos) {
      if (pos.x > m_resolution.width * m_LeftDownLeft.x && pos.x < m_resolution.width * m_RightUpLeft.x &&
          pos.y > m_resolution.height * m_LeftDownLeft.y && pos.y < m_resolution.height * m_RightUpLeft.y) {
         return true;
      }
      return false;
   }

   bool IsCameraMoveRightArea(Vector2 pos) {
      if (pos.x > m_resolution.width * m_LeftDownRight.x && pos.x < m_resolution.width * m_RightUpRight.x &&
          pos.y > m_resolution.height * m_LeftDownRight.y && pos.y < m_resolution.height * m_RightUpRight.y) {
         return true;
      }
      return false;
   }

   void UpdateTouch() {
      foreach (Touch touch in Input.touches) {
         if (touch.phase == TouchPhase.Began) {
            // One Began touch is tested against every area, so where rectangles overlap a single
            // finger can claim several pairs at once; each pair takes a finger only while it is
            // free.
            if (!m_touchCamera && IsCameraControlArea(touch.position)) {
               m_touchCamera = true;
               m_touchCameraId = touch.fingerId;
            }
            if (!m_touchForward && IsCameraMoveForwardArea(touch.position)) {
               m_touchForward = true;
               m_touchForwardId = touch.fingerId;
            }
            if (!m_touchBack && IsCameraMoveBackArea(touch.position)) {
               m_touchBack = true;
               m_touchBackId = touch.fingerId;
            }
            if (!m_touchLeft && IsCameraMoveLeftArea(touch.position)) {
               m_touchLeft = true;
               m_touchLeftId = touch.fingerId;
            }
            if (!m_touchRight && IsCameraMoveRightArea(touch.position)) {
               m_touchRight = true;
               m_touchRightId = touch.fingerId;
            }
         } else if (touch.phase == TouchPhase.Moved) {
            // Integer division of the int resolution: a 1920-pixel width gives 38, so a 76-pixel
            // drag sets MoveX to 2.0.
            if (m_touchCamera && touch.fingerId == m_touchCameraId && IsCameraControlArea(touch.position)) {
               SetState(Action.MoveX, Helper.deltaPosition(touch).x / (m_resolution.width / 50));
               SetState(Action.MoveY, Helper.deltaPosition(touch).y / (m_resolution.height / 50));
            }
         } else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
            // An ending finger releases every pair it owns; each pair is checked on its own.
            if (m_touchCamera && touch.fingerId == m_touchCameraId) {
               m_touchCamera = false;
               m_touchCameraId = -1;
            }
            if (m_touchForward && touch.fingerId == m_touchForwardId) {
               m_touchForward = false;
               m_touchForwardId = -1;
            }
            if (m_touchBack && touch.fingerId == m_touchBackId) {
               m_touchBack = false;
               m_touchBackId = -1;
            }
            if (m_touchLeft && touch.fingerId == m_touchLeftId) {
               m_touchLeft = false;
               m_touchLeftId = -1;
            }
            if (m_touchRight && touch.fingerId == m_touchRightId) {
               m_touchRight = false;
               m_touchRightId = -1;
            }
         }
      }
      // Held areas apply after the loop on every Tick until their finger ends, including the frame
      // the finger began. Forward and back share MoveZ with opposite signs, while left and right
      // each write a positive value to their own action.
      if (m_touchForward) {
         SetState(Action.MoveZ, 1f * 0.001f);
      }
      if (m_touchBack) {
         SetState(Action.MoveZ, -1f * 0.001f);
      }
      if (m_touchLeft) {
         SetState(Action.MoveL, 1f * 0.001f);
      }
      if (m_touchRight) {
         SetState(Action.MoveR, 1f * 0.001f);
      }
   }

   void UpdateKeyb() {
      // The mouse claims the camera pair with id 0. The press frame only records the position, so
      // the first delta is measured on the next frame.
      if (Input.GetMouseButtonDown(0)) {
         if (!m_touchCamera && IsCameraControlArea(Input.mousePosition)) {
            m_touchCamera = true;
            m_touchCameraId = 0;
            m_mousePosition = Input.mousePosition;
         }
      } else if (Input.GetMouseButton(0)) {
         if (m_touchCamera && m_touchCameraId == 0 && IsCameraControlArea(Input.mousePosition)) {
            // The delta is taken from the last stored position, which only updates while the
            // cursor stays in the area, so after leaving and re-entering the delta spans the whole
            // gap. Scaling uses float division; e.g. 76 pixels on a 1920-wide screen gives 76 /
            // 38.4, about 1.98.
            Vector2 delta = new Vector2(Input.mousePosition.x - m_mousePosition.x, Input.mousePosition.y - m_mousePosition.y);
            SetState(Action.MoveX, delta.x / (m_resolution.width / 50f));
            SetState(Action.MoveY, delta.y / (m_resolution.height / 50f));
            m_mousePosition = Input.mousePosition;
         }
      } else if (Input.GetMouseButtonUp(0)) {
         // Release frees the pair only if the mouse owns it.
         if (m_touchCamera && m_touchCameraId == 0) {
            m_touchCamera = false;
            m_touchCameraId = -1;
         }
      }
      // Without the left button held, the camera axes feed the look values at 0.3 scale, so the
      // camera follows the mouse; while the button is held, only the drag delta applies.
      if (m_isNeedFollowTheMouse && !Input.GetMouseButton(0)) {
         SetState(Action.MoveX, Input.GetAxis("CameraHorizontal") * 0.3f);
         SetState(Action.MoveY, Input.GetAxis("CameraVertical") * 0.3f);
      }
   }


   void ResetStates() {
      for (int i = 0; i < (int)Action.Number; i++) {
         m_states[i] = 0.0f;
      }
   }

   virtual public void Tick() {
      // Reset first so each update path writes onto zeros and the strongest value written this
      // frame wins.
      ResetStates();

      switch (SingletonGameObject<CursorController>.Instance.LastInputType) {
         default:
            Assert.Throw("Unknown inputType " + SingletonGameObject<CursorController>.Instance.LastInputType);
            break;
         case CursorController.InputType.Gamepad:
            // Gamepad clears the camera pair so a stale finger or mouse claim does not linger. The
            // movement pairs are left as they are and take effect again in UpdateTouch after a
            // switch back to touch.
            m_touchCamera = false;
            m_touchCameraId = -1;
            UpdateGamepad();
            break;
         case CursorController.InputType.MouseKeyboard:
            // Mouse-keyboard keeps the camera pair because the mouse drag itself uses it.
            UpdateKeyb();
            break;
         case CursorController.InputType.Touch:
            UpdateTouch();
            break;
      }
   }

   /// <summary>
   /// Per-axis sensitivity: x scales CameraFreeFollowX and y scales CameraFreeFollowY.
   /// </summary>
   [SerializeField]
   private Vector2 m_gamePadSensitivity = new Vector2(0.6f, 0.55f);

   void UpdateGamepad() {
      // When both integer axis readings are zero, nothing is written and both look states stay at
      // zero.
      if (!IsGamePadInputing()) {
         return;
      }

      SetState(Action.MoveX, Input.GetAxis("CameraFreeFollowX") * m_gamePadSensitivity.x);
      SetState(Action.MoveY, Input.GetAxis("CameraFreeFollowY") * m_gamePadSensitivity.y);
   }

   [Conditional("UNITY_EDITOR")]
   void OnGUI() {
      // Each flag outlines its rectangle, flipping y because GUI rectangles measure from the top;
      // e.g. RightUp.y 0.75 on a 1000-pixel-high screen puts the top edge at 250.
      if (m_showCamera) {
         float left = m_LeftDownCamera.x * m_resolution.width;
         float top = (1f - m_RightUpCamera.y) * m_resolution.height;
         float width = (m_RightUpCamera.x - m_LeftDownCamera.x) * m_resolution.width;
         float height = (m_RightUpCamera.y - m_LeftDownCamera.y) * m_resolution.height;
         GUI.Box(new Rect(left, top, width, height), string.Empty);
      }

      if (m_forward) {
         float left = m_LeftDownForward.x * m_resolution.width;
         float top = (1f - m_RightUpForward.y) * m_resolution.height;
         float width = (m_RightUpForward.x - m_LeftDownForward.x) * m_resolution.width;
         float height = (m_RightUpForward.y - m_LeftDownForward.y) * m_resolution.height;
         GUI.Box(new Rect(left, top, width, height), string.Empty);
      }

      if (m_back) {
         float left = m_LeftDownBack.x * m_resolution.width;
         float top = (1f - m_RightUpBack.y) * m_resolution.height;
         float width = (m_RightUpBack.x - m_LeftDownBack.x) * m_resolution.width;
         float height = (m_RightUpBack.y - m_LeftDownBack.y) * m_resolution.height;
         GUI.Box(new Rect(left, top, width, height), string.Empty);
      }

      if (m_left) {
         float left = m_LeftDownLeft.x * m_resolution.width;
         float top = (1f - m_RightUpLeft.y) * m_resolution.height;
         float width = (m_RightUpLeft.x - m_LeftDownLeft.x) * m_resolution.width;
         float height = (m_RightUpLeft.y - m_LeftDownLeft.y) * m_resolution.height;
         GUI.Box(new Rect(left, top, width, height), string.Empty);
      }

      if (m_right) {
         float left = m_LeftDownRight.x * m_resolution.width;
         float top = (1f - m_RightUpRight.y) * m_resolution.height;
         float width = (m_RightUpRight.x - m_LeftDownRight.x) * m_resolution.width;
         float height = (m_RightUpRight.y - m_LeftDownRight.y) * m_resolution.height;
         GUI.Box(new Rect(left, top, width, height), string.Empty);
      }
   }
}
