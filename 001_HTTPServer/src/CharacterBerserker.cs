using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Character berserker class.
/// </summary>
public class CharacterBerserker : Character
{
    /// <summary>
    /// Enum of berserker arming types.
    /// </summary>
    public enum ArmingType
    {
        Axe = 0,
        Chain,
        Number
    }

    /// <summary>
    /// Arming type.
    /// </summary>
    private ArmingType m_armingType = ArmingType.Number;

    /// <summary>
    /// Sound controller.
    /// </summary>
    [SerializeField]
    private SoundControllerBoss m_sounds;

    /// <summary>
    /// Handling nodes of chain, if we were playing with axe.
    /// </summary>
    [SerializeField]
    private List<Transform> m_chainNodeInAxe;
    /// <summary>
    /// Handling nodes of chain, if we were playing with chain.
    /// </summary>
    [SerializeField]
    private List<Transform> m_chainNodeInChain;

    /// <summary>
    /// Berserker locomotion.
    /// </summary>
    private CharacterLocomotionBerserker m_locomotion;
    /// <summary>
    /// Cached state controller for easy access.
    /// </summary>
    private CharacterStateControllerBerserker m_stateController;
    /// <summary>
    /// Pointer to staminaController.
    /// </summary>
    private StaminaController         m_staminaController;
    /// <summary>
    /// Handfight weapon (used when no weapon was found).
    /// </summary>
    private WeaponHandfight            m_handfight;

    /// <summary>
    /// Human being done our QTE.
    /// </summary>
    private CharacterHuman m_human;

    #region Public methods

    /// <summary>
    /// Use it to get arming type (mace with axe or mace with chain).
    /// </summary>
    /// <returns> Arming type.</returns>
    public ArmingType GetArmingType()
    {
        return m_armingType;
    }

    /// <summary>
    /// Getting the type of the arming from its name.
    /// </summary>
    /// <param name="name">Its name</param>
    /// <returns>Type of the weapon could be cast to this value.</returns>
    public static int GetArmingTypeByName(string name)
    {
        // Walks every valid type and compares enum names, so the match is case sensitive.
        for (ArmingType type = ArmingType.Axe; type < ArmingType.Number; type++)
        {
            if (type.ToString() == name)
            {
                return (int)type;
            }
        }

        Assert.Throw("Unknown arming type name '" + name + "'!");
        return (int)ArmingType.Number;
    }

    /// <summary>
    /// Number of arming types.
    /// </summary>
    /// <returns> Number of arming types.</returns>
    public static int GetArmingTypeNumber()
    {
        return (int)ArmingType.Number;
    }

    /// <summary>
    /// Detaches specific weapon from the character.
    /// </summary>
    /// <param name="weapon"> Weapon to detach.</param>
    public override void DetachWeapon(Weapon weapon)
    {
        base.DetachWeapon(weapon);

        // Only maces can be detached; losing the mace makes UpdateArmingType switch to chain mode.
        if (weapon.IsMace())
        {
            weapon.Detach();
            m_rightHand = null;
        }
        else
        {
            Assert.Throw("logic error! you are trying detach " + weapon.GetWeaponType());
        }

        UpdateArmingType();
    }

    /// <summary>
    /// Handfight weapon for our person.
    /// </summary>
    /// <returns>WeaponHandfight object.</returns>
    public override WeaponHandfight GetHandfight()
    {
        return m_handfight;
    }

    /// <summary>
    /// Berserker character locomotion.
    /// </summary>
    /// <returns>Berserker character locomotion</returns>
    public CharacterLocomotionBerserker GetLocomotion()
    {
        return m_locomotion;
    }

    /// <summary>
    /// Character locomotion. CharacterLocomotionBerserker here.
    /// </summary>
    /// <returns>Character locomotion</returns>
    protected override CharacterLocomotion GetLocomotionInside()
    {
        return GetLocomotion();
    }

    /// <summary>
    /// SoundControllerBoss for berserker.
    /// </summary>
    /// <returns>SoundController</returns>
    public SoundControllerBoss GetSounds()
    {
        return m_sounds;
    }

    /// <summary>
    /// Stamina controller.
    /// </summary>
    /// <returns>StaminaController</returns>
    protected override StaminaController GetStaminaInside()
    {
        return m_staminaController;
    }

    /// <summary>
    /// Gets cached StateController.
    /// </summary>
    /// <returns> CharacterStateControllerBerserker.</returns>
    public CharacterStateControllerBerserker GetStateController()
    {
        return m_stateController;
    }

    /// <summary>
    /// StateController.
    /// </summary>
    /// <returns>StateController</returns>
    protected override CharacterStateController GetStateControllerInside()
    {
        return GetStateController();
    }

    /// <summary>
    /// Initialization.
    /// </summary>
    public override void Init()
    {
        base.Init();

        // Components are fetched before their Init so locomotion can read the state controller
        // through this character.
        m_locomotion = GetComponent<CharacterLocomotionBerserker>();
        m_staminaController = GetComponent<StaminaController>();
        m_stateController = GetComponent<CharacterStateControllerBerserker>();

        m_locomotion.Init();
        m_stateController.Init();
        m_sounds.Init(this);

        m_handfight = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/BerserkerHandfight",
                                                                   Weapon.SourceType.Native) as WeaponHandfight;
        m_handfight.Attach(this);

