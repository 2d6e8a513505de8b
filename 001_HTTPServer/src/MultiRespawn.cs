/*
 * Runs one reusable spawn slot for AI characters. SetCharacterParams stores what to build and
 * marks the parameters valid. LoadCharacterAssetsOnly builds and equips the character, and caches
 * it so it can be preloaded. Respawn takes that character, subscribes to its death and starts the
 * entry animation and the move-to-point action. TickActions is called repeatedly: once
 * move-to-point finishes it starts change-to-normal, and when both have finished, or the character
 * dies, the slot is reset and its state actions reinitialised so IsAvalible can report true again.
 */
#define MP_CLIENT

using System;
using UnityEngine;

[Serializable]
public class MultiRespawn : IRespawn
{
	public Action<Character, MultiRespawn> EventCharacterSpawned;
	public Action<MultiRespawn> EventCharacterParametersSeted;

	/// <summary>
	/// Values are distinct bits so several types can be combined in one mask and tested with a
	/// bitwise AND.
	/// </summary>
	public enum SpawnTypes
	{
		None = 0,
		Fat = 1,
		Giant = 2,
		Standard = 4,
		Thin = 8,
	}

	[SerializeField]
	public SpawnTypes m_allowedSpawnTypes = SpawnTypes.Fat | SpawnTypes.Giant | SpawnTypes.Standard | SpawnTypes.Thin;
	[SerializeField]
	private ChangeStateAction m_moveToPointAction;
	[SerializeField]
	private ChangeStateAction m_changeToNormalAction;
	[SerializeField]
	private AnimationAction m_animationAction;

	[SerializeField]
	private bool m_isAvalibleOnInit = true;

    private AIRespawn.ViewType m_viewType = AIRespawn.ViewType.Standard;
    private float m_scale = 0;
    private RpgLvlParams m_rpgParams = new RpgLvlParams();
    private float m_reaction = 0;
    private float m_aggression = 0;

    private BehaviourType m_subType = BehaviourType.Survival;

	/// <summary>
	/// Appended to each created character's name and reset only by InitAI; the third build with
	/// name "A" is called "A3", or "Friendly_A3" for the friendly subtype.
	/// </summary>
	private int m_generatedCharactersCount = 0;
	/// <summary>
	/// Holds a built character until Respawn takes it over as Character, so a preload followed by
	/// Respawn creates only one character.
	/// </summary>
	private Character m_loadedCharacter = null;

    #region Debug
	/// <summary>
	/// Because of the Conditional attribute, calls to Log are compiled out unless
	/// DEBUG_MULTI_RESPAWN is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_MULTI_RESPAWN")]
	private void Log(string msg)
	{
	}
	#endregion

	#region Respawn

	public void InitAI()
	{
		ResetMultiSpawnCharacter();

		m_generatedCharactersCount = 0;
	}

	/// <summary>
	/// Unsubscribes from the death event before dropping the reference, so a released character's
	/// later death cannot reset this slot again.
	/// </summary>
	public void ResetMultiSpawnCharacter()
	{
		if (Character != null)
		{
			Character.EventCharacterDead -= OnCharacterDead;
		}

		Character = null;

		IsParametersValid = false;
	}

	void ReInitStateActions()
	{
		m_moveToPointAction.ReInit();
		m_changeToNormalAction.ReInit();
	}

