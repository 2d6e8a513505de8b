/*
 * Drives the multiplayer in-game HUD. It forwards init, input, draw, tick and teardown to either
 * the PvP or the survival sub-HUD, chosen by the game state passed to Init. In the time-shift mode
 * it also manages a row of booster slots. Slot contents follow BoosterManager events for the local
 * player only, while activation, completion and cooldown updates come from the player's
 * BoosterController, which is subscribed lazily and swapped when it changes. Init must run before
 * the other calls, and DeInit unsubscribes from both event sources.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[System.Serializable]
public class HUDMultiPlayer
{
	/// <summary>
	/// Inspector pairing of a booster type with the GUI used to display it; GetBooster looks
	/// entries up by type.
	/// </summary>
	[System.Serializable]
	public class BoosterGUISetup
	{
		[SerializeField]
		private Booster.BoosterType m_boosterType;
		[SerializeField]
		private BoosterGUI m_boosterGUI;
		public Booster.BoosterType BoosterType
		{
			get
			{
				return m_boosterType;
			}
		}
		public BoosterGUI BoosterGUI
		{
			get
			{
				return m_boosterGUI;
			}
		}
		public BoosterGUISetup()
		{
		}
	}
	[SerializeField]
	private HUDSurvivalMode m_HUDSurvivalMode;
	[SerializeField]
	private HUDPvPMode m_HUDPvPMode;
	[SerializeField]
	private List<BoosterGUISetup> m_listOfBoosters;
	[SerializeField]
	private List<BoosterSlotGUI> m_boosterSlotList;
	[SerializeField]
	private float m_fillingBoosterDarkerCoef = 1.5f;
	/// <summary>
	/// Number acts as "not initialised": until Init stores a real state, every state switch below
	/// falls through to the Assert.Throw branch.
	/// </summary>
	private GameManager.State m_state = GameManager.State.Number;
	/// <summary>
	/// Controller of the local player whose events are currently subscribed; it stays null until
	/// the first slot refresh or booster add.
	/// </summary>
	private BoosterController m_controller;
	/// <summary>
	/// Gates slot drawing and ticking. Init turns it off for real-time PvP and on for time-shift,
	/// and SetShowBoostersEnabled can override it later.
	/// </summary>
	private bool m_showBoosters = true;
	/// <summary>
	/// Slot indices whose Tick is skipped; EnableTickSlot and DisableTickSlot keep it free of
	/// duplicates.
	/// </summary>
	private List<int> m_dontTickBoostersNumbers = new List<int>();
	public List<BoosterGUISetup> ListOfBoosters
	{
		get
		{
			return m_listOfBoosters;
		}
	}
	public HUDSurvivalMode HUDSurvivalMode
	{
		get
		{
			return m_HUDSurvivalMode;
		}
	}
	public HUDPvPMode HUDPvPMode
	{
		get
		{
			return m_HUDPvPMode;
		}
	}
	public float FillingBoosterDarkerCoef
	{
		get
		{
			return m_fillingBoosterDarkerCoef;
		}
	}
	/// <summary>
	/// Raised from Draw with the clicked slot's Number, which Init makes equal to its list index.
	/// </summary>
	public event System.Action<int> EventClickSlot;
	public HUDMultiPlayer()
	{
	}
	[Conditional("DEBUG_HUD_MULTIPLAYER")]
	private void Log(string message)
	{
	}
	public void Init(Atlas atlas, GameManager.State state)
	{
		foreach (BoosterGUISetup setup in m_listOfBoosters)
		{
			setup.BoosterGUI.Init(atlas);
		}
		for (int i = 0; i < m_boosterSlotList.Count; i++)
		{
			BoosterSlotGUI slot = m_boosterSlotList[i];
			slot.Init(atlas);
			// Slot numbers match list indices, so the indices sent by the manager and controller
			// events address m_boosterSlotList directly.
			slot.Number = i;
		}
		m_state = state;
		switch (m_state)
		{
		case GameManager.State.MPRealTimeMode:
			m_HUDPvPMode.Init(atlas);
			m_showBoosters = false;
			break;
		case GameManager.State.MPTimeShiftMode:
			m_HUDSurvivalMode.Init(atlas);
			m_showBoosters = true;
			// Fills the slots from the player's existing boosters before the manager events are
			// hooked, so boosters present before Init are shown too.
			RefreshBoosterSlots();
			break;
		default:
			Assert.Throw("wrong game state for MultiplayerHUD: " + m_state, null);
			break;
		}
		// Subscribed after the state switch; DeInit removes these same three handlers.
		SingletonManual<BoosterManager>.Instance.EventBoosterAdded += OnBoosterAdded;
		SingletonManual<BoosterManager>.Instance.EventBoosterChanged += OnBoosterChanged;
		SingletonManual<BoosterManager>.Instance.EventBoosterRemoved += OnBoosterRemoved;
	}
	public void InitSelectableItems(UIJoystickProcessor processor)
	{
		switch (m_state)
		{
		case GameManager.State.MPRealTimeMode:
			m_HUDPvPMode.InitSelectableItems(processor);
			m_HUDPvPMode.Activate(true);
			break;
		case GameManager.State.MPTimeShiftMode:
			m_HUDSurvivalMode.InitSelectableItems(processor);
			break;
		default:
			Assert.Throw("wrong game state for MultiplayerHUD: " + m_state, null);
			break;
		}
	}
	public void DeInitSelectableItems(UIJoystickProcessor processor)
	{
		switch (m_state)
		{
		case GameManager.State.MPRealTimeMode:
			m_HUDPvPMode.DeInitSelectableItems(processor);
			break;
		case GameManager.State.MPTimeShiftMode:
			m_HUDSurvivalMode.DeInitSelectableItems(processor);
			break;
		default:
			Assert.Throw("wrong game state for MultiplayerHUD: " + m_state, null);
			break;
		}
	}
	public void Draw()
	{
		switch (m_state)
		{
		case GameManager.State.MPRealTimeMode:
			m_HUDPvPMode.Draw();
			break;
		case GameManager.State.MPTimeShiftMode:
			m_HUDSurvivalMode.Draw();
			break;
		default:
			Assert.Throw("wrong game state for MultiplayerHUD: " + m_state, null);
			break;
		}
		// The mode HUD above is still drawn while the pause menu is open; only the booster slots
		// are hidden.
		if (SingletonManual<HudManager>.Instance.m_pauseMenu.IsEnabled())
		{
			return;
		}
		if (m_showBoosters)
		{
			for (int i = 0; i < m_boosterSlotList.Count; i++)
			{
				// A slot fires when its GUI button reports a click, or when it can be clicked and
				// its gamepad axis reads negative. Slot 0 reads axis "BoosterSlot1", slot 1 reads
				// "BoosterSlot2", and so on.
				if (m_boosterSlotList[i].Draw() || (m_boosterSlotList[i].IsCanClick() && InputUtils.GetAxisRawInt("BoosterSlot" + (i + 1)) < 0))
				{
					ActionExt.SafeInvoke(EventClickSlot, m_boosterSlotList[i].Number);
				}
			}
		}
	}
	public void Tick()
	{
		// Unlike Draw, nothing is ticked while the pause menu is open, not even the mode HUD.
		if (SingletonManual<HudManager>.Instance.m_pauseMenu.IsEnabled())
		{
			return;
		}
		switch (m_state)
		{
		case GameManager.State.MPRealTimeMode:
			m_HUDPvPMode.Tick();
			break;
		case GameManager.State.MPTimeShiftMode:
			m_HUDSurvivalMode.Tick();
			break;
		default:
			Assert.Throw("wrong game state for MultiplayerHUD: " + m_state, null);
			break;
		}
		if (m_showBoosters)
		{
			for (int i = 0; i < m_boosterSlotList.Count; i++)
			{
				if (!m_dontTickBoostersNumbers.Contains(i))
				{
					m_boosterSlotList[i].Tick();
				}
			}
		}
	}
	public void DeInit()
	{
		SingletonManual<BoosterManager>.Instance.EventBoosterAdded -= OnBoosterAdded;
		SingletonManual<BoosterManager>.Instance.EventBoosterChanged -= OnBoosterChanged;
		SingletonManual<BoosterManager>.Instance.EventBoosterRemoved -= OnBoosterRemoved;
		// Controller handlers are detached here as well, because SetBoosterController attached
		// them rather than Init.
		if (m_controller != null)
		{
			m_controller.EventBoosterActivated -= OnBoosterActivated;
			m_controller.EventBoosterComplete -= OnBoosterComplite;
			m_controller.EventBoosterCompleteLast -= OnBoosterCompleteLast;
			m_controller.EventBoosterAllowChange -= OnBoosterAllowChange;
			m_controller.EventBoosterCooldownChange -= OnBoosterCooldownChange;
			m_controller = null;
		}
		switch (m_state)
		{
		case GameManager.State.MPRealTimeMode:
			m_HUDPvPMode.DeInit();
			break;
		case GameManager.State.MPTimeShiftMode:
			m_HUDSurvivalMode.DeInit();
			break;
		default:
			Assert.Throw("wrong game state for MultiplayerHUD: " + m_state, null);
			break;
		}
	}
	/// <summary>
	/// Only the local player's boosters are shown; events for other characters are ignored.
	/// </summary>
	private void OnBoosterAdded(CharacterHuman human, Booster boost, int index)
	{
		if (human.IsPlayer())
		{
			AddBooster(boost, index, true);
		}
	}
	private void OnBoosterChanged(CharacterHuman human, Booster boost, int index)
	{
		if (human.IsPlayer())
		{
			AddBooster(boost, index, false);
		}
	}
	/// <summary>
	/// Rebinds to the player's current controller first, because the cooldown query below needs it,
	/// then rebuilds the slot from scratch. A booster still cooling down restores its elapsed time
	/// as full cooldown minus remaining: a 10 s cooldown with 4 s left sets the slot to 6 s.
	/// </summary>
	private void AddBooster(Booster boost, int index, bool init)
	{
		CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		SetBoosterController(SingletonManual<BoosterManager>.Instance.GetBoosterController(player));
		m_boosterSlotList[index].Reset();
		m_boosterSlotList[index].SetUpSlot(boost);
		if (boost.IsCooldown)
		{
			float remaining = m_controller.GetCooldownRemainingTime(boost);
			if (remaining > 0f)
			{
				m_boosterSlotList[index].BoosterGUIElement.IsCooldown = true;
				m_boosterSlotList[index].BoosterGUIElement.SetCurCooldownTime(boost.GetCooldown() - remaining);
			}
		}
	}
	private void OnBoosterRemoved(CharacterHuman human, int index)
	{
		if (human.IsPlayer())
		{
			m_boosterSlotList[index].Reset();
		}
	}
	/// <summary>
	/// The reference check stops the same handlers from being subscribed twice. Otherwise the old
	/// controller is detached before the new one is attached, so one controller at a time drives
	/// the slots. The argument must not be null, since its events are subscribed without a check.
	/// </summary>
	private void SetBoosterController(BoosterController control)
	{
		if (object.ReferenceEquals(m_controller, control))
		{
			return;
		}
		if (m_controller != null)
		{
			m_controller.EventBoosterActivated -= OnBoosterActivated;
			m_controller.EventBoosterComplete -= OnBoosterComplite;
			m_controller.EventBoosterCompleteLast -= OnBoosterCompleteLast;
			m_controller.EventBoosterAllowChange -= OnBoosterAllowChange;
			m_controller.EventBoosterCooldownChange -= OnBoosterCooldownChange;
		}
		m_controller = control;
		m_controller.EventBoosterActivated += OnBoosterActivated;
		m_controller.EventBoosterComplete += OnBoosterComplite;
		m_controller.EventBoosterCompleteLast += OnBoosterCompleteLast;
		m_controller.EventBoosterAllowChange += OnBoosterAllowChange;
		m_controller.EventBoosterCooldownChange += OnBoosterCooldownChange;
	}
	/// <summary>
	/// Loops up to BoosterManager.MaxBoostersCount, so m_boosterSlotList needs at least that many
	/// entries. Empty indices are left reset; filled ones are set up and then have Refresh called
	/// on the booster itself.
	/// </summary>
	private void RefreshBoosterSlots()
	{
		CharacterHuman player = SingletonManual<CharacterManager>.Instance.GetPlayer();
		SetBoosterController(SingletonManual<BoosterManager>.Instance.GetBoosterController(player));
		for (int i = 0; i < SingletonManual<BoosterManager>.Instance.MaxBoostersCount; i++)
		{
			m_boosterSlotList[i].Reset();
			Booster booster = m_controller.GetBooster(i);
			if (booster == null)
			{
				continue;
			}
			m_boosterSlotList[i].SetUpSlot(booster);
			booster.Refresh();
		}
	}
	private void OnBoosterActivated(int index)
	{
		m_boosterSlotList[index].OnBoosterActivated();
	}
	private void OnBoosterComplite(int index)
	{
		m_boosterSlotList[index].OnBoosterComplite();
	}
	private void OnBoosterCompleteLast(int index)
	{
		m_boosterSlotList[index].OnBoosterCompleteLast();
	}
	private void OnBoosterAllowChange(int index, bool value)
	{
		m_boosterSlotList[index].OnBoosterAllowChange(value);
	}
	/// <summary>
	/// The flag toggles the slot's cooldown state, and the start time is passed on as the slot's
	/// current cooldown time.
	/// </summary>
	private void OnBoosterCooldownChange(int index, bool value, float startCooldownTime)
	{
		m_boosterSlotList[index].OnBoosterCooldownChange(value);
		m_boosterSlotList[index].BoosterGUIElement.SetCurCooldownTime(startCooldownTime);
	}
	/// <summary>
	/// Returns the GUI of the first setup whose type matches the booster's type.
	/// </summary>
	public BoosterGUI GetBooster(Booster booster)
	{
		return m_listOfBoosters.Find(setup => setup.BoosterType == booster.BoostType).BoosterGUI;
	}
	public void SetShowBoostersEnabled(bool enable)
	{
		m_showBoosters = enable;
	}
	/// <summary>
	/// Removing an index lets Tick update that slot again. DisableTickSlot freezes a slot without
	/// hiding it, since Draw ignores this list.
	/// </summary>
	public void EnableTickSlot(int number)
	{
		if (m_dontTickBoostersNumbers.Contains(number))
		{
			m_dontTickBoostersNumbers.Remove(number);
		}
	}
	public void DisableTickSlot(int number)
	{
		if (!m_dontTickBoostersNumbers.Contains(number))
		{
			m_dontTickBoostersNumbers.Add(number);
		}
	}
}
