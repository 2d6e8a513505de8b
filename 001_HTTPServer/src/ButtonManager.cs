/*
 * Keeps the list of Button components in the scene and answers queries about them: the nearest
 * unpressed button within reach, buttons attached to a cutter, and a state summary per button.
 * Init registers every Button found in the scene. CreateButton instantiates new ones under a
 * shared holder and registers them as well. In multiplayer real-time mode, registration also
 * relays each button's activation through EventMPButtonSetActive.
 */
using LORROTEC.MultiplayerCommands;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using UnityEngine;
using System;

[Serializable]
public class ButtonManager : SingletonManual<ButtonManager>
{
    private Transform m_buttonsHolder;
    private List<Button> m_buttons = new List<Button>();
    public Action<Button, Character> EventMPButtonSetActive;
    
    /// <summary>
    /// Reuses the root "Buttons" object as the parent for created buttons, or creates it if it is
    /// missing, then registers every Button in the scene.
    /// </summary>
    public void Init()
    {
        GameObject buttons = GameObject.Find("/Buttons");
        if (buttons == null)
        {
            buttons = new GameObject("Buttons");
        }
        m_buttonsHolder = buttons.transform;

        foreach (Button button in Utils.GetAllComponentsInScene<Button>())
        {
            Register(button);
        }
    }

    public void DeInit()
    {
        // Always deregisters the first entry. Deregister removes it from the list, so the list
        // shrinks on each pass and the loop ends.
        while (m_buttons.Count != 0)
        {
            Deregister(m_buttons[0]);
        }
    }

    private void Register(Button button)
    {
        m_buttons.Add(button);
        button.Init();
        // The mode is checked again in Deregister, so subscribing and unsubscribing stay paired as
        // long as the mode is unchanged in between.
        if (GameManager.Instance.IsMPRealTimeMode())
        {
            button.EventMPSetActive += OnButtonActivate;
        }
    }

    public void Deregister(Button button)
    {
        m_buttons.Remove(button);
        if (GameManager.Instance.IsMPRealTimeMode())
        {
            button.EventMPSetActive -= OnButtonActivate;
        }
        button.DeInit();
    }

    public void Tick()
    {
        foreach (Button button in m_buttons)
        {
            button.Tick();
        }
    }

    /// <summary>
    /// Compares squared distances so no square root is needed. Each button is tested against its
    /// own radius: a radius of 2 allows a squared distance up to 4, so a button 3 units away (9) is
    /// skipped. Null and pressed buttons are ignored, and the closest remaining button wins. The
    /// result is null when none is in reach.
    /// </summary>
    public Button GetNearestButton(Character character)
    {
        float minDistance = float.MaxValue;
        Button result = null;
        
        foreach (Button button in m_buttons)
        {
            if (button == null)
            {
                continue;
            }
            if (button.IsPressed)
            {
                continue;
            }
            float distance = (character.GetPosition() - button.transform.position).sqrMagnitude;
            if (distance > button.GetRadius() * button.GetRadius())
            {
                continue;
            }
            if (minDistance > distance)
            {
                result = button;
                minDistance = distance;
            }
        }
        return result;
    }

    /// <summary>
    /// Same search as GetNearestButton, but one radius given by the caller replaces each button's
    /// own radius.
    /// </summary>
    public Button GetNearestButtonInRadius(Character character, float radius)
    {
        float minDistance = float.MaxValue;
        Button result = null;
        float maxDistance = radius * radius;
        
        foreach (Button button in m_buttons)
        {
            if (button == null)
            {
                continue;
            }
            if (button.IsPressed)
            {
                continue;
            }
            float distance = (character.GetPosition() - button.transform.position).sqrMagnitude;
            if (distance > maxDistance)
            {
                continue;
            }
            if (minDistance > distance)
            {
                result = button;
                minDistance = distance;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the first cutter button in list order that has the cutter attached, or null.
    /// </summary>
    public CutterButton GetButtonByCutter(Cutter cutter)
    {
        foreach (Button but in m_buttons)
        {
            if (!but.IsCutterButton())
            {
                continue;
            }
            CutterButton button = but as CutterButton;
            if (button.IsCutterAttached(cutter))
            {
                return button;
            }
        }
        return null;
    }
    
    public List<CutterButton> GetButtonsByCutter(Cutter cutter)
    {
        List<CutterButton> buttons = new List<CutterButton>();
        foreach (Button but in m_buttons)
        {
            if (!but.IsCutterButton())
            {
                continue;
            }
            CutterButton button = but as CutterButton;
            if (button.IsCutterAttached(cutter))
            {
                buttons.Add(button);
            }
        }
        return buttons;
    }
    
    /// <summary>
    /// Returns the live list itself, so changes made by the caller affect this manager.
    /// </summary>
    public List<Button> GetButtons()
    {
        return m_buttons;
    }

    public T CreateButton<T>(string name, string prefabName, Vector3 position, Quaternion rotation) where T : Button
    {
        // Loads the prefab, instantiates it at the given pose, parents it under the shared holder
        // and renames it.
        GameObject go = Object.Instantiate(ResourcesProvider.LoadSync(string.Format(prefabName)), position, rotation) as GameObject;

        go.transform.parent = m_buttonsHolder;
        go.name = name;

        // Zeroes the pitch of the rotation and keeps yaw and roll.
        Quaternion rot = go.transform.rotation;
        Vector3 euler = rot.eulerAngles;
        euler.x = 0f;
        rot.eulerAngles = euler;
        go.transform.rotation = rot;
        
        // Uses the prefab's T component, or adds one if the prefab has none, then registers it
        // like the buttons found in the scene.
        T button = go.GetComponent<T>();
        if (button == null)
        {
            button = go.AddComponent<T>();
        }
        Register(button);
        return button;
    }

    private void OnButtonActivate(Button button, Character presser)
    {
        EventMPButtonSetActive.SafeInvoke(button, presser);
    }

    public List<ButtonInfo> GetButtonsInfo()
    {
        List<ButtonInfo> result = new List<ButtonInfo>();
        for (int i = 0; i < m_buttons.Count; ++i)
        {
            Button but = m_buttons[i];
            TrapButton trap = but as TrapButton;
            ButtonInfo info = new ButtonInfo();
            // The index is the list position cast to byte, so it identifies positions 0 to 255.
            info.ButtonIndex = (byte)i;
            info.IsPressed = but.IsPressed;
            info.IsCanBePressed = but.IsCanBePressed;
            info.CurCooldownTime = trap.CurCooldownTime;
            result.Add(info);
        }
        return result;
    }
}