	/// <summary>
	/// The slot is free only when no character is active, the start animation is not running, no
	/// parameters are pending and no preloaded character is waiting.
	/// </summary>
	public bool IsAvalible()
	{
		if (Character != null)
		{
			return false;
		}

		if (m_animationAction.IsStarted() == true)
		{
			return false;
		}

		if (IsParametersValid == true)
		{
			return false;
		}

		if (IsCharacterAssetsLoaded == true)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Maps a view type to its flag in m_allowedSpawnTypes; any view type not listed returns false.
	/// </summary>
	public bool IsCompatibleCharacterType(AIRespawn.ViewType aiType)
	{
		switch (aiType)
		{
			case AIRespawn.ViewType.Fat:
				return (m_allowedSpawnTypes & SpawnTypes.Fat) != 0;
			case AIRespawn.ViewType.Giant:
				return (m_allowedSpawnTypes & SpawnTypes.Giant) != 0;
			case AIRespawn.ViewType.Thin:
				return (m_allowedSpawnTypes & SpawnTypes.Thin) != 0;
			case AIRespawn.ViewType.Standard:
				return (m_allowedSpawnTypes & SpawnTypes.Standard) != 0;
		}

		return false;
	}

	public void InitActions()
	{
		m_animationAction.Init();
		m_moveToPointAction.Init();
		m_changeToNormalAction.Init();
	}

	/// <summary>
	/// A death frees the slot immediately, even if the move or change-to-normal actions have not
	/// finished.
	/// </summary>
	void OnCharacterDead(Character ch, CharacterDeadInfo info)
	{
		ResetMultiSpawnCharacter();
		ReInitStateActions();
	}

	/// <summary>
	/// The animation runs whether or not a character exists and is reinitialised when it finishes.
	/// Then, for example, with move finished and change-to-normal not finished, change-to-normal is
	/// started; on a later tick when both are finished the slot is reset.
	/// </summary>
	public void TickActions()
	{
		if (m_animationAction.IsStarted() == true)
		{
			m_animationAction.Update();

			if (m_animationAction.m_finished == true)
			{
				m_animationAction.ReInit();
			}
		}

		if (Character == null)
		{
			return;
		}

		if (m_changeToNormalAction.m_finished == true && m_moveToPointAction.m_finished == true)
		{
			ResetMultiSpawnCharacter();
			ReInitStateActions();
			return;
		}

		if (m_moveToPointAction.m_finished == true && m_changeToNormalAction.m_finished == false)
		{
			m_changeToNormalAction.StartAction();
		}

		if (m_moveToPointAction.m_finished == false)
		{
			m_moveToPointAction.Update();
		}
	}

	public Character Character { get; set; }

	/// <summary>
	/// Requires that no character is active; the status argument is not read here, because
	/// LoadCharacterAssetsOnly always sets the controller to Idle.
	/// </summary>
	public Character Respawn(string name, Vector3 position, Quaternion rotation, Vector3 scale, CharacterStateController.Status status)
	{
		if (Character != null)
		{
			Assert.Throw("Character not null!!! Must Call SetCharacterParams before use MultiRespawn!");
			return null;
		}

		// Returns the preloaded character if there is one; clearing the cache afterwards makes the
		// next load build a new character.
		Character = LoadCharacterAssetsOnly(name, position, rotation);
		m_loadedCharacter = null;

		// The cast assumes every character created by CharacterManager here is a CharacterHuman;
		// anything else throws InvalidCastException.
		CharacterHuman human = (CharacterHuman)Character;

		human.GetLocomotion().StartAsyncLoadingArmingType();
		human.EventCharacterDead += OnCharacterDead;

		m_animationAction.StartAction();
		m_moveToPointAction.StartAction();

		if (EventCharacterSpawned != null)
			EventCharacterSpawned(Character, this);

		return Character;
	}

	public Character LoadCharacterAssetsOnly(string name, Vector3 position, Quaternion rotation)
	{
		if (m_loadedCharacter != null)
		{
			return m_loadedCharacter;
		}

		m_generatedCharactersCount++;

		// Zeroes the pitch and keeps yaw and roll, so a tilted spawn rotation does not tip the
		// character.
		var euler = rotation.eulerAngles;
		euler.x = 0f;
		rotation.eulerAngles = euler;

		if (SubType == BehaviourType.Friendly)
			m_loadedCharacter = SingletonManual<CharacterManager>.Instance.CreateFriendlyAI("Friendly_" + name + m_generatedCharactersCount, Type, position, rotation);
		else
			m_loadedCharacter = SingletonManual<CharacterManager>.Instance.CreateAI(name + m_generatedCharactersCount, Type, position, rotation);
		m_loadedCharacter.SetScale(new Vector3(m_scale, m_scale, m_scale));

		Profile profile = SingletonGameObject<Profile>.Instance;
		// Each stat is (profile start value + RPG points) × profile multiplier; for example start
		// 10, RPG points 5 and multiplier 2 give 30.
		float attack = (profile.GetSkills().GetStartAttack() + m_rpgParams.GetAttackPoints()) * profile.GetSkills().GetXAttack();
		m_loadedCharacter.SetAttackPoints(attack);
		float defence = (profile.GetSkills().GetStartDefence() + m_rpgParams.GetDefencePoints()) * profile.GetSkills().GetXDefence();
		m_loadedCharacter.SetDefencePoints(defence);
		m_loadedCharacter.GetHealth().SetMaxHealth((profile.GetSkills().GetStartHealth() + m_rpgParams.GetHealthPoints()) * profile.GetSkills().GetXHealth());
		// Health and stamina start full, at their newly set maximums.
		m_loadedCharacter.GetHealth().SetCurrentHealth(m_loadedCharacter.GetHealth().GetMaxHealth());
		m_loadedCharacter.GetStamina().SetMaxStamina((profile.GetSkills().GetStartStamina() + m_rpgParams.GetStaminaPoints()) * profile.GetSkills().GetXStamina());
		m_loadedCharacter.GetStamina().SetCurrentStamina(m_loadedCharacter.GetStamina().GetMaxStamina());
		m_loadedCharacter.SetLevel(m_rpgParams.Level);
		m_loadedCharacter.SetLevelForShow(m_rpgParams.LevelForShow);
		CharacterHuman human = (CharacterHuman)m_loadedCharacter;

		Weapon weaponR = null;
		// An empty path means no weapon in that hand. Durability is divided by 100, so 80 becomes
		// 0.8.
		if (RWeaponPath != string.Empty)
		{
			weaponR = SingletonManual<WeaponManager>.Instance.CreateWeapon(RWeaponPath, Weapon.SourceType.RespawnPointAI, human);

			float damage = weaponR.GetDurability();
			weaponR.SetDurability(damage / 100f);
		}

		Weapon weaponL = null;
		if (LWeaponPath != string.Empty)
		{
			weaponL = SingletonManual<WeaponManager>.Instance.CreateWeapon(LWeaponPath, Weapon.SourceType.RespawnPointAI, human);

			float damage = weaponL.GetDurability();
			weaponL.SetDurability(damage / 100f);
		}

		if (ArmorPath != string.Empty)
		{
			// Defence comes from the matching shop item when one exists, otherwise from
			// ArmorDefence. It is written to the Armor component on the loaded prefab before that
			// armor is applied.
			GameObject prefab = (GameObject)ResourcesProvider.LoadSync(ArmorPath, typeof(GameObject));
			Armor armor = prefab.GetComponent<Armor>();
			var shopItem = Singleton<ShopManager>.Instance.GetItemByPrefabPath(ArmorPath) as ShopItemArmor;
			if (shopItem != null)
			{
				armor.Defence = shopItem.m_defence;
			}
			else
			{
				armor.Defence = ArmorDefence;
			}

			human.GetMeshController().ApplyArmor(armor, false);
		}

		// Same lookup as for the armor: shop item defence if found, else HelmetDefence.
		if (HelmetPath != string.Empty)
		{
			GameObject prefab = (GameObject)ResourcesProvider.LoadSync(HelmetPath, typeof(GameObject));
			Helmet helmet = prefab.GetComponent<Helmet>();
			var shopItem = Singleton<ShopManager>.Instance.GetItemByPrefabPath(HelmetPath) as ShopItemHelmet;
			if (shopItem != null)
			{
				helmet.Defence = shopItem.m_defence;
			}
			else
			{
				helmet.Defence = HelmetDefence;
			}

			human.GetMeshController().ApplyHelmet(helmet);
		}

		IController controller = (IController)m_loadedCharacter.GetComponent(typeof(IController));
		controller.SetStatus(CharacterStateController.Status.Idle);
		controller.SetAggression(m_aggression);
		controller.SetReaction(m_reaction);

		// Builds the FSM prefab path from the enum names; Type Fat with SubType Survival gives
		// "Prefabs/AI/Fat/FatSurvival".
		string prefabPath = "Prefabs/AI/";
		prefabPath += Type + "/";
		prefabPath += Type + SubType.ToString();

		GameObject fsm = GameObject.Instantiate(ResourcesProvider.LoadSync(prefabPath)) as GameObject;
		fsm.name = Type.ToString() + SubType.ToString();
		// Parenting the FSM object to the character keeps it attached to that character.
		fsm.transform.parent = m_loadedCharacter.GetTransform();
		controller.SetFSM(fsm.GetComponent<FSMHolder>());
		controller.SetBehaviourType(SubType);

		// Only Survival characters are given the player as their target.
		if (SubType == BehaviourType.Survival)
			SingletonManual<Distributor>.Instance.SetTarget(m_loadedCharacter, SingletonManual<CharacterManager>.Instance.GetPlayer());

		SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(m_loadedCharacter.GetComponentsInChildren<Renderer>(true));
		SingletonGameObject<QualityManager>.Instance.ApplySkinnedMeshRendererQuality(m_loadedCharacter.GetComponentsInChildren<SkinnedMeshRenderer>(true));
		SingletonGameObject<QualityManager>.Instance.ApplyCharacterDeleteTime(m_loadedCharacter);

		foreach (OutlineAnimationController oac in m_loadedCharacter.GetMeshController().OutlineControllers)
		{
			oac.Restart();
		}

		// Registers the new character's outline with the quality manager after its outline
		// animations have been restarted.
		Target target = new Target(m_loadedCharacter);
		SingletonGameObject<QualityManager>.Instance.CollectDynamicOutlineShader(target);

		return m_loadedCharacter;
	}

	/// <summary>
	/// Must be called before Respawn. It clears Character, copies the appearance, equipment and
	/// behaviour settings, then sets IsParametersValid and notifies EventCharacterParametersSeted
	/// listeners.
	/// </summary>
	public void SetCharacterParams(SurvivalCharacterAsset characterParams, SurvivalWeaponAsset weaponsParams, BehaviourType subType)
	{
		Character = null;
		Type = characterParams.Type;
		SubType = subType;
		m_scale = characterParams.CharacterScale;
		m_rpgParams = characterParams.RPGParams;

		RWeaponPath = weaponsParams.RWeaponPath;
		LWeaponPath = weaponsParams.LWeaponPath;
		ArmorPath = characterParams.ArmorPath;
		ArmorDefence = characterParams.ArmorDefence;
		HelmetPath = characterParams.HelmetPath;
		HelmetDefence = characterParams.HelmetDefence;
		m_aggression = characterParams.Aggression;
		m_reaction = characterParams.Reaction;

		IsParametersValid = true;

		ActionExt.SafeInvoke(EventCharacterParametersSeted, this);
	}

	#endregion

	#region Properties

	public bool IsAvalibleOnInit
	{
		get { return m_isAvalibleOnInit; }
		set { m_isAvalibleOnInit = value; }
	}

	/// <summary>
	/// True between a preload by LoadCharacterAssetsOnly and the Respawn that consumes it.
	/// </summary>
	public bool IsCharacterAssetsLoaded
	{
		get { return m_loadedCharacter != null; }
	}

	/// <summary>
	/// Set by SetCharacterParams and cleared by ResetMultiSpawnCharacter; while true the slot is
	/// not available.
	/// </summary>
	public bool IsParametersValid { get; private set; }

	public string RWeaponPath { get; set; }
	public string LWeaponPath { get; set; }
	public float ArmorDefence { get; set; }
	public float HelmetDefence { get; set; }
	public AIRespawn.ViewType Type
	{
		get { return m_viewType; }
		set { m_viewType = value; }
	}

	public BehaviourType SubType
	{
		get { return m_subType; }
		private set { m_subType = value; }
	}

	public string ArmorPath { get; set; }
	public string HelmetPath { get; set; }

	public RpgLvlParams RpgParams
	{
		get { return m_rpgParams; }
		set { m_rpgParams = value; }
	}

	public ChangeStateAction MoveToPointAction
	{
		get { return m_moveToPointAction; }
	}

	public ChangeStateAction ChangeToNormalAction
	{
		get { return m_changeToNormalAction; }
	}

	public AnimationAction StartAnimationAction
	{
		get { return m_animationAction; }
	}
	#endregion
}
