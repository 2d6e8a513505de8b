/// <summary>
/// Delegate signatures for GUI callbacks: a toggled button with its state, a clicked element, and a
/// progress bar whose value changed.
/// </summary>
public delegate void OnCheck(FEButton element, bool state);

public delegate void OnClick(SimpleGUIElement element);

public delegate void ValueChanged(FEProgressBar sourceButton);
