/*
 * Selection navigation strategy. It picks the next item in an integer direction, the bottom item
 * for a position, or the item nearest the current one.
 */
using SM_Core;

public interface INextItemSelector
{
    ISelectableItem GetNext(ISelectableItem current, System.Collections.Generic.List<ISelectableItem> items, Vector3i dir);
    ISelectableItem GetBottom(ISelectableItem current, System.Collections.Generic.List<ISelectableItem> items, Vector3i position);
    ISelectableItem GetNearest(ISelectableItem current, System.Collections.Generic.List<ISelectableItem> items);
}
