using System;
using UnityEngine;

/// <summary>
/// Asks what to do after a request to the game's server failed: the board's OK tries again
/// (the retry action), cancel gives up (the cancel action, when there is one). Without retry
/// the board only tells of the failure and its OK gives up. While one such board is open, a
/// further failure only replaces the actions, so the player is asked once.
/// </summary>
public class ConnectionErrorManager : SingletonGameObject<ConnectionErrorManager>
{
    private Action m_retry;
    private Action m_cancel;
    private bool m_withRetry = true;
    private bool m_isShown = false;
    private int m_errorsInRow = 0;

    public void ShowConnectionError(Action retry, Action cancel = null, bool withRetry = true)
    {
        ++m_errorsInRow;
        m_retry = retry;
        m_cancel = cancel;
        m_withRetry = withRetry;
        if (m_isShown)
        {
            return;
        }
        m_isShown = true;
        MessageBoardManager.Messages message = withRetry ? MessageBoardManager.Messages.ConnectionError : MessageBoardManager.Messages.ServerIsNotAvailable;
        SingletonGameObject<MessageBoardManager>.Instance.SetActive(message, m_errorsInRow, 0, OnAnswer);
    }

    private void OnAnswer(MessageBoardManager.Messages message, MessageBoardManager.MessageBoardState state)
    {
        m_isShown = false;
        Action retry = m_retry;
        Action cancel = m_cancel;
        m_retry = null;
        m_cancel = null;
        if (state == MessageBoardManager.MessageBoardState.Ok && m_withRetry)
        {
            retry.SafeInvoke();
        }
        else
        {
            m_errorsInRow = 0;
            cancel.SafeInvoke();
        }
    }
}
