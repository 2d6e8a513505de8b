#define NOT_IG_FREE

#if !IG_FREE
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
class EquipmentMenu : FrontendPanel
{
	static Action<IFrontendButtonListener> act1 = (IFrontendButtonListener i) => i.OnButtonPressed(FrontendManager.Panels.SkillsScreen, FrontendManager.SoundType.MoveForward);
	static Action<IFrontendButtonListener> act2 = (IFrontendButtonListener i) => i.OnButtonPressed(FrontendManager.Panels.TimeshiftScreen, FrontendManager.SoundType.MoveBack);
	
	[SerializeField]
	ButtonOneStateWithText m_resetButton = new ButtonOneStateWithText();
	
	[SerializeField]
	HUDLabel m_survivalModeName = new HUDLabel();
	[SerializeField]
	HUDLabel m_gloryModeName = new HUDLabel();
	[SerializeField]
	HUDLabel m_survivalArenaName = new HUDLabel();
	[SerializeField]
	HUDLabel m_gloryArenaName = new HUDLabel();
	[SerializeField]
	HUDLabel m_stageLabel = new HUDLabel();
	[SerializeField]
	HUDLabel m_currentScore = new HUDLabel();

	[SerializeField]
	EquipmentTable m_table = new EquipmentTable();

	[SerializeField]
	ButtonOneStateWithText m_tutorialButton = new ButtonOneStateWithText();
	
	[SerializeField]
	ButtonOneStateWithText m_freeBoostersButton = new ButtonOneStateWithText();
	
	[SerializeField]
	Rect m_freeBunnerProtrusionTop = new Rect(0.0f, 0.0f, 0.8f, 0.05f);

	int m_chosedButton = -1;

    bool m_isNeedUpdateProgress = true;

	HUDLabel m_modeName = new HUDLabel();
	HUDLabel m_arenaName = new HUDLabel();

	#region -------------- helpers -----------------
	public EquipmentMenu() : base()
	{
	}
	
	public void Init(Atlas atlas, Atlas newAtlas)
	{
		base.Init(atlas);
		
		m_resetButton.Init(atlas);
		m_tutorialButton.Init(atlas);
		m_freeBoostersButton.Init(atlas);
		
		m_currentScore.Init();
		m_table.Init(atlas, this);
		m_stageLabel.Init();
		m_gloryArenaName.Init();
		m_gloryModeName.Init();
		m_survivalArenaName.Init();
		m_survivalModeName.Init();
	}

	public override void InitSelectableItems(UIJoystickProcessor processor)
	{
		base.InitSelectableItems(processor);
		m_table.InitSelectableItems(processor);
	}

	public override void DeInitSelectableItems(UIJoystickProcessor processor)
	{
		m_table.DeInitSelectableItems(processor);
		base.DeInitSelectableItems(processor);
	}

	public override List<ISelectableItem> GetSelectableItems()
	{
		List<ISelectableItem> items = base.GetSelectableItems();
		items.Add(m_resetButton);
		return items;
	}

	public override ISelectableItem GetItemForButtonStart()
	{
		return m_buttons.GetButtons()[0];
	}
    #endregion
	
	#region ---------------- interface Manager ----------------
	//---------------- interface FrontendPanel ----------------
	public override void Tick(float delta)
	{
		if(SingletonGameObject<MessageBoardManager>.Instance.IsActive())
		{
			SingletonGameObject<MessageBoardManager>.Instance.Tick();
			return;
		}

		base.Tick(delta);
		m_resetButton.Tick();
		m_table.Tick(delta);
	}

	public override void Draw()
	{
		if (!m_active)
		{
			return;
		}

		SingletonGameObject<MessageBoardManager>.Instance.Draw(true);
		
		bool buttonPressAvaiable = ((!SingletonGameObject<WaitingManager>.Instance.IsActive()) && 
		                            (!SingletonGameObject<MessageBoardManager>.Instance.IsActive()));

		if(EnumHelpers.IsSurvival(GameMode))
		{
			m_stageLabel.Draw();
			m_currentScore.Draw();
		}

		if(m_resetButton.DrawWithText() && buttonPressAvaiable)
		{
			SingletonGameObject<MessageBoardManager>.Instance.
                SetActive(
                    MessageBoardManager.Messages.TimeshiftSurvivalResetMessage,
                    0,
                    0,
                    OnReset
                );
		}

		m_table.Draw();

		int item = -1;
		item = m_buttons.Draw(true);
		if (item != -1 && (!m_isHiding) && buttonPressAvaiable)
		{
			m_chosedButton = item;
			OnButtonPressed();
		}
		
		m_joystickKeyboardHelpButton.DrawWithText();
	}
	#endregion
	
