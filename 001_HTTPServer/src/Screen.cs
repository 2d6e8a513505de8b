/*
 * Wraps UnityEngine.Screen so the game can report a logical width and height that may differ from
 * the device's real size. Most properties pass straight through to Unity. SetResolution updates
 * the logical size and, unless the change is faked, also resizes the device and raises
 * EventResolutionChange.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public
sealed
class
Screen
{
  /// <summary>
  /// Raised with the new width and height only after a real device resize, never for a faked
  /// change.
  /// </summary>
  public
  static
  Action < int, int > EventResolutionChange;

  private
  static
  int sm_width;
  private
  static
  int sm_height;
  /// <summary>
  /// Set only in the static constructor, so these hold the size at startup.
  /// </summary>
  private
  static
  int sm_origWidth;
  private
  static
  int sm_origHeight;
  /// <summary>
  /// Tracks the size last applied to the device, which may differ from width and height while a
  /// fake size is active.
  /// </summary>
  private
  static
  int sm_realWidth;
  private
  static
  int sm_realHeight;
  /// <summary>
  /// True while width and height hold a size that was set with fake, not applied to the device.
  /// </summary>
  private
  static
  bool sm_faked;

  static
  Screen()
  {
    sm_width = UnityEngine.Screen.width;
    sm_height = UnityEngine.Screen.height;
    sm_origWidth = UnityEngine.Screen.width;
    sm_origHeight = UnityEngine.Screen.height;
    sm_realWidth = UnityEngine.Screen.width;
    sm_realHeight = UnityEngine.Screen.height;
    sm_faked = false;
  }

  public
  static
  bool autorotateToLandscapeLeft
  {
    get { return UnityEngine.Screen.autorotateToLandscapeLeft; }
    set { UnityEngine.Screen.autorotateToLandscapeLeft = value; }
  }

  public
  static
  bool autorotateToLandscapeRight
  {
    get { return UnityEngine.Screen.autorotateToLandscapeRight; }
    set { UnityEngine.Screen.autorotateToLandscapeRight = value; }
  }

  public
  static
  bool autorotateToPortrait
  {
    get { return UnityEngine.Screen.autorotateToPortrait; }
    set { UnityEngine.Screen.autorotateToPortrait = value; }
  }

  public
  static
  bool autorotateToPortraitUpsideDown
  {
    get { return UnityEngine.Screen.autorotateToPortraitUpsideDown; }
    set { UnityEngine.Screen.autorotateToPortraitUpsideDown = value; }
  }

  public
  static
  Resolution currentResolution
  {
    get { return UnityEngine.Screen.currentResolution; }
  }

  public
  static
  float dpi { get { return UnityEngine.Screen.dpi; } }

  public
  static
  bool fullScreen
  {
    get { return UnityEngine.Screen.fullScreen; }
    set { UnityEngine.Screen.fullScreen = value; }
  }

  public
  static
  Resolution[] GetResolution
  {
    get { return UnityEngine.Screen.GetResolution; }
  }

  public
  static
  bool lockCursor
  {
    get { return UnityEngine.Screen.lockCursor; }
    set { UnityEngine.Screen.lockCursor = value; }
  }

  public
  static
  ScreenOrientation orientation
  {
    get { return UnityEngine.Screen.orientation; }
    set { UnityEngine.Screen.orientation = value; }
  }

  public
  static
  Resolution[] resolutions
  {
    get { return UnityEngine.Screen.resolutions; }
  }

  public
  static
  bool showCursor
  {
    get { return UnityEngine.Screen.showCursor; }
    set { UnityEngine.Screen.showCursor = value; }
  }

  public
  static
  int sleepTimeout
  {
    get { return UnityEngine.Screen.sleepTimeout; }
    set { UnityEngine.Screen.sleepTimeout = value; }
  }

  /// <summary>
  /// Because of the Conditional attribute, calls to Log are dropped at compile time unless
  /// DEBUG_SCREEN is defined.
  /// </summary>
  [Conditional("DEBUG_SCREEN")]
  public
  static
  void Log(string msg)
  {}

  /// <summary>
  /// Returns the logical height, which can be a faked value.
  /// </summary>
  public
  static
  int height { get { return sm_height; } }

  public
  static
  int width { get { return sm_width; } }

  public
  static
  int origHeight { get { return sm_origHeight; } }

  public
  static
  int origWidth { get { return sm_origWidth; } }

  public
  static
  int realHeight { get { return sm_realHeight; } }

  public
  static
  int realWidth { get { return sm_realWidth; } }

  public
  static
  void SetResolution(int width, int height, bool fake = false)
  {
    // The same size is skipped only when not faked, so asking again for the current size still
    // ends a fake.
    if (sm_width == width && sm_height == height && sm_faked == false)
    {
      return;
    }

    sm_width = width;
    sm_height = height;
    sm_faked = fake;

    // A fake changes only what width and height report.
    if (fake)
    {
      return;
    }

    // Example: real size 1920x1080, fake 1280x720, then SetResolution(1920,1080) clears the fake
    // and returns here, with no device call and no event.
    if (sm_realWidth == width && sm_realHeight == height)
    {
      return;
    }

    sm_realWidth = sm_width;
    sm_realHeight = sm_height;

    // Keeps the current full-screen setting.
    UnityEngine.Screen.SetResolution(sm_width, sm_height, UnityEngine.Screen.fullScreen);

    // The null check avoids invoking the event when it has no subscribers.
    if (EventResolutionChange != null)
    {
      EventResolutionChange(sm_width, sm_height);
    }
  }
}
