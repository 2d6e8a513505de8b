/*
 * Routes gamepad, keyboard and mouse input to the selectable items of the topmost registered
 * panel. Registered panels are pushed onto a stack when they start appearing and popped when they
 * finish hiding. Only the top panel's items are wired up: their input reactions are started and
 * their availability events subscribed, and one of them is held as the current selection. While a
 * message board is active, any other panel that appears is deferred and pushed only after the
 * message board finishes hiding. Stick and mouse movement move the selection through the selector,
 * and button releases either activate items or call GameManager.OnBack. Init must run before use;
 * DeInit deregisters every panel and unsubscribes.
 */
using System;
using System.Collections.Generic;
using SM_Core;
using UnityEngine;

[Serializable]
public class UIJoystickProcessor
{
	/// <summary>
	/// Caches one panel's inputable items, selectable items and start-button item, fetched once
	/// when the panel is registered.
	/// </summary>
	private class PanelInputItems
	{
		public ISelectableItem ItemForButtonStart { get; private set; }

		public List<ISelectableItem> SelectableItems { get; private set; }

		private List<IInputableGamepadItem> InputableItems { get; set; }

		private IPanel Owner { get; set; }

		public PanelInputItems(IPanel owner)
		{
			Owner = owner;
			InputableItems = owner.GetInputableGamepadItems();
			SelectableItems = owner.GetSelectableItems();
			ItemForButtonStart = owner.GetItemForButtonStart();
		}

		/// <summary>
		/// After this call SelectableItems is null, so the instance must not be used again.
		/// </summary>
		public void DeRegister()
		{
			SelectableItems.Clear();
			SelectableItems = null;
			InputableItems.Clear();
			InputableItems = null;
			ItemForButtonStart = null;
		}

		public ISelectableItem GetStartSelectableItem()
		{
			return Owner.GetStartSelectableItem();
		}

		public void AppearElements(JoystickInputController inputController)
		{
			InputableItems.ForEach(delegate(IInputableGamepadItem i)
			{
				i.StartReaction(inputController);
			});
		}

		public void DisappearElements(JoystickInputController inputController)
		{
			InputableItems.ForEach(delegate(IInputableGamepadItem i)
			{
				i.StopReaction(inputController);
			});
		}
	}

	/// <summary>
	/// Raised only when the stick or the mouse changes the selection through SetItem, not when
	/// SetNearestItem or AppearElements picks an item.
	/// </summary>
	public Action<ISelectableItem> EventItemChanged;

	private JoystickInputController m_inputController;

	private INextItemSelector m_selector;

	private ISelectableItem m_currentItem;

	private readonly Stack<IPanel> m_panelStack = new Stack<IPanel>();

	/// <summary>
	/// Panels that started appearing while a message board other than themselves was active, kept
	/// in arrival order until that board hides.
	/// </summary>
	private List<IPanel> m_panelStackButPriorityPanel = new List<IPanel>();

	private readonly Dictionary<IPanel, PanelInputItems> m_panelItems = new Dictionary<IPanel, PanelInputItems>();

	/// <summary>
	/// Game state captured on button down, with State.Number meaning no press is recorded; a
	/// release acts on back only if the state is still the same.
	/// </summary>
	private GameManager.State m_aButtonDownState = GameManager.State.Number;

	/// <summary>
	/// The Conditional attribute removes every call unless CONTROLLER_DEBUG is defined.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	[System.Diagnostics.Conditional("CONTROLLER_DEBUG")]
	public void Log(string message, UnityEngine.Object context = null)
	{
	}

