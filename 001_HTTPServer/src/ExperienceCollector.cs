using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using Rand = UnityEngine.Random;

public class ExperienceCollector : ICharacterDiverseListener, ICrowdListener, IMultipleEventListener, IKillSessionListener, IKillBossSessionListener
{
    float m_exp;
    float m_factor;

    Experience m_experience;

    int m_countContinuousDodge;

    int m_secondsNegotiveCrowd;
    int m_crowdMoney;
    int m_gameEndMoney;
    int m_curAreaLevel;

    CharacterHuman m_character;

	bool m_isLevelPassed;
	float m_prevDodgeTime = -1.0f;

    [System.Diagnostics.Conditional("DEBUG_EXPERIENCE_COLLECTOR")]
    void Log(string who, int count)
    {
#if DEBUG_EXPERIENCE_COLLECTOR
            Debug.Log(who + ": gettin exp for " + count);
#endif
    }

    public void Init(bool isHandfight)
    {
        m_exp = 0.0f;

        m_character = SingletonManual<CharacterManager>.Instance.GetPlayer();

        m_character.GetCrowdListeners().AddListener(this);
        m_character.GetDiverseListeners().AddListener(this);
        m_character.GetMultipleEventController().AddListener(this);

		m_character.EventCharacterPunch += OnCharacterPunch;
		m_character.EventSuccessfulPlayerDodge += OnSuccessfulPlayerDodge;

        SingletonManual<CharacterManager>.Instance.EventCharacterDeath += OnCharacterDeath;

        GameManager.Instance.GetCurrentSession().AddListener(this as IKillBossSessionListener);
        GameManager.Instance.GetCurrentSession().AddListener(this as IKillSessionListener);

        GameManager.Instance.EventGameBegin += OnGameBegin;
    }

    void OnGameBegin(GameOptions options)
    {
        GameManager.Instance.EventGameBegin -= OnGameBegin;
        m_experience = Profile.Instance.GetExperience();
        m_curAreaLevel = options.GetAreaLevel();
        m_factor = m_experience.GetExpDiffArenaLevel(m_curAreaLevel);
        m_isLevelPassed = Profile.Instance.GetStoryProgress().IsLevelPassed(GameManager.Instance.GetCurrentLevel());
    }

    public void EndGame(GameEndOptions endOptions)
    {
        m_character.GetCrowdListeners().RemoveListener(this);
        m_character.GetDiverseListeners().RemoveListener(this);
        m_character.GetMultipleEventController().RemoveListener(this);

        m_character.EventCharacterPunch -= OnCharacterPunch;
        m_character.EventSuccessfulPlayerDodge -= OnSuccessfulPlayerDodge;

        SingletonManual<CharacterManager>.Instance.EventCharacterDeath -= OnCharacterDeath;

        GameManager.Instance.GetCurrentSession().RemoveListener(this as IKillBossSessionListener);
        GameManager.Instance.GetCurrentSession().RemoveListener(this as IKillSessionListener);

        if (endOptions.IsRestart() || endOptions.IsMainMenu())
        {
            return;
        }

        if (endOptions.IsDefeat() || m_isLevelPassed)
        {
            m_exp = Profile.Instance.GetExperience().GetExpDefeat();
        }
        else
        {
            int expVictory = Profile.Instance.GetExperience().GetExpVictory();
            AddAwardForStarCollector();
            float expAward = expVictory * m_factor;
            float sec = SingletonManual<CrowdManager>.Instance.GetNegotiveTime();
            m_exp += expAward;
            if (GameManager.Instance.IsHandfight() && endOptions.IsVictory())
            {
                float value = m_experience.GetXExpStartWithHandfight();
                m_exp = (int)(m_exp * value);
            }

            m_exp += GetExpForNegotiveCroud(sec);
        }

        m_exp = Math.Max(m_exp, 0);
        m_exp *= m_experience.GetGlobalExpCoeficient();
        m_exp = Profile.Instance.GetPromotions().GetExpWithPromotions(m_exp);
        GameManager.Instance.GetCurrentSession().GetStatistics()[StGeneral.Key.st_exp_sum] += (int)m_exp;
        Profile.Instance.GetExperience().AddExperience((int)m_exp);

        AddMoney(endOptions);
    }

