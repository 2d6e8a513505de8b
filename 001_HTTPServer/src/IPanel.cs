/*
 * UI panel contract. It raises events when appearing starts and when hiding finishes, and
 * registers or unregisters its selectable items with a joystick processor. It also exposes its
 * items, its starting item and the item used for the Start button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IPanel
{
    event Action<IPanel> EventAppearStart;
    event Action<IPanel> EventHideFinish;

    void InitSelectableItems(UIJoystickProcessor processor);
    void DeInitSelectableItems(UIJoystickProcessor processor);
    List<IInputableGamepadItem> GetInputableGamepadItems();
    List<ISelectableItem> GetSelectableItems();
    ISelectableItem GetStartSelectableItem();
    ISelectableItem GetItemForButtonStart();
}
