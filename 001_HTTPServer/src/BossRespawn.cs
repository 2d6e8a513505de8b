/*
 * Spawns a boss character whose kind is chosen by BossType, then sets its combat stats from the
 * player profile's skills plus this spawn's level parameters. It also configures the boss's
 * controller, applies quality settings and restarts outlines. InitAI later aims the boss at
 * m_target, so Respawn must run first to fill Character.
 */
using System;
using UnityEngine;

[Serializable]
public class BossRespawn : IRespawn
{
    [Serializable]
    public enum Type
    {
        Druid,
        Kolhid,
        Berserker,
        Spiculus,
        SpiculusBare
    }

    public Type m_bossType;
	public RpgLvlParams m_rpgParams = new RpgLvlParams();
	public float m_reaction;
	public float m_aggression;
	
	public GameObject m_target;

	/// <summary>
	/// Controller taken from the spawned character in Respawn; null until then.
	/// </summary>
	private IController m_boss;
	

	public Type BossType
    {
        get { return m_bossType; }
        set { m_bossType = value; }
    }
	
	/// <summary>
	/// Armor and helmet values are fixed for bosses: getters return 0 or an empty string, and
	/// setters discard what is assigned.
	/// </summary>
	public float ArmorDefence
	{
		get
		{
			return 0;
		}
		set
		{
			
		}
	}

	public float HelmetDefence
	{
		get
		{			
			return 0;
		}
		set
		{
			
		}
	}
	
	public string ArmorPath
	{
		get
		{
			return string.Empty;
		}
		set
		{
			
		}
	}
	    
	public string HelmetPath
	{
		get
		{
			return string.Empty;
		}
		set
		{
			
		}
	}		

    public Character Character { get; set; }

    public Character Respawn(string name, Vector3 position, Quaternion rotation, Vector3 scale, CharacterStateController.Status status)
    {
        // Only pitch (x) is zeroed, so yaw and roll from the spawn rotation are kept.
        var angles = rotation.eulerAngles;
        angles.x = 0;
        rotation.eulerAngles = angles;

        position.y += 0.3f;
        // The prefab name is built from the enum's name, e.g. Druid gives "CharacterAIBossDruid".
        Character = SingletonManual<CharacterManager>.Instance.CreateCharacter(name, "CharacterAIBoss" + BossType,
                                                  position, rotation);

		Profile profile = SingletonGameObject<Profile>.Instance;

        // Each stat is (profile start value + level points) times the profile multiplier, e.g. (10
        // + 5) * 1.5 = 22.5.
        float attack = (profile.GetSkills().GetStartAttack() + m_rpgParams.GetAttackPoints()) * profile.GetSkills().GetXAttack();
        Character.SetAttackPoints(attack);

		float defence = (profile.GetSkills().GetStartDefence() + m_rpgParams.GetDefencePoints()) * profile.GetSkills().GetXDefence();
        Character.SetDefencePoints(defence);

        Character.GetHealth().SetMaxHealth((profile.GetSkills().GetStartHealth() + m_rpgParams.GetHealthPoints()) * profile.GetSkills().GetXHealth());
        // This must follow SetMaxHealth, because it copies the maximum just set so the boss starts
        // at full health.
        Character.GetHealth().SetCurrentHealth(Character.GetHealth().GetMaxHealth());

        Character.GetStamina().SetMaxStamina((profile.GetSkills().GetStartStamina() + m_rpgParams.GetStaminaPoints()) * profile.GetSkills().GetXStamina());
        Character.GetStamina().SetCurrentStamina(Character.GetStamina().GetMaxStamina());

        Character.SetLevel(m_rpgParams.Level);
        Character.SetLevelForShow(m_rpgParams.LevelForShow);

		m_boss = (IController)Character.GetComponent(typeof(IController));
        m_boss.SetStatus(status);
        m_boss.SetAggression(m_aggression);
        m_boss.SetReaction(m_reaction);

		Renderer[] renderers = Character.GetComponentsInChildren<Renderer>(true);
		SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(renderers);

		SkinnedMeshRenderer[] smr = Character.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		SingletonGameObject<QualityManager>.Instance.ApplySkinnedMeshRendererQuality(smr);
		
		foreach(var outline in Character.GetMeshController().OutlineControllers)
		{
			outline.Restart();
		}

		Target target = new Target(Character);
		SingletonGameObject<QualityManager>.Instance.CollectDynamicOutlineShader(target);

        return Character;
    }

    public void InitAI()
    {
        // Passes the resolved target even when it is null.
        if (m_target != null)
            SingletonManual<Distributor>.Instance.SetTarget(Character, GetTargetAsCharacter());
    }

    /// <summary>
    /// Uses a Character on m_target, else the Character spawned by a RespawnPoint on it, else null.
    /// </summary>
    private Character GetTargetAsCharacter()
    {
        var character = m_target.GetComponent<Character>();
        if (character == null)
        {
            var spawnpoint = m_target.GetComponent<RespawnPoint>();
            if (spawnpoint)
            {
                character = spawnpoint.Respawn.Character;
            }
        }
        return character;
    }
}
