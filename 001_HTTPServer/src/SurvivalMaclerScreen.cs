/*
 * A modal survival equipment screen around an EquipmentTable and a close button. SetActive opens
 * it, unless a cutscene is running. It disables the player in real-time multiplayer, or pauses the
 * game otherwise, then hides boosters, shows the cursor and starts the table. OnClose undoes these
 * steps and reloads the player's boosters. In real-time multiplayer it also sends an equipment
 * update if the table equipped a new weapon set. Tick and Draw run only while the screen is open
 * and the pause menu is closed. In real-time multiplayer, the player's death closes the screen
 * through CloseOnDead.
 */
using System;
using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;
using UnityEngine;
using SM_NetworkCore;

[System.Serializable]
public class SurvivalMaclerScreen : IPanel
{
	public event Action<IPanel> EventAppearStart;
	public event Action<IPanel> EventHideFinish;
	
	[SerializeField]
	private EquipmentTable m_table = new EquipmentTable();
	
	[SerializeField]
	private ButtonOneStateWithText m_closeButton = new ButtonOneStateWithText();
	
	[SerializeField]
	private float m_layoutAlpha = 0.5f;
	
	private bool m_active;
	/// <summary>
	/// A 1x1 texture drawn with m_layoutAlpha before the table on every frame.
	/// </summary>
	private Texture2D m_layout;
	/// <summary>
	/// Stamp of unscaled real time from the last Tick or SetActive, so table deltas do not depend
	/// on Time.timeScale.
	/// </summary>
	private float m_time;
	
	
	public void Init()
	{
		Atlas atlas = HudManager.Instance.GetAtlas();
		
		m_table.Init(atlas, this);
		m_closeButton.Init(atlas);
		
		m_layout = new Texture2D(1, 1, TextureFormat.RGB24, false);

		if( GameManager.Instance.IsMPRealTimeMode() )
		{
			CharacterManager.Instance.GetPlayer().EventCharacterDead += CloseOnDead;
		}
	}
	
	/// <summary>
	/// Registers this owner before the table's items; DeInitSelectableItems removes them in the
	/// reverse order.
	/// </summary>
	public void InitSelectableItems(UIJoystickProcessor processor)
	{
		processor.RegisterOwner( this );

		m_table.InitSelectableItems(processor);
	}

	public void DeInitSelectableItems(UIJoystickProcessor processor)
	{
		m_table.DeInitSelectableItems(processor);

		processor.DeRegisterOwner( this );
	}

	public List<IInputableGamepadItem> GetInputableGamepadItems()
	{
		return new List<IInputableGamepadItem>();
	}
	
	/// <summary>
	/// Only the close button is listed here; the table registers its own items through
	/// InitSelectableItems.
	/// </summary>
	public List<ISelectableItem> GetSelectableItems()
	{
		List<ISelectableItem> selectableItems = new List<ISelectableItem>();
		
		selectableItems.Add( m_closeButton );

		return selectableItems;
	}
	public virtual ISelectableItem GetItemForButtonStart(){ return null; }
	public ISelectableItem GetStartSelectableItem(){ return m_closeButton; }
	
	public void SetActive()
	{
		// During a cutscene the call returns before any state changes, so the screen stays closed.
		if (ScenarioManager.Instance.IngameCutscenes.GetCurrentCutscene() != null)
		{
			return;
		}
		
		if (GameManager.Instance.GetState().IsMPRealTimeMode())
		{
			CharacterHelper.Disable(CharacterManager.Instance.GetPlayer());
		}
		else
		{
			PauseManager.Instance.SetPause(true);
			PauseManager.Instance.SetReason(true);
		}

		HudManager.Instance.HUDMultiPlayerElement.SetShowBoostersEnabled( false );
		
		// The guard sets the cursor flag only once, but the event, OnStart and the time stamp run
		// on every call, even when the screen is already open.
		if (!m_active)
		{
			SingletonGameObject<CursorController>.Instance.IsNeedShowCursor = true;
			m_active = true;
		}
		
		ActionExt.SafeInvoke( EventAppearStart, this );
		
		m_table.OnStart(-1);
		// Restarting the stamp keeps the first Tick delta from counting time spent closed.
		m_time = Time.realtimeSinceStartup;
	}
	
