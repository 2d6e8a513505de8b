using System;
using UnityEngine;

#if MP_CLIENT
#endif

[Serializable]
public class AIRespawn : IRespawn
{
    [Serializable]
	public enum ViewType
    {
        Fat,
        Giant,
        Standard,
        Thin,
        Player
    }

    [SerializeField]
    private ViewType m_viewType = ViewType.Standard;

    [SerializeField]
    private BehaviourType m_subType;

	[SerializeField] private float m_rightWeaponDurability = 100.0f;
	[SerializeField] private float m_leftWeaponDurability = 100.0f;
	public RpgLvlParams m_rpgParams = new RpgLvlParams();
	public float m_armorDefence;
	public float m_helmetDefence;
	public float m_reaction;
	public float m_aggression;
	
	public string m_armorPath = string.Empty;
	public string m_helmetPath = string.Empty;
	public string m_leftWeaponPath = string.Empty;
	public string m_rightWeaponPath = string.Empty;
	
	public GameObject m_target;
	

    public ViewType Type
    {
        get { return m_viewType; }
        set { m_viewType = value; }
    }

    public BehaviourType SType
    {
        get { return m_subType; }
        set { m_subType = value; }
    }
	
	public float RightWeaponDurability
	{
		get { return m_rightWeaponDurability; }
		set { m_rightWeaponDurability = value; }
	}
	
	public float LeftWeaponDurability
	{
		get { return m_leftWeaponDurability; }
		set { m_leftWeaponDurability = value; }
	}

    public string ArmorPath
    {
        get { return m_armorPath; }
        set { m_armorPath = value; }
    }

    public string HelmetPath
    {
        get { return m_helmetPath; }
        set { m_helmetPath = value; }
    }	

    public Character Character { get; set; }

    public Character Respawn(string name, Vector3 position, Quaternion rotation, Vector3 scale, CharacterStateController.Status status)
    {
        if (Character != null)
            throw new ArgumentException("Character already exists");

        var angles = rotation.eulerAngles;
        angles.x = 0;
        rotation.eulerAngles = angles;
        Character = SingletonManual<CharacterManager>.Instance.CreateAI(name, Type, position, rotation);
        Character.SetScale(scale);

		Profile profile = SingletonGameObject<Profile>.Instance;

        float attack = (profile.GetSkills().GetStartAttack() + m_rpgParams.GetAttackPoints()) * profile.GetSkills().GetXAttack();
        Character.SetAttackPoints(attack);

		float defence = (profile.GetSkills().GetStartDefence() + m_rpgParams.GetDefencePoints()) * profile.GetSkills().GetXDefence();
        Character.SetDefencePoints(defence);

        Character.GetHealth().SetMaxHealth((profile.GetSkills().GetStartHealth() + m_rpgParams.GetHealthPoints()) * profile.GetSkills().GetXHealth());
        Character.GetHealth().SetCurrentHealth(Character.GetHealth().GetMaxHealth());

        Character.GetStamina().SetMaxStamina((profile.GetSkills().GetStartStamina() + m_rpgParams.GetStaminaPoints()) * profile.GetSkills().GetXStamina());
        Character.GetStamina().SetCurrentStamina(Character.GetStamina().GetMaxStamina());

        Character.SetLevel(m_rpgParams.Level);
        Character.SetLevelForShow(m_rpgParams.LevelForShow);

		var character = ((CharacterHuman)Character);
		Weapon weapon = null;
		if(m_rightWeaponPath != string.Empty)
		{
			weapon = SingletonManual<WeaponManager>.Instance.CreateWeapon(m_rightWeaponPath, Weapon.SourceType.RespawnPointAI, character);
			float durability = weapon.GetDurability();
			weapon.SetDurability(durability * RightWeaponDurability / 100.0f);
		}
		
		if(m_leftWeaponPath != string.Empty)
		{
			weapon = SingletonManual<WeaponManager>.Instance.CreateWeapon(m_leftWeaponPath, Weapon.SourceType.RespawnPointAI,character);
			float durability = weapon.GetDurability();
			weapon.SetDurability(durability * LeftWeaponDurability / 100.0f);
		}

		if(m_armorPath != string.Empty)
		{
			GameObject go = (GameObject)ResourcesProvider.LoadSync(m_armorPath, typeof(GameObject));
		    var armor = go.GetComponent<Armor>();
            armor.Defence = ArmorDefence;
			character.GetMeshController().ApplyArmor(armor, false);
		}
		
		if(m_helmetPath != string.Empty)
		{
			GameObject go = (GameObject)ResourcesProvider.LoadSync(m_helmetPath, typeof(GameObject));
			Helmet helmet = go.GetComponent<Helmet>();
            helmet.Defence = HelmetDefence;
			character.GetMeshController().ApplyHelmet(helmet);
		}

		var auto = (IController) Character.GetComponent(typeof (IController));
		auto.SetStatus(status);
        auto.SetAggression(m_aggression);
        auto.SetReaction(m_reaction);

        string prefabsAIPath = "Prefabs/AI/";
        prefabsAIPath = prefabsAIPath + Type + "/";
        prefabsAIPath = prefabsAIPath + Type + SType;

		GameObject aiModel = UnityEngine.Object.Instantiate(ResourcesProvider.LoadSync(prefabsAIPath)) as GameObject;
		aiModel.name = Type + SType.ToString();
        aiModel.transform.parent = Character.GetTransform();

        auto.SetFSM(aiModel.GetComponent<FSMHolder>());
        auto.SetBehaviourType(SType);

		Renderer[] renderers = Character.GetComponentsInChildren<Renderer>(true);
		SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(renderers);

		SkinnedMeshRenderer[] smr = Character.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		SingletonGameObject<QualityManager>.Instance.ApplySkinnedMeshRendererQuality(smr);
		
		SingletonGameObject<QualityManager>.Instance.ApplyCharacterDeleteTime(Character);
		
		foreach(var outline in Character.GetMeshController().OutlineControllers)
		{
			outline.Restart();
		}

		Target target = new Target(Character);
		SingletonGameObject<QualityManager>.Instance.CollectDynamicOutlineShader(target);

		character.GetLocomotion().StartAsyncLoadingArmingType();
		
		if(SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode() && SingletonGameObject<MultiPlayerManager>.Instance.IsClient())
		{
			//Отключенные удаленные именты визуализруются в виде статическго трупа,
			//который синхронизируется с главной версией клиента
			((CharacterStateControllerHuman)Character.GetStateController()).SetIsDoll(true);
			Character.Disable();
		}
        return Character;
    }

