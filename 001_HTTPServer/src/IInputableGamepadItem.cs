/*
 * Items that start and stop reacting to a given joystick controller.
 */
using UnityEngine;

public interface IInputableGamepadItem
{
    void StartReaction(JoystickInputController controller);
    void StopReaction(JoystickInputController controller);
}
