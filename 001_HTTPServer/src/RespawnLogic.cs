using UnityEngine;
using System;
using LORROTEC.MultiplayerCommands;

// An older copy of IRespawn; the fuller one, which every respawn class implements, is IRespawn.cs.
#if false
public interface IRespawn
{
	Character Character { get; set; }

	Character Respawn(string name, Vector3 position, Quaternion rotation, Vector3 scale, CharacterStateController.Status status);

#if MP_CLIENT
	void InitAI();
#endif
}
#endif

//-------------------------------------------
// LionRespawn
//-------------------------------------------
[Serializable]
public class LionRespawn : IRespawn
{
	public bool m_neutral = false;
	public float m_reaction;
	public float m_aggression;
	public GameObject m_target;

	private IController m_lion;

	public RpgLvlParams m_rpgParams = new RpgLvlParams();

	public Character Respawn(string name, Vector3 position, Quaternion rotation, Vector3 scale, CharacterStateController.Status status)
	{
		Vector3 angles = rotation.eulerAngles;
		angles.x = 0;
		rotation.eulerAngles = angles;

		Character = SingletonManual<CharacterManager>.Instance.CreateCharacter(name, "CharacterAILion", position, rotation);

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

		m_lion = (IController)Character.GetComponent(typeof(IController));

		m_lion.SetStatus(status);

		if (m_neutral)
		{
			Character.gameObject.layer = LayerMask.NameToLayer("Default");
			m_lion.SetAggression(0);
			m_lion.SetReaction(0);
		}
		else
		{
			m_lion.SetAggression(m_aggression);
			m_lion.SetReaction(m_reaction);
		}

		SingletonGameObject<QualityManager>.Instance.ApplyDynamicHighMaterialQuality(Character.GetComponentsInChildren<Renderer>(true));
		SingletonGameObject<QualityManager>.Instance.ApplySkinnedMeshRendererQuality(Character.GetComponentsInChildren<SkinnedMeshRenderer>(true));
		SingletonGameObject<QualityManager>.Instance.ApplyCharacterDeleteTime(Character);

		foreach (var animationController in Character.GetMeshController().OutlineControllers)
		{
			animationController.Restart();
		}

		Target target = new Target(Character);
		SingletonGameObject<QualityManager>.Instance.CollectDynamicOutlineShader(target);

		return Character;
	}

	public void InitAI()
	{
		if (m_target != null)
		{
			m_lion.SetTarget(GetTargetAsCharacter());
		}
	}

	private Character GetTargetAsCharacter()
	{
		Character character = m_target.GetComponent<Character>();

		if (character == null)
		{
			RespawnPoint respawnPoint = m_target.GetComponent<RespawnPoint>();
			if (respawnPoint)
			{
				character = respawnPoint.Respawn.Character;
			}
		}

		return character;
	}

    public float ArmorDefence
    {
        set { }
        get
        {
            return 0;
        }
    }

    public float HelmetDefence
    {
        set { }
        get
        {
            return 0;
        }
    }

    public string ArmorPath
    {
        set { }
        get
        {
            return string.Empty;
        }
    }

    public string HelmetPath
    {
        set { }
        get
        {
            return string.Empty;
        }
    }

	public Character Character
	{
		get;
		set;
	}
}

//-------------------------------------------
// MPRespawn
//-------------------------------------------

[Serializable]
public class MPRespawn : IRespawn
{
	[SerializeField]
	private ChangeStateAction m_moveToPointAction;

	[SerializeField]
	private AnimationAction m_gateAnimationAction;

	[SerializeField]
	private AnimationAction m_cameraAnimationAction;

	[SerializeField]
	private ChangeCameraAction m_changeCameraAction;

	[SerializeField]
	private bool m_forceCameraRestore = false;

	private bool m_respawnOnStartGameOnClient = false;

	public static Vector3 StartPosition = Vector3.zero; // стартовая позиция для респавна

