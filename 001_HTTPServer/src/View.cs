/*
 * Holds a named GUI screen built from lists of buttons, labels and images plus one message box.
 * Init must run first: it gathers every element into one combined list (images, labels, buttons,
 * then the message box) and initialises each in that order. Draw and Tick then walk the same list.
 * Name lookups, bulk show and hide, and activate and deactivate callbacks work on the per-kind
 * lists or on the combined list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class View : IGUIElement
{
    protected List<FEButton> m_buttonsList  = new List<FEButton>();
    protected List<FELabel>  m_labelsList   = new List<FELabel>();
    protected List<FEImage>  m_imagesList   = new List<FEImage>();

    protected List<IGUIElement> m_allElementsList = new List<IGUIElement>();

    protected string  m_name;

    [SerializeField]
    protected FEMessageBox m_messageBox;

    public Action<View> EventOnDeactivate;
    public Action<View> EventOnActivate;

    /// <summary>
    /// The order of the combined list sets the order of Init, Draw and Tick, so images come first,
    /// then labels, then buttons, then the message box.
    /// </summary>
    protected virtual void ElementsSetup()
    {
        AddListOfElements(m_imagesList);
        AddListOfElements(m_labelsList);
        AddListOfElements(m_buttonsList);
        m_allElementsList.Add(m_messageBox);
    }

    public virtual void Init()
    {
        ElementsSetup();

        foreach (IGUIElement element in m_allElementsList)
        {
            element.Init();
        }
    }

    public virtual void Draw()
    {
        foreach (IGUIElement element in m_allElementsList)
        {
            element.Draw();
        }
        m_messageBox.Draw();
    }

    public virtual void Tick()
    {
        foreach (IGUIElement element in m_allElementsList)
        {
            element.Tick();
        }
    }

    public FEButton GetButtonByName(string name)
    {
        // The match ignores case because both sides are lowercased. Only buttons are searched, and
        // null is returned when there is no match.
        string namni = name.ToLower();
        foreach (FEButton buttoni in m_buttonsList)
        {
            if (buttoni.GetName().ToLower() == namni)
            {
                return buttoni;
            }
        }

        return null;
    }

    /// <summary>
    /// Appends elements of one kind to the combined list, keeping their order.
    /// </summary>
    protected void AddListOfElements<ElementType>(List<ElementType> simpleElementList) where ElementType : SMGUIElement
    {
        foreach (ElementType element in simpleElementList)
        {
            m_allElementsList.Add(element);
        }
    }

    /// <summary>
    /// Searches every element, ignoring case, and asserts when the name is missing. Null is
    /// returned only if the assert does not throw.
    /// </summary>
    public SMGUIElement GetElementByName(string name)
    {
        string namni = name.ToLower();
        foreach (SMGUIElement elementi in m_allElementsList)
        {
            if (elementi.GetName().ToLower() == namni)
            {
                return elementi;
            }
        }

        Assert.Throw("GUI element with name \"" + name + "\" wasn't found!");
        return null;
     }

    public string GetName()
    {
        return m_name;
    }

    public void SetName(string name)
    {
        this.m_name = name;
    }

    /// <summary>
    /// Raises EventOnActivate with this view, if anything is subscribed.
    /// </summary>
    public void OnActivate()
    {
        if (EventOnActivate != null)
        {
            EventOnActivate(this);
        }
    }

    public void OnDeactivate()
    {
        if (EventOnDeactivate != null)
        {
            EventOnDeactivate(this);
        }
    }

    public FEMessageBox GetMessageBox()
    {
        return m_messageBox;
    }

    /// <summary>
    /// Turns off both visibility and activity for each button, label and image. The message box is
    /// left untouched, and ShowAllElements reverses this in the same way.
    /// </summary>
    public virtual void HideAllElements()
    {
        foreach (FEButton button in m_buttonsList)
        {
            button.SetVisibleState(false);
            button.SetActiveState(false);
        }

        foreach (FELabel label in m_labelsList)
        {
            label.SetVisibleState(false);
            label.SetActiveState(false);
        }

        foreach (FEImage image in m_imagesList)
        {
            image.SetVisibleState(false);
            image.SetActiveState(false);
        }
    }

    public virtual void ShowAllElements()
    {
        foreach (FEButton button in m_buttonsList)
        {
            button.SetVisibleState(true);
            button.SetActiveState(true);
        }

        foreach (FELabel label in m_labelsList)
        {
            label.SetVisibleState(true);
            label.SetActiveState(true);
        }

        foreach (FEImage image in m_imagesList)
        {
            image.SetVisibleState(true);
            image.SetActiveState(true);
        }
    }
}
