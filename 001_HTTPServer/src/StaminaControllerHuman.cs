using UnityEngine;

public class StaminaControllerHuman : StaminaController
{
	[SerializeField] float	m_maxStamina = 100;
	[SerializeField] float	m_curStamina = 100;	
	[SerializeField] bool	m_godMode;

	[SerializeField] public float m_minPauseBeforeRecovery;
	[SerializeField] public float m_maxPauseBeforeRecovery = 2;
	
	[SerializeField] float m_recoverySpeedTo25 = 0.01f;
	[SerializeField] float m_recoverySpeedTo50 = 0.02f;
	[SerializeField] float m_recoverySpeedTo75 = 0.03f;
	[SerializeField] float m_recoverySpeedTo100 = 0.04f;

	[SerializeField] float m_penaltyPVP = 0;	// -1 = restore dec stamina, 1 = restore inc stamina, -DecStamaSpeed -> IncStamaSpeed
	[SerializeField] float m_expensePVP = 0.1f;
	[SerializeField] float m_percentForRunAgainPVP = 20;

	float m_prevStamina = 100;
	float m_extraMaxStamina = 1;
	float m_extraRegeneration = 1;
	CharacterHuman		m_character;
	float m_lastDecrease;
	bool m_superAttack;
	bool m_soundPlaing;

	SoundController		m_sounds;

	public override void SetMaxStamina(float value)
	{
		m_maxStamina = value;
		if (m_curStamina > GetMaxStamina())
		{
			m_curStamina = GetMaxStamina();
		}
	}
	
	public override float GetMaxStamina()
	{
		return m_maxStamina;
	}


	public override void SetCurrentStamina(float value)
	{
		if (m_godMode)
		{
			return;
		}
		m_curStamina = value;
		if (m_curStamina > GetMaxStamina())
		{
			m_curStamina = GetMaxStamina();
		}
	}
	
	public override float GetCurrentStamina()
	{
		return m_curStamina;
	}
	
	public bool GetSuperAttack()
	{
		return m_superAttack;
	}

	public void SetGodMode(bool godMode)
	{
		m_godMode = godMode;
	}
	
	public bool GetGodMode()
	{
		return m_godMode;
	}

	public void DecreaseStamina(float value, bool superAttack)
	{
		if (m_godMode)
		{
			return;
		}
		m_curStamina -= value;
		if (m_curStamina < 0)
		{
			m_curStamina = 0;
		}
		m_lastDecrease = Time.time;
		if (superAttack)
		{
			m_superAttack = true;
		}
		if (m_character.IsPlayer())
		{
			m_character.GetDiverseListeners().CallMethod((ICharacterDiverseListener i) => { i.OnPlayerStaminaUse(100 * value / m_maxStamina); });
		}
	}

	public void IncreaseStamina(float value)
	{
		m_curStamina += value;
		if (m_curStamina > GetMaxStamina())
		{
			m_curStamina = GetMaxStamina();
		}
	}
	
	public float ExtraMaxStamina
	{
		set
		{
			if (value < m_extraMaxStamina)
			{
				float delta = m_extraMaxStamina - value;
				m_maxStamina -= m_maxStamina / m_extraMaxStamina * delta;
				m_curStamina -= m_curStamina / m_extraMaxStamina * delta;
			}
			else
			{
				float delta = value - m_extraMaxStamina;
				m_maxStamina += m_maxStamina / m_extraMaxStamina * delta;
				m_curStamina += m_curStamina / m_extraMaxStamina * delta;
			}

			m_extraMaxStamina = value;
		}
		
		get
		{
			
			return m_extraMaxStamina;
		}
	}

	public bool IsCanRunAgain
	{
		get
		{
			return 100 * m_curStamina/GetMaxStamina() >= m_percentForRunAgainPVP;
		}
	}

	public float ExtraRegeneration
	{
		set
		{
			m_extraRegeneration = value;
		}
		
		get
		{
			return m_extraRegeneration;
		}
	}

	public bool IsEmpty()
	{
		return GetCurrentStamina() == 0;
	}
	
	public override bool IsBreathing()
	{
		return GetCurrentStamina() <= 30;
	}


	public void Reset()
	{
		m_curStamina = GetMaxStamina();
	}
	
	public void Tick()
	{
#if MP_CLIENT
		if (SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && m_character.StateIsRun())
		{
			if (m_character.GetOpponent() != null && m_character.GetOpponent().GetCharacter() != null)
			{
				ProcessRestoreStamina(ExtraRegeneration);
			}
			else
			{
				if (m_penaltyPVP > 0)
				{
					ProcessRestoreStamina(ExtraRegeneration * m_penaltyPVP);
				}
				else
				{
					DecreaseStamina(GetMaxStamina() * Time.deltaTime * m_expensePVP * -m_penaltyPVP, false);
				}
			}
		}
		else
#endif
		{
			ProcessRestoreStamina(ExtraRegeneration);
		}

		if (m_superAttack)
		{
			if (!m_soundPlaing)
			{
				m_soundPlaing = true;
			}
		}
		else
		{
			if (m_soundPlaing)
			{
				m_sounds.FadeSound(SoundController.SoundType.superAttackStart);
				m_soundPlaing = false;
			}
		}

		if (m_prevStamina <= m_curStamina || m_curStamina == 0)
		{
			m_superAttack = false;
		}

		m_prevStamina = m_curStamina;
	}

	void ProcessRestoreStamina(float koeficient)
	{
		float pauseBeforeRecovery = m_minPauseBeforeRecovery + (m_maxPauseBeforeRecovery - m_minPauseBeforeRecovery) * (GetMaxStamina() - m_curStamina) / GetMaxStamina();
		if (pauseBeforeRecovery < Time.time - m_lastDecrease)
		{
			if (m_curStamina < 0.25 * GetMaxStamina())
			{
				IncreaseStamina(GetMaxStamina() * m_recoverySpeedTo25 * Time.deltaTime * koeficient);
			}
			else if (m_curStamina < 0.5 * GetMaxStamina())
			{
				IncreaseStamina(GetMaxStamina() * m_recoverySpeedTo50 * Time.deltaTime * koeficient);
			}
			else if (m_curStamina < 0.75 * GetMaxStamina())
			{
				IncreaseStamina(GetMaxStamina() * m_recoverySpeedTo75 * Time.deltaTime * koeficient);
			}
			else if (m_curStamina < GetMaxStamina())
			{
				IncreaseStamina(GetMaxStamina() * m_recoverySpeedTo100 * Time.deltaTime * koeficient);
			}
		}
	}

	public void Init(CharacterHuman character)
	{
		m_character = character;
		m_sounds = m_character.GetSounds();
	}
}