	public void Tick()
	{
		if (!m_active || HudManager.Instance.m_pauseMenu.IsEnabled())
		{
			return;
		}
		
		m_table.Tick(Time.realtimeSinceStartup - m_time);		
		m_time = Time.realtimeSinceStartup;
		
		m_closeButton.Tick();
	}

	public void Draw()
	{
		if (!m_active || HudManager.Instance.m_pauseMenu.IsEnabled())
		{
			return;
		}
		
		Util.DrawWithAlpha(m_layout, m_layoutAlpha);
		m_table.Draw();
		
		// A press is ignored while the waiting overlay or the message board is active.
		if( m_closeButton.DrawWithText() && !WaitingManager.Instance.IsActive() && !MessageBoardManager.Instance.IsActive() )
		{
			OnClose();
		}
	}
	
	/// <summary>
	/// Only the cursor flag is guarded. The other steps run even if the screen is already closed,
	/// so the game is unpaused or the player re-enabled again.
	/// </summary>
	public void OnClose()
	{
		if (m_active)
		{
			SingletonGameObject<CursorController>.Instance.IsNeedShowCursor = false;
			m_active = false;
		}

		HudManager.Instance.HUDMultiPlayerElement.SetShowBoostersEnabled( true );

		if (GameManager.Instance.GetState().IsMPRealTimeMode())
		{
			CharacterHelper.Enable(CharacterManager.Instance.GetPlayer());
		}
		else
		{
			PauseManager.Instance.SetPause(false);
			PauseManager.Instance.SetReason(false);
		}
		
		BoosterManager.Instance.LoadCurrentBoosters(CharacterManager.Instance.GetPlayer());
		
		m_table.OnHide();
		
		ActionExt.SafeInvoke( EventHideFinish, this );
		
		
		// The command carries the weapon set ID and the local player's index. The server sends it
		// ToAllPlayers; a client sends it ReliableOrdered.
		if (GameManager.Instance.GetState().IsMPRealTimeMode() && m_table.IsEquipNewWeaponSet)
		{
			var cmd = CmdDesc.Get<CmdUpdateEquipmentDesc>();
			cmd.WeaponSetID = Profile.Instance.GetRealTimeSettings().WeaponSetID;
			cmd.PlayerIndex = MultiPlayerManager.Instance.GetCurSession().GetLobby().GetLocalPlayerIndex();
		
			bool hintServer = MultiPlayerManager.Instance.IsServer();
		
			MultiPlayerManager.Instance.SendCmd(cmd, hintServer ? CmdSendMode.ToAllPlayers : CmdSendMode.ReliableOrdered);
		}
	}
	
	/// <summary>
	/// A shorter teardown than OnClose, and only when the screen is open. It re-enables the player
	/// and hides the table elements, without touching boosters or sending a command.
	/// </summary>
	public void CloseOnDead(Character c, CharacterDeadInfo di)
	{
		if (m_active)
		{
			SingletonGameObject<CursorController>.Instance.IsNeedShowCursor = false;
			m_active = false;

			CharacterHelper.Enable(CharacterManager.Instance.GetPlayer());

			m_table.HideElements();
			ActionExt.SafeInvoke( EventHideFinish, this );
		}
	}
	
	public bool IsEnabled()
	{
		return m_active;
	}

	public void DeInit ()
	{
		// Uses the same mode check as Init, so the unsubscribe matches the subscribe.
		if( GameManager.Instance.IsMPRealTimeMode() )
		{
			CharacterManager.Instance.GetPlayer().EventCharacterDead -= CloseOnDead;
		}
	}
}