    float GetExpForNegotiveCroud(float time)
    {
        return time * (-m_experience.GetExpDecPerSecNegative());
    }

    public void OnBribe()
    {
        AddAwardForStarCollector();
    }

    void AddAwardForStarCollector()
    {
        if (StarCollector.Instance().IsAchievedAllStars())
        {
            Profile.Instance.GetExperience().SetSkillPoints(Profile.Instance.GetExperience().GetSkillPoints() + 1);
        }
    }

    public void OnNegotiveCrowdSecondLeft()
    {
        m_secondsNegotiveCrowd++;
		if (m_secondsNegotiveCrowd % (int)SingletonManual<CrowdManager>.Instance.GetNegotiveTimeForMessage() == 0)
		{
			int exp = (int)GetExpForNegotiveCroud(1.0f);
			ShowMessage(MessageManager.MessageTypes.NegativeCrowd, exp);
		}
    }

    public void OnSuccessfulPlayerDodge(Character current, Character target)
    {
        int exp = (int)AddExperience(m_experience.GetExpCharacterDodge());
		if (m_prevDodgeTime < 0.0)
		{
			m_prevDodgeTime = Time.time;
			m_countContinuousDodge = 1;
		}
		else if (Time.time - m_prevDodgeTime <= m_experience.GetTimeBetweenDodge())
		{
			m_prevDodgeTime = Time.time;
			m_countContinuousDodge++;

			if (m_countContinuousDodge == 3)
			{
				ShowMessage(MessageManager.MessageTypes.TripleDodge, exp * 3);
				m_countContinuousDodge = 0;
				m_prevDodgeTime = -1.0f;
			}
		}
		else
		{
			m_prevDodgeTime = Time.time;
			m_countContinuousDodge = 1;
		}
    }

    public void OnTriumph(bool firstLevel, bool secondLevel, int points)
    {
        if (firstLevel)
        {
            int exp = (int)AddExperience(m_experience.GetExpTriumphLevel1());
            ShowMessage(MessageManager.MessageTypes.Glory1, exp);
        }
        else if (secondLevel)
        {
            int exp = (int)AddExperience(m_experience.GetExpTriumphLevel2());
            ShowMessage(MessageManager.MessageTypes.Glory2, exp);
        }
    }

    public void OnCutterBroken(Character character, Cutter cutter)
    {
        int exp = (int)AddExperience(m_experience.GetExpCutterKill());
		ShowMessage(MessageManager.MessageTypes.CutterDestroy, exp);
    }

    public void OnSingleKill(Character current, List<Character> targets)
    {
        if (((int)current.GetSendPunch().m_partPrecut & 1) != 0)
        {
            int exp = (int)AddExperience(m_experience.GetExpSingleKill());
            ShowSingleGoreMessage(current, exp);
        }
        else
        {
            int exp = (int)AddExperience(m_experience.GetExpSingleKill());
        }
    }

    public void OnDoubleKill(Character current, List<Character> targets)
    {
        int exp = (int)AddExperience(m_experience.GetExpDoubleKill());
    }

    public void OnTripleKill(Character current, List<Character> targets)
    {
        int exp = (int)AddExperience(m_experience.GetExpTripleKill());
    }

    public void OnSingleStun(Character current, List<Character> targets)
    {
        int exp = (int)AddExperience(m_experience.GetExpCharacterSingleStun());
    }

    public void OnDoubleStun(Character current, List<Character> targets)
    {
        int exp = (int)AddExperience(m_experience.GetExpCharacterDoubleStun());
    }

    public void OnTripleStun(Character current, List<Character> targets)
    {
        int exp = (int)AddExperience(m_experience.GetExpCharacterTripleStun());
    }