	public event Action<MPRespawn> EventMPEndActions;

#if MP_SERVER || MP_CLIENT

	public static CharacterHuman PrepareEmptyLocalPlayer()
	{
		CharacterHuman character = SingletonManual<CharacterManager>.Instance.CreatePlayer("Player", StartPosition, Quaternion.identity);
		character.GetStateController().SetStatus(CharacterStateController.Status.Idle);
		character.GetLocomotion().GetCharacterController().enabled = false;

		SingletonGameObject<QualityManager>.Instance.ApplySkinnedMeshRendererQuality(character.GetComponentsInChildren<SkinnedMeshRenderer>(true));
		return character;
	}

	public static CharacterHuman PrepareEmptyProxyPlayer()
	{
		CharacterHuman character = SingletonManual<CharacterManager>.Instance.CreateMP("MP", StartPosition, Quaternion.identity);
		character.GetStateController().SetStatus(CharacterStateController.Status.Idle);
		character.GetLocomotion().GetCharacterController().enabled = false;

		SingletonGameObject<QualityManager>.Instance.ApplySkinnedMeshRendererQuality(character.GetComponentsInChildren<SkinnedMeshRenderer>(true));
		return character;
	}

#endif

	public void Tick()
	{
		if (Character == null)
		{
			return;
		}

		m_gateAnimationAction.Update();
		m_moveToPointAction.Update();
		if (m_moveToPointAction.m_finished)
		{
			SetIdleState();
			FinishActions();
		}
	}

	public Character Character
	{
		get;
		set;
	}

	public Character Respawn(string name, Vector3 position, Quaternion rotation, Vector3 scale, CharacterStateController.Status status)
	{
		if (Character == null)
		{
			return null;
		}

		Character.GetLocomotion().GetCharacterController().enabled = true;

		Vector3 angles = rotation.eulerAngles;
		angles.x = 0;
		angles.z = 0;
		rotation.eulerAngles = angles;

		CharacterHuman character = (CharacterHuman)Character;

#if MP_CLIENT
		CharacterHelper.Enable(character);
#endif

		character.SetPosition(position);
		character.SetRotation(rotation, false);
		character.SetTargetDir(character.GetDirection(), true);

		ApplyData(character);

		SetIdleState();

		foreach (var animationController in Character.GetMeshController().OutlineControllers)
		{
			animationController.Restart();
		}

		Target target = new Target(Character);
		SingletonGameObject<QualityManager>.Instance.CollectDynamicOutlineShader(target);
		character.GetLocomotion().StartAsyncLoadingArmingType();

		return Character;
	}

	public void SetNormalState()
	{
		Character.GetStateController().SetStatus(CharacterStateController.Status.Normal);
		Character.GetStateController().SetMovePoint(null);
	}

	public void SetIdleState()
	{
		Character.GetStateController().SetStatus(CharacterStateController.Status.Idle);
		Character.GetStateController().SetMovePoint(null);
	}

