/*
 * Stores the four skill levels (health, stamina, attack, defence) of one Skills object and turns
 * each into a stat as (start + skill) × multiplier using serialized tuning values. Save and Load
 * keep the levels in an IStorage under keys made from m_prefix plus a fixed name.
 * GetSummarySkillPoints gives the points spent, which RealTimeSettings and SkillPointsChecker use
 * against their totals.
 */
using UnityEngine;

[System.Serializable]
public class Skills : IStorable
{
	#region prefixes

	private static string sm_skill_health = "skill_health";
	private static string sm_skill_stamina= "skill_stamina";
	private static string sm_skill_attack = "skill_attack";
	private static string sm_skill_defence = "skill_defence";

	/// <summary>
	/// Put in front of every key; a null prefix concatenates as empty, giving bare keys such as
	/// "skill_health".
	/// </summary>
	[SerializeField]
	private string m_prefix = null;

	#endregion

	#region Singleplayer fields
	[SerializeField]
	private int m_startHealth = 20;
	[SerializeField]
	private int m_xHealth = 50;

	[SerializeField]
	private int m_startStamina = 100;
	[SerializeField]
	private int m_xStamina = 1;

	[SerializeField]
	private int m_startAttack = 10;
	[SerializeField]
	private int m_xAttack = 1;

	[SerializeField]
	private int m_startDefence = 10;
	[SerializeField]
	private int m_xDefence = 1;
	#endregion
	
	#region private variables

	/// <summary>
	/// Points spent per skill; only these four are saved, the start and multiplier fields come from
	/// serialization.
	/// </summary>
	private int m_skillHealth;
	private int m_skillStamina;
	private int m_skillAttack;
	private int m_skillDefence;
	#endregion

	public void Save(IStorage storage)
	{
		storage.SetInt(m_prefix + sm_skill_health, m_skillHealth);
		storage.SetInt(m_prefix + sm_skill_stamina, m_skillStamina);
		storage.SetInt(m_prefix + sm_skill_attack, m_skillAttack);
		storage.SetInt(m_prefix + sm_skill_defence, m_skillDefence);

	}

	/// <summary>
	/// Keys are read with a default of 0. When the prefix is "single_" and all four come back 0,
	/// the values are read again from the unprefixed keys, the same keys a Skills with a null
	/// prefix writes.
	/// </summary>
	public void Load(IStorage storage)
	{
		m_skillHealth = storage.GetInt(m_prefix + sm_skill_health, 0);
		m_skillStamina = storage.GetInt(m_prefix + sm_skill_stamina, 0);
		m_skillAttack = storage.GetInt(m_prefix + sm_skill_attack, 0);
		m_skillDefence = storage.GetInt(m_prefix + sm_skill_defence, 0);

		if(m_prefix == "single_"
			&& 0 == m_skillHealth && 0 == m_skillStamina && 0 == m_skillAttack && 0 == m_skillDefence)
		{
			m_skillHealth = storage.GetInt(sm_skill_health, 0);
			m_skillStamina = storage.GetInt(sm_skill_stamina, 0);
			m_skillAttack = storage.GetInt(sm_skill_attack, 0);
			m_skillDefence = storage.GetInt(sm_skill_defence, 0);
		}
	}

	public void Reset()
	{
		m_skillHealth = 0;
		m_skillStamina = 0;
		m_skillAttack = 0;
		m_skillDefence = 0;
	}

	public int GetHealth()
	{
		return GetHealth(m_skillHealth);
	}
	
	/// <summary>
	/// With the defaults, 3 health points give (20 + 3) × 50 = 1150; this overload computes the
	/// stat for any level, not only the stored one.
	/// </summary>
	public int GetHealth(int skillHealth)
	{
		return (m_startHealth + skillHealth) * m_xHealth;
	}

	public int GetStartHealth()
	{
		return m_startHealth;
	}

	public int GetSkillHealth()
	{
		return m_skillHealth;
	}
	
	public int GetXHealth()
	{
		return m_xHealth;
	}
	
	/// <summary>
	/// No bounds check: a negative value lowers the level, and GetSummarySkillPoints follows it.
	/// </summary>
	public void IncHealthSkill(int value)
	{
		m_skillHealth = m_skillHealth + value;
	}
	
	public int GetStamina()
	{
		return GetStamina(m_skillStamina);
	}
	
	public int GetStamina(int skillStamina)
	{
		return (m_startStamina + skillStamina) * m_xStamina;
	}

	public int GetStartStamina()
	{
		return m_startStamina;
	}

	public int GetSkillStamina()
	{
		return m_skillStamina;
	}
	
	public int GetXStamina()
	{
		return m_xStamina;
	}

	public void IncStaminaSkill(int value)
	{
		m_skillStamina = m_skillStamina + value;
	}
	
	public int GetAttack()
	{
		return GetAttack(m_skillAttack);
	}
	
	public int GetAttack(int skillAttack)
	{
		return (m_startAttack + skillAttack) * m_xAttack;
	}

	public int GetStartAttack()
	{
		return m_startAttack;
	}

	public int GetSkillAttack()
	{
		return m_skillAttack;
	}
	
	public int GetXAttack()
	{
		return m_xAttack;
	}

	public void IncAttackSkill(int value)
	{
		m_skillAttack = m_skillAttack + value;
	}
	
	public int GetDefence()
	{
		return GetDefence(m_skillDefence);
	}
	
	public int GetDefence(int skillDefence)
	{
		return (m_startDefence + skillDefence) * m_xDefence;
	}

	public int GetStartDefence()
	{
		return m_startDefence;
	}

	public int GetSkillDefence()
	{
		return m_skillDefence;
	}
	
	public int GetXDefence()
	{
		return m_xDefence;
	}

	public void IncDefenseSkill(int value)
	{
		m_skillDefence = m_skillDefence + value;
	}
	
	/// <summary>
	/// Sum of the four spent levels only; start values and multipliers are not counted.
	/// </summary>
	public int GetSummarySkillPoints()
	{
		return m_skillAttack + m_skillDefence + m_skillHealth + m_skillStamina;
	}
	
}
