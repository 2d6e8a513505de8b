using System.Collections.Generic;
using SM_Core;
using UnityEngine;

/// <summary>
/// Picks the item a gamepad move or the mouse points at. A move goes to the nearest available
/// item lying in its direction, where sideways distance counts twice as much as distance along
/// the move; the mouse picks the item under it.
/// </summary>
public class SimpleDirectionSelector : INextItemSelector
{
    private const float SideWeight = 2.0f;

    /// <summary>
    /// dir.X is -1 left, +1 right; dir.Y is -1 up, +1 down (GUI coordinates).
    /// </summary>
    public ISelectableItem GetNext(ISelectableItem current, List<ISelectableItem> items, Vector3i dir)
    {
        if (current == null || (dir.X == 0 && dir.Y == 0))
        {
            return current;
        }
        Vector3 from = current.GetPosition();
        ISelectableItem best = current;
        float bestScore = float.MaxValue;
        foreach (ISelectableItem item in items)
        {
            if (item == current || item == null || !item.IsAvailableForSelect())
            {
                continue;
            }
            Vector3 to = item.GetPosition();
            float dx = to.x - from.x;
            float dy = to.y - from.y;
            float along = dx * dir.X + dy * dir.Y;
            if (along <= 0)
            {
                continue;
            }
            float side = dir.X != 0 ? Mathf.Abs(dy) : Mathf.Abs(dx);
            float score = along + side * SideWeight;
            if (score < bestScore)
            {
                bestScore = score;
                best = item;
            }
        }
        return best;
    }

    /// <summary>
    /// The item under a screen position (bottom-left origin, as the mouse gives it), or the
    /// current one.
    /// </summary>
    public ISelectableItem GetBottom(ISelectableItem current, List<ISelectableItem> items, Vector3i position)
    {
        Vector2 point = new Vector2(position.X, Screen.height - position.Y);
        foreach (ISelectableItem item in items)
        {
            if (item != null && item.IsAvailableForSelect() && item.GetRect().Contains(point))
            {
                return item;
            }
        }
        return current;
    }

    public ISelectableItem GetNearest(ISelectableItem current, List<ISelectableItem> items)
    {
        if (current == null)
        {
            return null;
        }
        if (current.IsAvailableForSelect() && items.Contains(current))
        {
            return current;
        }
        Vector3 from = current.GetPosition();
        ISelectableItem best = current;
        float bestDistance = float.MaxValue;
        foreach (ISelectableItem item in items)
        {
            if (item == null || !item.IsAvailableForSelect())
            {
                continue;
            }
            float distance = (item.GetPosition() - from).sqrMagnitude;
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = item;
            }
        }
        return best;
    }
}