	/// <summary>
	/// Every handler dereferences m_inputController or m_selector, so this must run before any
	/// registered panel appears.
	/// </summary>
	public void Init(JoystickInputController input, INextItemSelector selector)
	{
		m_selector = selector;
		m_inputController = input;
		m_inputController.EventButtonDown += OnJoysticButtonDown;
		m_inputController.EventButtonUp += OnJoysticButtonUp;
		m_inputController.EventJoystickMoved += OnJoystickAxisMoved;
		m_inputController.EventTriggerMoved += OnJoystickTriggerMoved;
		m_inputController.EventKeyboardJoystickAvailableChanged += OnKeyboardJoystickAvailableChanged;
		SingletonGameObject<CursorController>.Instance.EventPositionChanged += OnMousePositionChanged;
		SingletonGameObject<CursorController>.Instance.EventMousePresentChanged += OnMousePresentChanged;
	}

	public void DeInit()
	{
		if (SingletonGameObject<CursorController>.TryInstance != null)
		{
			SingletonGameObject<CursorController>.Instance.EventMousePresentChanged -= OnMousePresentChanged;
			SingletonGameObject<CursorController>.Instance.EventPositionChanged -= OnMousePositionChanged;
		}
		// The keys are copied because DeRegisterOwner removes entries from m_panelItems while the
		// loop runs.
		List<IPanel> list = new List<IPanel>(m_panelItems.Keys);
		foreach (IPanel item in list)
		{
			DeRegisterOwner(item);
		}
		m_inputController.EventKeyboardJoystickAvailableChanged -= OnKeyboardJoystickAvailableChanged;
		m_inputController.EventTriggerMoved -= OnJoystickTriggerMoved;
		m_inputController.EventJoystickMoved -= OnJoystickAxisMoved;
		m_inputController.EventButtonUp -= OnJoysticButtonUp;
		m_inputController.EventButtonDown -= OnJoysticButtonDown;
		m_inputController = null;
		m_selector = null;
		m_panelStackButPriorityPanel.Clear();
	}

	public bool IsInited()
	{
		return m_selector != null;
	}

	public void RegisterOwner(IPanel owner)
	{
		// Dictionary.Add throws if the same panel is registered twice.
		m_panelItems.Add(owner, new PanelInputItems(owner));
		owner.EventAppearStart += OnPanelAppearStart;
		owner.EventHideFinish += OnPanelHideFinish;
	}

	public void DeRegisterOwner(IPanel owner)
	{
		if (m_panelItems.ContainsKey(owner))
		{
			owner.EventHideFinish -= OnPanelHideFinish;
			owner.EventAppearStart -= OnPanelAppearStart;
			// Only the top panel has active elements, so only it needs to be torn down.
			if (m_panelStack.Count > 0 && m_panelStack.Peek() == owner && IsNeedAppearElements())
			{
				DisappearElements(owner);
			}
			// Stack has no removal by value, so it is rebuilt. With A, B, C from the top, removing
			// B gives rest = [A, C]; pushing C then A leaves A on top again.
			if (m_panelStack.Contains(owner))
			{
				List<IPanel> rest = new List<IPanel>(m_panelStack);
				rest.RemoveAll((IPanel p) => p == owner);
				m_panelStack.Clear();
				for (int i = rest.Count - 1; i >= 0; i--)
				{
					m_panelStack.Push(rest[i]);
				}
			}
			m_panelItems[owner].DeRegister();
			m_panelItems.Remove(owner);
		}
	}

	private void OnPanelAppearStart(IPanel panel)
	{
		// Another panel appearing over an active message board is deferred rather than pushed.
		if ((bool)SingletonGameObject<MessageBoardManager>.TryInstance && SingletonGameObject<MessageBoardManager>.Instance.IsActive() && SingletonGameObject<MessageBoardManager>.Instance != panel)
		{
			m_panelStackButPriorityPanel.Add(panel);
		}
		else
		{
			OnPanelAppearStartForce(panel);
		}
	}

	private void OnPanelAppearStartForce(IPanel panel)
	{
		if (IsNeedAppearElements())
		{
			AppearElements(panel);
		}
		m_panelStack.Push(panel);
	}