    private void ApplyData(CharacterHuman character)
	{
		RealTimeSettings realTimeSettings = SingletonGameObject<Profile>.Instance.GetRealTimeSettings();
#if MP_CLIENT || MP_SERVER
		Character.SetAttackPoints(realTimeSettings.Skills.GetAttack(RespawnData.m_skillAttack));
		Character.SetDefencePoints(realTimeSettings.Skills.GetDefence(RespawnData.m_skillDefence));
		Character.GetHealth().SetMaxHealth(realTimeSettings.Skills.GetHealth(RespawnData.m_skillHealth));		
		
		if(RespawnOnStartGameOnClient)
		{
			if(RespawnData.m_currentHealth != 0) Character.GetHealth().SetCurrentHealth(RespawnData.m_currentHealth);
			RespawnOnStartGameOnClient = false;
		}else
		{
			Character.GetHealth().SetCurrentHealth(Character.GetHealth().GetMaxHealth());
		}
		Character.GetStamina().SetMaxStamina(realTimeSettings.Skills.GetStamina(RespawnData.m_skillStamina));
		Character.GetStamina().SetCurrentStamina(Character.GetStamina().GetMaxStamina());
#endif
		SingletonManual<BoosterManager>.Instance.LoadCurrentBoosters(Character as CharacterHuman);
		if (NeedEquip)
		{
			// Respawn doesn't contain Handfight
			// Add handfight manually if we don't have one
			if (character.GetHandfight() == null)
			{
				var respawnHandfight = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Handfight", Weapon.SourceType.Native) as WeaponHandfight;
				respawnHandfight.Attach(character);
				character.SetHandfight(respawnHandfight);
				// Don't use DetectWeaponUID cause we don't need to add deltas
				// Handfight UID mustn't mismatch on server and client
				respawnHandfight.WeaponUID = StartWeaponUID;
			}

			StartWeaponUID++;
			ShopItemWeapon buyableItem = Singleton<ShopManager>.Instance.GetItemById<ShopItemWeapon>(RespawnData.m_firstWeaponID);
			if (buyableItem != null)
				buyableItem.Buy(character);

			if (RespawnData.m_secondWeaponID != -1)
			{
				ShopItem buyableItem2nd = Singleton<ShopManager>.Instance.GetItemById<ShopItem>(RespawnData.m_secondWeaponID);
				if (buyableItem2nd != null)
					buyableItem2nd.Buy(character);
			}

			if (character.GetWeaponRight()!=null)
				character.GetWeaponRight().WeaponUID = StartWeaponUID;
			StartWeaponUID++;

			if (character.GetWeaponLeft()!=null)
				character.GetWeaponLeft().WeaponUID = StartWeaponUID;
			StartWeaponUID = 0;
		}
		else
		{
			NeedEquip = true;
		}
		ShopItemArmorSet buyableArmor = Singleton<ShopManager>.Instance.GetItemById<ShopItemArmorSet>(RespawnData.m_armorSetID);
		if(buyableArmor == null)
		{
			var armorItems = Singleton<ShopManager>.Instance.GetItems<ShopItemArmorSet>();
			buyableArmor = armorItems[0];
		}
		buyableArmor.Buy(character);

		ShopItemArmor armor = Singleton<ShopManager>.Instance.GetItemById<ShopItemArmor>(buyableArmor.ArmorItemID);
		ShopItemHelmet helmet = Singleton<ShopManager>.Instance.GetItemById<ShopItemHelmet>(buyableArmor.HelmetItemID);

		ArmorPath = armor.m_prefabName;
		HelmetPath = helmet.m_prefabName;
	}

	public void StartActions()
	{
		Character.SetHitImmune(true);
		m_moveToPointAction.m_targetCharacter = Character.gameObject;

		if (Character.IsPlayer())
		{
			Camera gateCamera = SingletonManual<CameraManager>.Instance.GetCamera("CameraMPSpectator");
			gateCamera.transform.parent.animation.Stop();

			SingletonManual<HudManager>.Instance.SetComboCounter(false);
			SingletonManual<HudManager>.Instance.SetHealth(false);
			SingletonManual<HudManager>.Instance.SetHealthEffects(false);
			SingletonManual<HudManager>.Instance.SetMenuButton(true);
			SingletonManual<HudManager>.Instance.SetRunButton(false);
			SingletonManual<HudManager>.Instance.SetTipButtons(false);
			SingletonManual<HudManager>.Instance.SetEnemyHealth(false);

			SingletonManual<HudManager>.Instance.SetHudMultiplayerEnabled(false);
			SingletonManual<HudManager>.Instance.MainButton.SetVisible(false);

			m_changeCameraAction.StartAction();

			if (m_cameraAnimationAction.Animation != null)
			{
				m_cameraAnimationAction.StartAction();
			}
		}

		m_gateAnimationAction.StartAction();
		m_moveToPointAction.StartAction();
	}

