/*
 * Forwards OnGUI to the delegate given to Init, which must run before the first GUI event.
 */
using System;
using UnityEngine;

public class GameObjectDrawer : MonoBehaviour
{
    private Action m_onGUIAction;

    public void Init(Action onGUIAction)
    {
        m_onGUIAction = onGUIAction;
    }

    private void OnGUI()
    {
        m_onGUIAction();
    }
}