	private void OnPanelHideFinish(IPanel panel)
	{
		if ((bool)SingletonGameObject<MessageBoardManager>.TryInstance && SingletonGameObject<MessageBoardManager>.Instance.IsActive() && SingletonGameObject<MessageBoardManager>.Instance != panel)
		{
			// A deferred panel that hides is dropped only if it is the last one deferred, and the
			// stack is left untouched.
			if (m_panelStackButPriorityPanel.Count > 0 && m_panelStackButPriorityPanel[m_panelStackButPriorityPanel.Count - 1] == panel)
			{
				m_panelStackButPriorityPanel.Remove(panel);
			}
			return;
		}
		IPanel item = null;
		if (m_panelStack.Count > 0)
		{
			// The top entry is popped before the outgoing panel's elements are disappeared and the
			// new top's elements appear.
			item = m_panelStack.Pop();
		}
		else
		{
			return;
		}
		if (IsNeedAppearElements())
		{
			DisappearElements(panel);
			if (m_panelStack.Count > 0)
			{
				IPanel topPanel = m_panelStack.Peek();
				AppearElements(topPanel);
			}
		}
		// When the message board itself finishes hiding, each deferred panel is pushed in order,
		// so the last one ends up on top with its elements active.
		if ((bool)SingletonGameObject<MessageBoardManager>.TryInstance && SingletonGameObject<MessageBoardManager>.Instance == panel)
		{
			foreach (IPanel deferredPanel in m_panelStackButPriorityPanel)
			{
				OnPanelAppearStartForce(deferredPanel);
			}
		}
		m_panelStackButPriorityPanel.Clear();
	}

	private void AppearElements(IPanel panel)
	{
		// Called before the push in OnPanelAppearStartForce, so Peek still returns the previous
		// top, which is disappeared so that only one panel is wired.
		if (m_currentItem != null)
		{
			DisappearElements(m_panelStack.Peek());
		}
		m_panelItems[panel].AppearElements(m_inputController);
		foreach (ISelectableItem selectableItem in m_panelItems[panel].SelectableItems)
		{
			selectableItem.EventAvailableForSelectChanged += OnAvailableForSelectChanged;
		}
		m_currentItem = m_panelItems[panel].GetStartSelectableItem();
		// If the start item cannot be selected, SetNearestItem moves to the nearest item the
		// selector returns from the panel's current list.
		if (!m_currentItem.IsAvailableForSelect())
		{
			SetNearestItem(panel.GetSelectableItems());
		}
		m_currentItem.SetSelectionState(SelectionState.Selected);
	}

	private void DisappearElements(IPanel panel)
	{
		// The selection is cleared only if it belongs to this panel, which keeps a selection held
		// by another panel.
		bool containsCurrentItem = m_panelItems[panel].SelectableItems.Contains(m_currentItem);
		if (containsCurrentItem)
		{
			m_currentItem.SetSelectionState(SelectionState.Idle);
			m_currentItem = null;
		}
		foreach (ISelectableItem selectableItem in m_panelItems[panel].SelectableItems)
		{
			selectableItem.EventAvailableForSelectChanged -= OnAvailableForSelectChanged;
		}
		m_panelItems[panel].DisappearElements(m_inputController);
	}

	private void OnAvailableForSelectChanged(ISelectableItem item)
	{
		// If the selected item becomes unavailable, the selection moves to the nearest item of the
		// top panel.
		if (m_currentItem == item && !item.IsAvailableForSelect())
		{
			SetNearestItem(m_panelItems[m_panelStack.Peek()].SelectableItems);
		}
	}

	private void OnJoysticButtonDown(string buttonName)
	{
		// A second down without a release clears the recorded state instead of overwriting it, so
		// the next release will not match.
		if ((buttonName == "UIButtonA" && !SingletonGameObject<CursorController>.Instance.IsSomeControlFocused) || buttonName == "UIButtonBack" || buttonName == "UIButtonB")
		{
			if (m_aButtonDownState != GameManager.State.Number)
			{
				m_aButtonDownState = GameManager.State.Number;
			}
			else
			{
				m_aButtonDownState = SingletonGameObject<GameManager>.Instance.GetState();
			}
		}
	}