	public void FinishActions(bool mpForce = false)
	{
		if (!mpForce)
		{
			EventMPEndActions.SafeInvoke(this);
		}
		else
		{
			SetNormalState();

			if (Character.IsPlayer())
			{
				SingletonManual<CameraManager>.Instance.SetCamera("CameraNeutral", ForceCameraRestore);

				SingletonManual<HudManager>.Instance.SetComboCounter(true);
				SingletonManual<HudManager>.Instance.SetHealth(true);
				SingletonManual<HudManager>.Instance.SetHealthEffects(true);
				SingletonManual<HudManager>.Instance.SetMenuButton(true);
				SingletonManual<HudManager>.Instance.SetRunButton(true);
				SingletonManual<HudManager>.Instance.SetTipButtons(true);
				SingletonManual<HudManager>.Instance.SetEnemyHealth(true);

				SingletonManual<HudManager>.Instance.SetHudMultiplayerEnabled(true);
				SingletonManual<HudManager>.Instance.MainButton.SetVisible(true);
				SingletonManual<HudManager>.Instance.m_staminaBar.SetStartStamina();
				SingletonManual<HudManager>.Instance.HUDMultiPlayerElement.SetShowBoostersEnabled(true);
			}

			Character.SetHitImmune(false);
			MultiPlayerSessionBase session = SingletonGameObject<MultiPlayerManager>.Instance.GetCurSession();

			PlayerInfo player = session.GetPlayerInfo(this.Character as CharacterHuman);
			RespawnData data = session.GetLobby().GetRespawnData(player.Id);
			data.m_respawnPointIndex = 255;
			session.GetLobby().SetRespawnData(player.Id, data);

			CapsuleCollider targetCollider = Character.GetComponent<CapsuleCollider>();
			if(targetCollider)
			{
				UnityEngine.Object.Destroy(targetCollider);
			}
			CharacterCollision targetCollision = Character.GetComponent<CharacterCollision>();
			if(targetCollision)
			{
				UnityEngine.Object.Destroy(targetCollision);
			}
			
			Character = null;
			ReInitStateActions();
		}
	}

	private void ReInitStateActions()
	{
		m_gateAnimationAction.ReInit();
		m_moveToPointAction.ReInit();
		m_changeCameraAction.ReInit();

		if (m_cameraAnimationAction.Animation != null)
		{
			m_cameraAnimationAction.ReInit();
		}
	}

	public void InitAI()
	{
		m_cameraAnimationAction.Init();
		m_moveToPointAction.Init();
		m_gateAnimationAction.Init();
		m_changeCameraAction.Init();
	}

	public bool NeedEquip { get; set; } 

    public string ArmorPath
    {
        get;
        set;
    }

    public string HelmetPath
    {
        get;
        set;
    }

    public float ArmorDefence
    {
        get;
        set;
    }

    public float HelmetDefence
    {
        get;
        set;
    }
    public string RWeaponPath
    {
        get;
        set;
    }
    public string LWeaponPath
    {
        get;
        set;
    }
    public RespawnData RespawnData { get; set; }

	public ChangeStateAction MoveToPointAction
	{
		get
		{
			return m_moveToPointAction;
		}
	}

	public AnimationAction GateAnimationAction
	{
		get
		{
			return m_gateAnimationAction;
		}
	}

	public AnimationAction CameraAnimationAction
	{
		get
		{
			return m_cameraAnimationAction;
		}
	}

	public ChangeCameraAction ChangeCameraAction
	{
		get
		{
			return m_changeCameraAction;
		}
	}

	public bool ForceCameraRestore
	{
		get
		{
			return m_forceCameraRestore;
		}
		set
		{
			m_forceCameraRestore = value;
		}
	}

	public bool RespawnOnStartGameOnClient 
	{
		get
		{
			return m_respawnOnStartGameOnClient;
		}
		set
		{
			m_respawnOnStartGameOnClient = value;
		}
	}

	public uint StartWeaponUID { get; set; }
}
