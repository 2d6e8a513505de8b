/*
 * Shows the configured message board and stays unfinished until the board manager reports it
 * inactive, checked on each Update.
 */
using UnityEngine;

public class ShowMessageBoardAction : ScenrioAction {

    /// <summary>
    /// Defaults to the enum's Number member until set in the inspector.
    /// </summary>
    [SerializeField]
    private MessageBoardManager.Messages m_messageType = MessageBoardManager.Messages.Number;

    public override void Init()
    {

    }

    public override void StartAction()
    {
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(m_messageType);
    }

    public override void Update()
    {
        if (!SingletonGameObject<MessageBoardManager>.Instance.IsActive())
        {
            m_finished = true;
        }
    }
}