	private void OnJoysticButtonUp(string buttonName)
	{
		// While the actions screen is visible, releases are ignored and the recorded down state is
		// not reset.
		if (SingletonGameObject<ActionsScreen>.TryInstance != null && SingletonGameObject<ActionsScreen>.Instance.IsVisible())
		{
			return;
		}
		if (buttonName == "UIButtonA" && !SingletonGameObject<CursorController>.Instance.IsSomeControlFocused)
		{
			GameManager.State state = SingletonGameObject<GameManager>.Instance.GetState();
			// In a cutscene that is not paused (time scale above zero), A acts as back; otherwise
			// it activates the current selection.
			if (m_aButtonDownState == state && EnumHelpers.IsCutscene(state) && !Helper.IsNearZero(Time.timeScale))
			{
				SingletonGameObject<GameManager>.Instance.OnBack("back");
			}
			else if (m_currentItem != null)
			{
				m_currentItem.SetSelectionState(SelectionState.Activated);
			}
			m_aButtonDownState = GameManager.State.Number;
		}
		else if (buttonName == "UIButtonB")
		{
			GameManager.State bButtonUpState = SingletonGameObject<GameManager>.Instance.GetState();
			PauseManager pauseManager = SingletonManual<PauseManager>.TryInstance;
			// B triggers back only in the main menu or while paused or on the macler screen, and
			// only if the state did not change since the press.
			if (m_aButtonDownState == bButtonUpState && (EnumHelpers.IsMainMenu(bButtonUpState) || (pauseManager != null && (pauseManager.IsPause() || pauseManager.IsMaclerScreen()))))
			{
				SingletonGameObject<GameManager>.Instance.OnBack("back");
			}
			m_aButtonDownState = GameManager.State.Number;
		}
		else if (buttonName == "UIButtonBack")
		{
			GameManager.State backButtonUpState = SingletonGameObject<GameManager>.Instance.GetState();
			PauseManager pauseManagerOnBack = SingletonManual<PauseManager>.TryInstance;
			// Back also covers running cutscenes and test scenes, in addition to the cases B
			// handles.
			if (m_aButtonDownState == backButtonUpState && (EnumHelpers.IsMainMenu(backButtonUpState) || (EnumHelpers.IsCutscene(backButtonUpState) && !Helper.IsNearZero(Time.timeScale)) || EnumHelpers.IsTestScene(backButtonUpState) || (pauseManagerOnBack != null && (pauseManagerOnBack.IsPause() || pauseManagerOnBack.IsMaclerScreen()))))
			{
				SingletonGameObject<GameManager>.Instance.OnBack("back");
			}
			m_aButtonDownState = GameManager.State.Number;
		}
		else if (buttonName == "UIButtonStart" && !SingletonGameObject<CursorController>.Instance.IsSomeControlFocused && m_panelStack.Count > 0)
		{
			IPanel key = m_panelStack.Peek();
			if (m_panelItems[key].ItemForButtonStart != null && m_panelItems[key].ItemForButtonStart.IsAvailableForSelect())
			{
				m_panelItems[key].ItemForButtonStart.SetSelectionState(SelectionState.Activated);
			}
		}
	}

	/// <summary>
	/// Only the left stick moves the selection; the other gates also block it while a control has
	/// focus or no keyboard or gamepad is present.
	/// </summary>
	private void OnJoystickAxisMoved(string axisXName, string axisYName, Vector3i dir)
	{
		if (SingletonGameObject<ActionsScreen>.TryInstance != null && SingletonGameObject<ActionsScreen>.Instance.IsVisible())
		{
			return;
		}
		if (!SingletonGameObject<CursorController>.Instance.IsKeyboardGamepadPresent())
		{
			return;
		}
		if (SingletonGameObject<CursorController>.Instance.IsSomeControlFocused)
		{
			return;
		}
		if (axisXName == "UILeftStickAxisX" && axisYName == "UILeftStickAxisY")
		{
			SetNextItem(dir);
		}
	}