	#region ---------------- implement Manager ----------------
	void OnButtonPressed()
	{
		switch (m_chosedButton)
		{
			case 0:
				//SkillsScreen
				SingletonGameObject<Profile>.Instance.SaveAll();
				Hide();
				m_listener.CallMethod(act1);
				break;
			case 1:
				Hide();
				m_listener.CallMethod(act2);
				break;
			default:
				return;
		}
	}

	void OnReset(MessageBoardManager.Messages msg, MessageBoardManager.MessageBoardState state)
	{
		if( (msg == MessageBoardManager.Messages.TimeshiftSurvivalResetMessage) 
		 && (state == MessageBoardManager.MessageBoardState.Ok))
		{
			if(EnumHelpers.IsSurvival(GameMode))
			{
				if(SingletonGameObject<TimeShiftManager>.Instance.IsStartedAsOnline())
				{
					HTTPServer.TimeShift.ResetStage(
                        SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
                        SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
                        SingletonGameObject<TimeShiftManager>.Instance.CurSession.LevelType,
                        OnReset
                    );
					SingletonGameObject<WaitingManager>.Instance.SetActive(true);
				}
				else
				{
					TimeShiftProgress progress = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOffline;
					
					switch(SingletonGameObject<TimeShiftManager>.Instance.CurSession.LevelType)
					{
						case GameManager.LevelType.Forest:	
							progress.SurvivalArena01.CurScore = 0;
							progress.SurvivalArena01.CurCheckPoint = 0;
							break;
						case GameManager.LevelType.Desert:
							progress.SurvivalArena02.CurScore = 0;
							progress.SurvivalArena02.CurCheckPoint = 0;
							break;	
						case GameManager.LevelType.Mountain:
							progress.SurvivalArena03.CurScore = 0;
							progress.SurvivalArena03.CurCheckPoint = 0;
							break;	
						case GameManager.LevelType.City:
							progress.SurvivalArena04.CurScore = 0;
							progress.SurvivalArena04.CurCheckPoint = 0;
							break;	
						default:
							Assert.Throw("Wrong Level type :" 
						               + SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().LevelType, null);
							break;
					}
					
					SetLabels();
					m_table.OnStart(-1);
				}
			}
			else
			{
				Assert.Throw("Something wrong : reset available only in Survival, not in " + GameMode.ToString(), null);
			}
		}
	}
	#endregion
	
	#region ---------------- interface FrontendPanel ----------------
	public override void OnStart()
	{
		base.OnStart();

		GameMode = SingletonGameObject<TimeShiftManager>.Instance.GetGameMode();

		SetLabels();
		m_table.OnStart(-1);
		m_resetButton.SetVisible(EnumHelpers.IsSurvival(GameMode));

		if(IsNeedUpdateProgress)
		{
			UpdateProgress();
		}
	}

	public override void OnHidingEnd()
	{
		m_table.OnHide();
		base.OnHidingEnd();
	}

	public void UpdateProgress()
	{
		if( (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId < 0)
		 || (SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken.Length == 0))
		{
			Assert.Throw("invalid updating progress id: " + SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId
					   + " token: " + SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken, null);
			OnTimeshiftProgressUpdate(false, null);
			return;
		}
		
		HTTPServer.Multiplayer.GetProgress(
            GameManager.State.MPTimeShiftMode,
            (int)GameMode,
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerId,
            SingletonGameObject<Profile>.Instance.GetOnlineSetting().PlayerToken,
            OnTimeshiftProgressUpdate
        );
		
		SingletonGameObject<WaitingManager>.Instance.SetActive(true);
	}
	
	#endregion
	
	#region ----------- implement FrontendPanel methods ---------
	void OnTimeshiftProgressUpdate(bool isSuccess, CurrentSeasonParsingItem result)
	{
		m_table.OnHide();
		
		SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, isSuccess);

		if(isSuccess)
		{
			if(EnumHelpers.IsSurvival(GameMode))
			{
				SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOnline.SetSurvival(result);
			}
			else if(EnumHelpers.IsGlory(GameMode))
			{
				SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOnline.SetGlory(result);
			}
		}

		SetLabels();
		m_table.OnStart(-1);

