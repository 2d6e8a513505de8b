/*
 * Callbacks from frontend buttons. They cover panel changes with a sound type, starting a
 * tournament level, loading a level with mode options, stopping music, and destroying the loader.
 */
using UnityEngine;

public interface IFrontendButtonListener
{
	void OnButtonPressed(FrontendManager.Panels nextPanel, FrontendManager.SoundType soundType);
	void OnPanelSwitch();
    void OnPanelStartWithNotSword();
    void OnPlayTournament(int level);
    /// <summary>
    /// gameMode defaults to SingleMode when omitted.
    /// </summary>
    void OnMaclerStartLoading(int level, bool m_isHandfight, bool showSplash, GameManager.State gameMode = GameManager.State.SingleMode);
    void OnStopMusic();
    void OnMaclerDestroy();
}