	private void SetNextItem(Vector3i dir)
	{
		SetItem(m_selector.GetNext, dir);
	}

	private void OnMousePositionChanged(Vector3 pos)
	{
		if (SingletonGameObject<ActionsScreen>.TryInstance != null && SingletonGameObject<ActionsScreen>.Instance.IsVisible())
		{
			return;
		}
		if (!SingletonGameObject<CursorController>.Instance.IsMousePresent())
		{
			return;
		}
		if (m_inputController.IsAvailableForChanging)
		{
			// Each coordinate is truncated to an int, so 12.7 becomes 12, and the selector picks
			// an item from the top panel at that position.
			SetItem(m_selector.GetBottom, new Vector3i((int)pos.x, (int)pos.y, (int)pos.z));
		}
	}

	/// <summary>
	/// Does nothing without a stack entry and a current selection. func receives the current item,
	/// the top panel's items and param, and a different result swaps the selection states.
	/// </summary>
	private void SetItem(Func<ISelectableItem, List<ISelectableItem>, Vector3i, ISelectableItem> func, Vector3i param)
	{
		if (m_panelStack.Count > 0 && m_currentItem != null)
		{
			ISelectableItem selectableItem = func(m_currentItem, m_panelItems[m_panelStack.Peek()].SelectableItems, param);
			if (selectableItem != m_currentItem)
			{
				m_currentItem.SetSelectionState(SelectionState.Idle);
				m_currentItem = selectableItem;
				m_currentItem.SetSelectionState(SelectionState.Selected);
				EventItemChanged.SafeInvoke(m_currentItem);
			}
		}
	}

	/// <summary>
	/// Like SetItem, but it does not raise EventItemChanged.
	/// </summary>
	private void SetNearestItem(List<ISelectableItem> selectableitems)
	{
		if (m_currentItem != null)
		{
			ISelectableItem nearest = m_selector.GetNearest(m_currentItem, selectableitems);
			if (nearest != m_currentItem)
			{
				m_currentItem.SetSelectionState(SelectionState.Idle);
				m_currentItem = nearest;
				m_currentItem.SetSelectionState(SelectionState.Selected);
			}
		}
	}

	private void OnJoystickTriggerMoved(string axisZName, Vector3i dir)
	{
	}

	/// <summary>
	/// Brings the top panel's elements up when any input method is present and tears them down when
	/// none is.
	/// </summary>
	private void ProccessAvailable()
	{
		if (IsNeedAppearElements())
		{
			if (m_panelStack.Count > 0)
			{
				AppearElements(m_panelStack.Peek());
			}
		}
		else if (m_panelStack.Count > 0)
		{
			DisappearElements(m_panelStack.Peek());
		}
	}

	private void OnKeyboardJoystickAvailableChanged(bool isAvailable)
	{
		ProccessAvailable();
	}

	private void OnMousePresentChanged(bool isPresent)
	{
		// While a keyboard or joystick is available, mouse presence cannot change
		// IsNeedAppearElements, so the change is ignored.
		if (!m_inputController.IsKeyboardJoystickAvailable)
		{
			ProccessAvailable();
		}
	}

	/// <summary>
	/// True when a keyboard or joystick is available or when a mouse is present.
	/// </summary>
	private bool IsNeedAppearElements()
	{
		return m_inputController.IsKeyboardJoystickAvailable || (SingletonGameObject<CursorController>.TryInstance != null && SingletonGameObject<CursorController>.Instance.IsMousePresent());
	}
}
