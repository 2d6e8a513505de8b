using System;
using UnityEngine;

/// <summary>
/// The button that opens the input help screen. It shows only while the keyboard or a gamepad
/// drives the UI, and the "UIButtonBack" input presses it too.
/// </summary>
[Serializable]
public class JoystickKeyboardHelpButton : ButtonOneStateWithText, IInputableGamepadItem
{
    public const string HelpButtonName = "UIButtonBack";

    public bool IsShown()
    {
        JoystickInputController joystick = SingletonGameObject<JoystickInputController>.TryInstance;
        return joystick != null && joystick.IsKeyboardJoystickAvailable;
    }

    public override void Tick()
    {
        if (IsShown())
        {
            base.Tick();
        }
    }

    public override bool DrawWithText()
    {
        if (!IsShown())
        {
            return false;
        }
        if (base.DrawWithText())
        {
            OpenHelp();
            return true;
        }
        return false;
    }

    private void OpenHelp()
    {
        SingletonGameObject<InputHelpScreen>.Instance.Active = true;
    }

    public void StartReaction(JoystickInputController controller)
    {
        controller.EventButtonUp += OnButtonUp;
    }

    public void StopReaction(JoystickInputController controller)
    {
        controller.EventButtonUp -= OnButtonUp;
    }

    private void OnButtonUp(string buttonName)
    {
        if (buttonName == HelpButtonName && IsShown())
        {
            Press();
        }
    }
}