    public void OnSingleGore(Character current, List<Character> targets)
    {
        int exp = (int)AddExperience(m_experience.GetExpSingleGore());
        ShowSingleGoreMessage(current, exp);
    }

    public void OnDoubleGore(Character current, List<Character> targets)
    {
        int exp = (int)AddExperience(m_experience.GetExpDoubleGore());
        ShowMessage(MessageManager.MessageTypes.DoubleGore, exp);
	}

    public void OnTripleGore(Character current, List<Character> targets)
    {
        int exp = (int)AddExperience(m_experience.GetExpTripleGore());
        ShowMessage(MessageManager.MessageTypes.TrippleGore, exp);
    }

    public void OnKillBossDruid(int countDeath)
    {
        if (countDeath == 1)
        {
            int exp = (int)AddExperience(m_experience.GetExpKillDruid());
        }
    }

    public void OnKillBossBerserker(int countDeath)
    {
        if (countDeath == 1)
        {
            int exp = (int)AddExperience(m_experience.GetExpKillBerserker());
        }
    }

    public void OnKillBossKolhid(int countDeath)
    {
        if (countDeath == 1)
        {
            int exp = (int)AddExperience(m_experience.GetExpKillKolhid());
        }
    }

    public void OnKillBossSpicul(int countDeath)
    {
        if (countDeath == 1)
        {
            int exp = (int)AddExperience(m_experience.GetExpKillSpicul());
        }
    }

    public void OnKillLion(int killTotal)
    {
        int exp = (int)AddExperience(m_experience.GetExpKillLion());
		ShowMessage(MessageManager.MessageTypes.LionKill, exp);
    }

    public void OnCharacterPunch(Character current, Character target, Punchable.PunchInfo sendPunchInfo)
    {
        if (current != m_character)
        {
            Assert.Throw("Wrong character " + current + ". Must be " + m_character, current);
        }
        else if (current.GetComboController().GetComboCounter() == 10)
        {
            ShowMessage(MessageManager.MessageTypes.ComboPunch10, 0);
        }

    }

    public void OnKill(KillDesc killTotal)
    {
        if (GameManager.Instance.IsHandfight())
        {
            if (GameManager.Instance.GetCurrentSession().GetStatistics()[StGoodFighting.Key.st_kill_all] == 1)
            {
                ShowMessage(MessageManager.MessageTypes.BeginWithHandfight, 0);
            }
        }
    }

    float AddExperience(float exp)
    {
        exp *= m_factor;
        m_exp += exp;

        return exp;
    }

    public int GetExperience()
    {
        return (int)m_exp;
    }

    public void IncCrowdMoney(int val)
    {
        m_crowdMoney += val;
    }

    public int GetCrowdMoney()
    {
        return m_crowdMoney;
    }

    void ShowMessage(MessageManager.MessageTypes message, int exp)
    {
        MessageManager.Instance.AddMessage(message, exp);
    }

    public void ShowSingleGoreMessage(Character current, int exp)
    {
        MessageManager.MessageTypes mes;
        Punchable.PunchInfo sendInfo = current.GetSendPunch();
        if (((int)sendInfo.m_partCutoff & 1) != 0 || ((int)sendInfo.m_partHide & 1) != 0)
        {
            mes = MessageManager.MessageTypes.HeadAmputationSword;
        }
        else if (((int)sendInfo.m_partPrecut & 1) != 0)
        {
            mes = MessageManager.MessageTypes.HeadCuttingSword;
        }
        else if (((int)sendInfo.m_partCutoff & 6) != 0 || ((int)sendInfo.m_partHide & 6) != 0)
        {
            mes = MessageManager.MessageTypes.HandAmputationSword;
        }
        else if (((int)sendInfo.m_partCutoff & 24) != 0 || ((int)sendInfo.m_partHide & 24) != 0)
        {
            mes = MessageManager.MessageTypes.LegAmputationSword;
        }
        else
        {
            return;
        }

        switch (sendInfo.m_weapon.GetWeaponType())
        {
        case Weapon.Type.Mace: mes += 2; break;
		case Weapon.Type.Spear:
		case Weapon.Type.Staff: mes += 4; break;
        case Weapon.Type.Shield: mes += 3; break;
        case Weapon.Type.Sword: 
            if (current.GetWeaponRight() != null && current.GetWeaponLeft() != null &&
                current.GetWeaponRight().GetWeaponType() == Weapon.Type.Sword && 
                current.GetWeaponLeft().GetWeaponType() == Weapon.Type.Sword)
            mes += 1;
            break;
        default: return;
        }

        ShowMessage(mes, exp);
    }

