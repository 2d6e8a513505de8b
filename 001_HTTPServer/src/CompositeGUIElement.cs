/*
 * Groups child GUI elements under one parent so that initialisation, drawing, ticking and the
 * visible and active flags pass from the parent to every element in m_allElementsList. Subclasses
 * fill that list in ElementsSetup, which Init calls before anything else.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class CompositeGUIElement : SMGUIElement
{
	protected List<SimpleGUIElement>  m_allElementsList = new List<SimpleGUIElement>();

	public CompositeGUIElement() : base() {}

	public CompositeGUIElement(CompositeGUIElement el) : base(el) {}
	
	protected virtual void ElementsSetup() {}
	
	public override void Init()
	{
		// Runs first so the list is filled before the children are initialised and handed the
		// parent's visible and active flags.
		ElementsSetup();
		base.Init();
		foreach (SimpleGUIElement element in m_allElementsList)
		{
			element.Init();
			element.SetVisibleState(m_visible);
			element.SetActiveState(m_active);
		}
	}
	
	public override void Draw()
	{
		base.Draw();
		foreach(SimpleGUIElement element in m_allElementsList)
		{
			element.Draw();
		}
	}
	
	public override void Tick()
	{
		// Children tick before the base element, the reverse of the order used in Draw.
		foreach(SimpleGUIElement element in m_allElementsList)
		{
			element.Tick();
		}
		base.Tick();
	}
	
	protected void AddListOfElements<ElementType>(List<ElementType> simpleElementList) where ElementType : SimpleGUIElement
	{
		foreach (ElementType simpleElement in simpleElementList)
		{
			m_allElementsList.Add(simpleElement);
		}
	}
	
	public SimpleGUIElement GetElementByName( string name)
	{
		// Matching ignores case; the first element with that name wins, and null is returned when
		// none matches.
		string lowerName = name.ToLower();
		foreach( SimpleGUIElement element in m_allElementsList)
		{
			if(element.GetName().ToLower() == lowerName)
			{
				return element;
			}
		}
		return null;
	}
	
	public override void SetActiveState(bool state)
	{
		base.SetActiveState(state);
		foreach( SimpleGUIElement element in m_allElementsList)
		{
			element.SetActiveState(state);
		}
	}
	
	public override void SetVisibleState(bool state)
	{
		base.SetVisibleState(state);
		foreach( SimpleGUIElement element in m_allElementsList)
		{
			element.SetVisibleState(state);
		}
	}
}
