/// <summary>
/// Selection states of an item (idle, selected or activated), fixed at values 0 to 2.
/// </summary>
public enum SelectionState
{
    Idle = 0,
    Selected = 1,
    Activated = 2,
}