    void AddMoney(GameEndOptions endOptions)
    {
        m_gameEndMoney = GetMoney();
        if (endOptions.IsVictory() && !m_isLevelPassed)
        {
            m_gameEndMoney += m_crowdMoney;
        }

        m_gameEndMoney = Math.Max(m_gameEndMoney, 0);
        m_gameEndMoney = (int)(m_gameEndMoney * m_experience.GetGlobalMoneyCoeficient());
        m_gameEndMoney = Profile.Instance.GetPromotions().GetMoneyWithPromotions(m_gameEndMoney);

        Profile.Instance.GetMoney().AddDenarius(GetGameEndMoney());
        Profile.Instance.GetMoney().AddGold(GetGameEndGold());
    }

    public int GetMoney()
    {
        float moneyExp = m_exp / m_experience.GetGoldRate();
        moneyExp *= m_experience.GetExpFactors()[m_curAreaLevel];

        return (int)moneyExp;
    }

    public int GetGameEndMoney()
    {
        return m_gameEndMoney;
    }

    public int GetGameEndGold()
    {
        return 0;
    }
    
    public void OnCharacterDeath(Character victim, CharacterDeadInfo deadInfo)
    {
        if (!deadInfo.IsCharKillEnemyByTrap(m_character))
        {
            return;
        }

        Trap trap = deadInfo.m_trap;
        switch (trap.GetTrapType())
        {
            case Trap.Type.HandsOfFate:
                {
                    int exp = (int)AddExperience(m_experience.GetExpHandsOfFateTrapKill());
                    ShowMessage(MessageManager.MessageTypes.HandOfFateKill, exp);
                    break;
                }
            case Trap.Type.StakeOfVengence:
                {
                    int exp = (int)AddExperience(m_experience.GetExpStakeTrapKill());
                    ShowMessage(MessageManager.MessageTypes.StrakeKill, exp);
                    break;
                }
            case Trap.Type.Foothold:
                {
                    int exp = (int)AddExperience(m_experience.GetExpFootholdTrapKill());
                    ShowMessage(MessageManager.MessageTypes.FootholdKill, exp);
                    break;
                }
            case Trap.Type.Vortex:
                {
                    int exp = (int)AddExperience(m_experience.GetExpVortexTrapKill());
                    ShowMessage(MessageManager.MessageTypes.VortexKill, exp);
                    break;
                }
            case Trap.Type.Fireflame:
                {
                    int exp = (int)AddExperience(m_experience.GetExpFlameTrapKill());
                    ShowMessage(MessageManager.MessageTypes.FireKill, exp);
                    break;
                }
            default:
                Assert.Throw("Unknown trap type " + trap.GetTrapType(), null);
                break;
        }
    }

    public void OnAwardDropped(Weapon dropedItem)
    {
    }

    public void OnNegotiveCrowd()
    {
    }

    public void OnKillBoss(KillBossDesc killDesc)
    {
    }

    public void OnGore(GoreDesc goreDesc)
    {
    }

    public void OnPlayerNeutralStep()
    {
    }

    public void OnPlayerStaminaUse(float percent)
    {
    }

    public void OnCutterBrokenPart(Character character, Cutter cutter)
    {
    }
}