        // Axe goes in the right hand and chain in the left; UpdateArmingType picks the mode from
        // the right hand.
        m_rightHand = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/BerserkerAxe",
                                                                    Weapon.SourceType.Native);
        m_rightHand.Attach(this);

        m_leftHand   = SingletonManual<WeaponManager>.Instance.CreateWeapon("Prefabs/Weapons/Bosses/BerserkerChain",
                                                                    Weapon.SourceType.Native);
        m_leftHand.Attach(this);

        // m_armingType starts as Number, so this first call always switches mode and sets chain
        // node visibility.
        UpdateArmingType();
    }

    /// <summary>
    /// Callback for event DoAttack.
    /// </summary>
    protected override void OnDoAttack()
    {
        base.OnDoAttack();
        m_sounds.PlaySound(SoundControllerBoss.SoundType.attack);
    }

    /// <summary>
    /// Callback for event TakeHit.
    /// </summary>
    protected override void OnTakeHit()
    {
        base.OnTakeHit();
        m_sounds.PlaySound(SoundControllerBoss.SoundType.hit);
    }

    /// <summary>
    /// Check if you are dead.
    /// </summary>
    /// <returns>Always false for berserker.</returns>
    public override bool StateIsDead()
    {
        // Death is tracked via health and the Dead mode controller rather than this state.
        return false;
    }

    /// <summary>
    /// Check if you are attacking right now.
    /// </summary>
    /// <returns>Yes, I am attacking!</returns>
    public override bool StateIsAttacking()
    {
        return GetLocomotion().StateIsAttacking();
    }

    /// <summary>
    /// Check if you are standing right now.
    /// </summary>
    /// <returns>Yes, I am standing!</returns>
    public override bool StateIsStanding()
    {
        return GetLocomotion().StateIsStanding();
    }

    /// <summary>
    /// Check if you are blocking right now.
    /// </summary>
    /// <returns>Yes, I am blocking!</returns>
    public override bool StateIsBlocking()
    {
        // A punch received this frame answers first; its flag is cleared at the end of Tick.
        if (GetReceivePunch().m_valid)
        {
            return GetReceivePunch().m_beBlocked;
        }

        return GetStateController().StateBlock() != 0.0f;
    }

    /// <summary>
    /// Status frenzy.
    /// </summary>
    /// <returns>True if the current task is a frenzy task.</returns>
    public override bool StateIsFrenzy()
    {
        return GetLocomotion().StateIsFrenzy();
    }

    /// <summary>
    /// Status warm up.
    /// </summary>
    /// <returns>True if the current task is a warm up task.</returns>
    public override bool StateIsWarmUp()
    {
        return GetLocomotion().StateIsWarmingUp();
    }

    /// <summary>
    /// Updated every frame by EntityManager.
    /// </summary>
    public override void Tick()
    {
        base.Tick();

        GetHealth().Tick();

        m_stateController.Tick();
        m_locomotion.Tick();
        // Cleared after locomotion has processed this frame's punch, so each hit is handled once.
        GetReceivePunch().m_valid = false;
    }

    /// <summary>
    /// Set human done QTE on berserker.
    /// </summary>
    /// <param name="human">Our person to set.</param>
    public void SetQTEHuman(CharacterHuman human)
    {
        m_human = human;
    }

    /// <summary>
    /// Get human done QTE on berserker.
    /// </summary>
    /// <returns>Our person.</returns>
    public CharacterHuman GetQTEHuman()
    {
        return m_human;
    }

    #endregion

    #region Hidden methods.

    public override void DeInit()
    {
        base.DeInit();
        m_stateController.DeInit();
        // Locomotion is not deinitialised here and keeps its reference.
        m_stateController = null;

        m_sounds.DeInit();
    }

    private void UpdateArmingType()
    {
        ArmingType prevArmType = m_armingType;
        
        // This value is always overwritten below; only the right hand decides the mode.
        Weapon.Type weaponType = m_leftHand != null ? m_leftHand.GetWeaponType() : Weapon.Type.Number;

        if (m_rightHand == null)
        {
            weaponType = Weapon.Type.Number;
        }
        else
        {
            weaponType = m_rightHand.GetWeaponType();
        }

        switch (weaponType)
        {
            case Weapon.Type.Mace:
                m_armingType = ArmingType.Axe;
                break;

            // Empty right hand means the axe was detached, leaving the chain.
            case Weapon.Type.Number:
                m_armingType = ArmingType.Chain;
                break;

            default:
                Assert.Throw("WTF!?");
                break;
        }

        // Combo mode, switch animations and chain node visibility change only on an actual mode
        // change.
        if (m_armingType != prevArmType)
        {
            GetComboController().SwichMode((int)GetArmingType());
            GetLocomotion().SwitchAnimationsInSwitchTask((int)GetArmingType());

            // Each list is enabled in one mode and disabled in the other.
            var showing  = m_armingType == ArmingType.Axe ? m_chainNodeInAxe   : m_chainNodeInChain;
            var hiding   = m_armingType == ArmingType.Axe ? m_chainNodeInChain : m_chainNodeInAxe;

            foreach (Transform obj in showing)
            {
                obj.gameObject.SetActive(true);
            }

            foreach (Transform obj in hiding)
            {
                obj.gameObject.SetActive(false);
            }
        }
    }

    #endregion
}
