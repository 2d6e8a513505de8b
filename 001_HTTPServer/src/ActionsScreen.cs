using UnityEngine;

/// <summary>
/// The main menu's actions screen: the current advertisement of the game's server shown over the
/// menu once a session, with its link and close buttons (all kept by BaseActionsScreen).
/// </summary>
public class ActionsScreen : BaseActionsScreen<ActionsScreen>
{
}