		SingletonGameObject<WaitingManager>.Instance.SetActive(false);
	}
	
	void OnReset(bool isSuccess, CurrentSeasonParsingItem result)
	{
		SingletonGameObject<WaitingManager>.Instance.SetActive(false);

		SingletonGameObject<TimeShiftManager>.Instance.UpdateGameMode(GameMode, isSuccess);

		if(isSuccess)
		{
			TimeShiftProgress progress = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOnline;

			if(EnumHelpers.IsSurvival(GameMode))
			{
				switch(SingletonGameObject<TimeShiftManager>.Instance.CurSession.LevelType)
				{
					case GameManager.LevelType.Forest:
						progress.SurvivalArena01.CurScore = 0;
						progress.SurvivalArena01.CurCheckPoint = 0;
						break;
					case GameManager.LevelType.Desert:
						progress.SurvivalArena02.CurScore = 0;
						progress.SurvivalArena02.CurCheckPoint = 0;
						break;	
					case GameManager.LevelType.Mountain:
						progress.SurvivalArena03.CurScore = 0;
						progress.SurvivalArena03.CurCheckPoint = 0;
						break;	
					case GameManager.LevelType.City:
						progress.SurvivalArena04.CurScore = 0;
						progress.SurvivalArena04.CurCheckPoint = 0;
						break;	
					default:
						Assert.Throw("Wrong Level type :" 
						           + SingletonGameObject<TimeShiftManager>.Instance.GetSessionSurvival().LevelType, null);
						break;
				}

				SingletonGameObject<Profile>.Instance.GetTimeShiftSettings().ProgressOnline.SetSurvival(result);
			}
			else
			{
				Assert.Throw("Something wrong : reset available only in Survival, not in " + GameMode.ToString(), null);
			}

			SetLabels();

			m_table.OnHide();
			m_table.OnStart(-1);
		}
		else //error => retry or back
		{
			SingletonGameObject<ConnectionErrorManager>.Instance.
                ShowConnectionError(
                    () => { OnReset(MessageBoardManager.Messages.TimeshiftSurvivalResetMessage, MessageBoardManager.MessageBoardState.Ok); },
                    () =>
                    {
                        Hide();
                        m_listener.CallMethod(act2);
                    },
                    true
                );
		}
	}
	#endregion
	
	#region ---------------- helpers ----------------
	void SetLabels()
	{
		TimeShiftManager timeShiftManager = SingletonGameObject<TimeShiftManager>.Instance;
		TimeShiftSettings timeShiftSettings = SingletonGameObject<Profile>.Instance.GetTimeShiftSettings();

		int checkPointID = -1;
		int curScore = 0;

		TimeShiftProgress progress = (timeShiftManager.IsStartedAsOnline()) ? timeShiftSettings.ProgressOnline
												                            : timeShiftSettings.ProgressOffline;

		if(EnumHelpers.IsSurvival(GameMode))
		{
			switch(timeShiftManager.CurSession.LevelType)
			{
				case GameManager.LevelType.Forest:	
					checkPointID = progress.SurvivalArena01.CurCheckPoint + 1;
					curScore = progress.SurvivalArena01.CurScore;
					break;
				case GameManager.LevelType.Desert:
					checkPointID = progress.SurvivalArena02.CurCheckPoint + 1;
					curScore = progress.SurvivalArena02.CurScore;
					break;	
				case GameManager.LevelType.Mountain:
					checkPointID = progress.SurvivalArena03.CurCheckPoint + 1;
					curScore = progress.SurvivalArena03.CurScore;
					break;	
				case GameManager.LevelType.City:
					checkPointID = progress.SurvivalArena04.CurCheckPoint + 1;
					curScore = progress.SurvivalArena04.CurScore;
					break;	
				default:
					Assert.Throw("Wrong Level type :" + timeShiftManager.CurSession.LevelType, null);
					break;
			}
			
			m_stageLabel.SetText(m_stageLabel.GetID().Translate() + checkPointID, true);
			m_currentScore.SetText(m_currentScore.GetID().Translate() + curScore, true);

			m_modeName = m_survivalModeName;
			m_modeName.SetText(m_modeName.GetID().Translate() + ":", true);

			m_arenaName = m_survivalArenaName;
			m_arenaName.SetTextById(timeShiftManager.CurSession.LevelType.ToTextId());
		}
		else if(EnumHelpers.IsGlory(GameMode))
		{
			m_modeName = m_gloryModeName;
			m_modeName.SetText(m_modeName.GetID().Translate() + ":", true);

			m_arenaName = m_gloryArenaName;
			m_arenaName.SetTextById(timeShiftManager.CurSession.LevelType.ToTextId());
		}
		else
		{
			Assert.Throw("Unknown game mode: " + GameMode.ToString(), null);
		}
	}
	
	public override bool Back()
	{
	    if (base.Back())
			return true;
		return false;
	}
	#endregion

	public TimeShiftManager.GameMode GameMode { get; set; }
	public bool IsNeedUpdateProgress 
    {
        get { return m_isNeedUpdateProgress; }
        set { m_isNeedUpdateProgress = value; }
    }
}
#else
class EquipmentMenu : FrontendPanel {}
#endif