    public void InitAI()
    {
        if (m_target == null)
            return;

		Character target = GetTargetAsCharacter();
		if( target )
		{
            SingletonManual<Distributor>.Instance.SetTarget(Character, target);
        }
		else
		{
			Cutter cutter = GetTargetAsCutter();
			if(cutter != null && !cutter.IsBroken())
			{
                SingletonManual<Distributor>.Instance.SetTarget(Character, cutter);				
			}
			else
			{
                SingletonManual<Distributor>.Instance.FindTargetCutter(Character);				
			}
		}
    }

    private Character GetTargetAsCharacter()
    {
        var character = m_target.GetComponent<Character>();
        if (character == null)
        {
            var respawnPoint = m_target.GetComponent<RespawnPoint>();
            if (respawnPoint)
            {
                character = respawnPoint.Respawn.Character;
            }
        }
        return character;
    }

    private Cutter GetTargetAsCutter()
    {
        Cutter cutter = m_target.GetComponent<Cutter>();
        if (cutter == null)
        {
            var respRabitNode = m_target.GetComponent<RespawnCutter>();
            if (respRabitNode)
            {
                cutter = respRabitNode.m_cutter;
            }
        }
        return cutter;
    }

	public string RWeaponPath
	{
		get {
			return m_rightWeaponPath;
		}
		set {
			m_rightWeaponPath = value;
		}
	}
	public string LWeaponPath
	{
		get {
			return m_leftWeaponPath;
		}
		set {
			m_leftWeaponPath = value;
		}
	}
	public float ArmorDefence
	{
		get
		{
			return m_armorDefence;
		}
		set
		{
			m_armorDefence = value;
		}
	}
	public float HelmetDefence
	{
		get
		{			
			return m_helmetDefence;
		}
		set
		{
			m_helmetDefence = value;
		}
	}
}
