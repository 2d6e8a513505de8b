/*
 * Selectable UI item with a position, a Rect and a selection state, plus an event raised when its
 * availability changes.
 */
using System;

using UnityEngine;

public interface ISelectableItem
{
    event Action<ISelectableItem> EventAvailableForSelectChanged;

    Vector3 GetPosition();
    Rect GetRect();
    void SetSelectionState(SelectionState state);
    bool IsAvailableForSelect();
}
