/// <summary>
/// Callback for the frontend buttons being shown.
/// </summary>
public interface IFrontendSwordListener {
    void OnButtonsShow();
}
