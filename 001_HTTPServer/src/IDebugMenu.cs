/// <summary>
/// The root of a debug menu, as its items see it: submenus push themselves when chosen, and an
/// item may hide the whole menu.
/// </summary>
public interface IDebugMenu
{
    void PushMenu(DebugSubMenu menu);

    void PopMenu();

    void Disable();
}
