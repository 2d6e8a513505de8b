/*
 * A support panel whose feedback button opens the Android email composer. The email uses a preset
 * address and subject, with a body of device and player details. Init must run first: it prepares
 * the buttons and labels and fetches the message board, which Draw checks so that presses are
 * ignored while a message is showing.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SupportSubpanel : FrontendSubpanel
{
    /// <summary>
    /// Email fields set in the inspector. m_text is overwritten before every send, and
    /// m_systemInfoTitle opens the body.
    /// </summary>
    [Serializable]
    class SupportEmaleSetup
    {
        public string m_toAddress = String.Empty;
        public string m_subject = String.Empty;
        public string m_text = String.Empty;
        public string m_systemInfoTitle = "\n----- Please, don't remove this info -----\n";
    }

    [UnityEngine.SerializeField]
    private ButtonOneStateWithText m_feedbackButton;

    [UnityEngine.SerializeField]
    private ButtonOneStateWithText m_forumButton;

    [UnityEngine.SerializeField]
    private List<HUDLabel> m_infoLabelList;


    [UnityEngine.SerializeField]
    private SupportEmaleSetup        m_supportEmailSetup;
    [UnityEngine.SerializeField]
    private SupportEmaleSetup        m_supportKoreanEmailSetup;
    [UnityEngine.SerializeField]
    private string                   forumURL = "http://game.example/forum/";
    
    private MessageBoardManager      m_messageBoard;

    /// <summary>
    /// Sending always uses the default setup held in m_supportEmailSetup.
    /// </summary>
    private SupportEmaleSetup SupportEmailSetup
    {
        get { return m_supportEmailSetup; } 
    }

    public override void Init(Atlas atlas)
    {
        m_feedbackButton.Init(atlas);
        m_forumButton.Init(atlas);
        foreach (var label in m_infoLabelList)
        {
            label.Init();
        }

        m_messageBoard = SingletonGameObject<MessageBoardManager>.Instance;
    }

    public override List<ISelectableItem> GetSelectableItems()
    {

        List<ISelectableItem> list = base.GetSelectableItems();
        list.Add(m_feedbackButton);
        return list;
    }

    public override ISelectableItem GetStartSelectableItem()
    {
        return m_feedbackButton;
    }

    public override void Draw()
    {
        // A press only counts once the panel has fully faded in and no message board is up, so a
        // tap during a transition or behind a dialog sends nothing.
        if (m_feedbackButton.DrawWithTextAlpha(GetCurAlpha()) && GetCurAlpha() >= 1.0f && !m_messageBoard.IsActive()) {
                // The body is cleared before appending, so repeated presses do not stack copies of
                // the device info.
                SupportEmailSetup.m_text = string.Empty;
                SupportEmailSetup.m_text += GetDeviceInfoString();
                EtceteraAndroid.showEmailComposer(SupportEmailSetup.m_toAddress, SupportEmailSetup.m_subject, SupportEmailSetup.m_text, false);
        }

        // Only the first label is drawn, and the list must hold at least one entry.
        m_infoLabelList[0].Draw();
    }

    /// <summary>
    /// Builds the body as the separator title followed by one "Name: value" line per field, each
    /// ending in a newline. RAM is shown as free/total.
    /// </summary>
    private string GetDeviceInfoString()
    {
        string result = SupportEmailSetup.m_systemInfoTitle;

        result += "BuildVersion: " + InfoHelper.BundleVersion + "\n";

        result += "DeviceModel: " + InfoHelper.DeviceModel + "\n";

        result += "OS: " + InfoHelper.OperationSystem + "\n";

        result += "Language: " + InfoHelper.SystemLanguage + "\n";

        result += "DeviceID: " + SecurityManager.GetDeviceUniqueIdentifier() + "\n";

        result += "PlayerID: " + SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId + "\n";

        result += "StoreType: " + StoreManager.GetStoreType() + "\n";

        result += "RAM: " + InfoHelper.FreeSystemMemorySize.ToString() + "/" + InfoHelper.SystemMemory.ToString() + "\n";
        
        return result;
    }

    public override bool Tick(float delta)
    {
        m_feedbackButton.Tick();
        return base.Tick(delta);
    }

    #region private

    public void DeInit()
    {
    }

    #endregion private
}
