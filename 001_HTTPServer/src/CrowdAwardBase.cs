/*
 * Drops a crowd award (a potion, weapon or money pack) beside the owning character and animates
 * its fall. Each drop method first lands any item still in flight through FinishPendingDrop, then
 * creates the new item. PrepareDrop then places the item 10 units above the character and arms a
 * start time. Tick, called repeatedly, waits for that time, spins and lowers the item, and plays
 * one drop sound. It then snaps the item to its final pose and clears all item references. Init
 * must supply the character before any drop, since PrepareDrop and GetDropRotation read its
 * position and rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrowdAwardBase
{
  /// <summary>
  /// Weapon stats and prefab path for one level type, used by CreateRTWeapon.
  /// </summary>
  [Serializable]
  protected class WeaponParameters
  {
    public float m_durability;
    public float m_power;
    public float m_abilityChance;
    public float m_abilityPower;
    public string m_prefabPath = string.Empty;
  }

  public enum DropType : int
  {
    Potion = 0,
    Weapon = 1
  }

  /// <summary>
  /// Seconds from PrepareDrop to the start of the fall; the sound delays below count from that
  /// start.
  /// </summary>
  [SerializeField]
  private float m_delayDrop;
  [SerializeField]
  private float m_delayDropSoundWeapon = 0.3f;
  [SerializeField]
  private float m_delayDropSoundPotion = 0.2f;
  [SerializeField]
  private float m_delayDropSoundMoney = 0.25f;

  /// <summary>
  /// Time.time at which the fall starts; FinishPendingDrop zeroes it to skip the wait.
  /// </summary>
  protected float m_timeDelay;
  protected bool m_beDroped;
  private bool m_startedSound;

  /// <summary>
  /// Indexed by the level type's integer value, so it needs an entry for each level type used; the
  /// 4 is only the starting capacity, not a count of entries.
  /// </summary>
  [SerializeField]
  protected List<WeaponParameters> m_dropMaceRTPVP = new List<WeaponParameters>(4);

  /// <summary>
  /// The item in flight; one typed reference below is set along with it, and Tick clears all of
  /// them on landing.
  /// </summary>
  protected GameObject m_awardItem = null;
  protected Weapon m_createdWeapon = null;
  protected Potion m_createdPotion = null;
  protected MoneyPack m_createdMoneyPack = null;
  protected Character m_character = null;

  private Vector3 m_dropPos = Vector3.zero;
  private Vector3 m_dist = Vector3.zero;
  private Vector3 m_render = Vector3.zero;
  private Quaternion m_rotation = Quaternion.identity;

  public virtual void Init(Character owner)
  {
    m_character = owner;
  }

  public virtual void DeInit()
  {
  }

  /// <summary>
  /// Takes the manager's current LastWeaponUID and then increments the counter, so successive drops
  /// get successive IDs.
  /// </summary>
  public void DropRTWeapon()
  {
    FinishPendingDrop();
    m_createdWeapon = CreateRTWeapon();
    m_createdWeapon.WeaponUID = SingletonManual<WeaponManager>.Instance.LastWeaponUID;
    ++SingletonManual<WeaponManager>.Instance.LastWeaponUID;
    m_awardItem = m_createdWeapon.gameObject;
    m_createdWeapon.SetSpun(true);
    m_createdWeapon.EventWeaponDropped.SafeInvoke(m_createdWeapon);
    PrepareDrop();
  }

  public Weapon CreateRTWeapon()
  {
    WeaponParameters parametres = m_dropMaceRTPVP[(int)SingletonGameObject<GameManager>.Instance.GetLevelType()];
    Weapon weapon = SingletonManual<WeaponManager>.Instance.CreateWeapon(parametres.m_prefabPath, Weapon.SourceType.CrowdAward);
    
    weapon.SetAbilityChance(parametres.m_abilityChance);
    weapon.SetAbilityPower(parametres.m_abilityPower);
    weapon.SetDurability(parametres.m_durability);
    weapon.SetPower(parametres.m_power);

    return weapon;
  }

  /// <summary>
  /// Unlike DropRTWeapon, this sets no stats, assigns no UID and raises no dropped event.
  /// </summary>
  protected void DropWeaponAward(string prefabParh)
  {
    FinishPendingDrop();
    m_createdWeapon = SingletonManual<WeaponManager>.Instance.CreateWeapon(prefabParh, Weapon.SourceType.CrowdAward);
    
    m_awardItem = m_createdWeapon.gameObject;
    m_createdWeapon.SetSpun(true);
    PrepareDrop();
  }

  public void DropAward(sbyte award)
  {
    // -1 means no award and leaves any item in flight untouched.
    if (award == -1)
    {
      return;
    }

    DropAward((DropType)award);
  }

  public void DropAward(DropType award)
  {
    FinishPendingDrop();
    // Values other than Potion and Weapon only land the pending drop. For Weapon, DropRTWeapon
    // calls FinishPendingDrop again, which returns at once because the first call already cleared
    // m_beDroped.
    switch (award)
    {
      case DropType.Potion:
        m_createdPotion = SingletonManual<PotionManager>.Instance.CreateWater();
        m_awardItem = m_createdPotion.gameObject;
        m_createdPotion.SetSpun(true);
        PrepareDrop();
          break;
      case DropType.Weapon:
        DropRTWeapon();
          break;
      
    }
  }

  protected void DropMoneyPackAward(int amountOfMoney)
  {
    FinishPendingDrop();
    m_createdMoneyPack = SingletonManual<MoneyPackManager>.Instance.CreateMoneyPack("DenariusPackage01");
    m_awardItem = m_createdMoneyPack.gameObject;
    m_createdMoneyPack.SetSpun(true);
    m_createdMoneyPack.SetAmountOfMoney(amountOfMoney);
    PrepareDrop();
  }

  protected void PrepareDrop()
  {
    Vector3 dir = m_character.GetPosition();
    Vector3 localRotation = Vector3.zero;

    // Weapon is checked first, then money pack, otherwise potion; the drop height on the m_dropPos
    // line uses the same order.
    if (m_createdWeapon)
    {
      localRotation = m_createdWeapon.GetDropRotation();
    }
    else if(m_createdMoneyPack)
    {
      localRotation = m_createdMoneyPack.GetDropRotation();
    }
    else
    {
      localRotation = m_createdPotion.GetDropRotation();
    }

    float power = 460.0f * Time.deltaTime;
    Transform render = Utils.FindChildRecursive(m_awardItem.transform, "render");

    // The render child's local offset is zeroed for the flight and restored by Tick on landing.
    if (render)
    {
      m_render = render.localPosition;
      render.localPosition = Vector3.zero;
    }

    // Yaw is the character's yaw minus 90 degrees; the character's rotation is multiplied in again
    // further down.
    localRotation.y = m_character.GetRotation().eulerAngles.y - 90.0f;
    m_awardItem.transform.rotation = Quaternion.Euler(localRotation);

    dir = m_character.GetRight();

    
    Vector3 position = m_awardItem.transform.position;
    position.Set(m_character.GetPosition().x + dir.x, m_character.GetPosition().y + 10.0f, m_character.GetPosition().z + dir.z);
    m_awardItem.transform.position = position;

    // The landing point shares the start's x and z, so the flight is vertical. Example: a
    // character at y 0 and an item drop height of 0.5 give m_dist (0, 9.5, 0), which takes about
    // 1.06 s at 9 units per second.
    m_dropPos.Set(m_character.GetPosition().x + dir.x, (m_createdWeapon ? m_createdWeapon.GetDropPosition().y : (m_createdMoneyPack ? m_createdMoneyPack.GetDropPosition().y : m_createdPotion.GetDropPosition().y)) + m_character.GetPosition().y, m_character.GetPosition().z + dir.z);

    m_dist = m_awardItem.transform.position - m_dropPos;

    m_awardItem.transform.rotation *= m_character.GetRotation();

    m_rotation = Quaternion.AngleAxis(power, Vector3.up);
    m_timeDelay = Time.time + m_delayDrop;
    m_beDroped = true;
    m_startedSound = false;

  }

  public void Tick()
  {
    if (m_beDroped)
    {
      if (Time.time <= m_timeDelay)
      {
        return;
      }

      // The fall ends within 0.1 units of m_dropPos, or once the item is at y 0 or below.
      if (Vector3.Distance(m_awardItem.transform.position, m_dropPos) > 0.1 && m_awardItem.transform.position.y > 0)
      {
        m_rotation = Quaternion.AngleAxis(460.0f * Time.deltaTime, Vector3.up);
        m_awardItem.transform.rotation *= m_rotation;
        m_awardItem.transform.position -= m_dist.normalized * 9.0f * Time.deltaTime;

        // One sound per drop, after the item type's delay; if the item lands before that delay
        // passes, no sound plays.
        if (!m_startedSound)
        {
          if (m_createdWeapon && Time.time >= m_timeDelay + m_delayDropSoundWeapon)
          {
            m_createdWeapon.OnDropAwardWeapon();
            m_startedSound = true;
          }
          else if (m_createdMoneyPack && Time.time >= m_timeDelay + m_delayDropSoundMoney)
          {
            SingletonManual<MoneyPackManager>.Instance.OnDropSound();
            m_startedSound = true;
          }
          else if (m_createdPotion && Time.time >= m_timeDelay + m_delayDropSoundPotion)
          {
            SingletonManual<PotionManager>.Instance.OnDropSound();
            m_startedSound = true;
          }
        }
      }
      else
      {
        // Landing: GetDropRotation omits the extra character rotation applied in PrepareDrop, so
        // the final pose can differ from the pose during the flight.
        Transform render = Utils.FindChildRecursive(m_awardItem.transform, "render");
        if (render)
        {
          render.localPosition = m_render;
        }

        m_awardItem.transform.position = GetDropPosition();
        m_awardItem.transform.rotation = GetDropRotation();
        
        if(m_createdWeapon)
        {
          m_createdWeapon.SetSpun(false);
        }
        else if (m_createdPotion)
        {
          m_createdPotion.SetSpun(false);
        }
        else if (m_createdMoneyPack)
        {
          m_createdMoneyPack.SetSpun(false);
        }
        else
        {
          Assert.Throw("Wrong state of drop item! Check what be droped!");
        }

        m_beDroped = false;

        m_createdWeapon = null;
        m_createdPotion = null;
        m_createdMoneyPack = null;
        m_awardItem = null;
      }
    }
  }

  protected void FinishPendingDrop()
  {
    if (!m_beDroped)
    {
      return;
    }

    // Lands the item still in the air so Tick restores it and clears every reference.
    m_timeDelay = 0.0f;
    // With the item exactly on m_dropPos the distance is zero, so this Tick call takes the landing
    // branch.
    m_awardItem.transform.position = m_dropPos;
    Tick();
  }

  public Potion GetPotionAward()
  {
    return m_createdPotion;
  }

  public Vector3 GetDropPosition()
  {
    return m_dropPos;
  }

  /// <summary>
  /// Keeps the item's x and z drop angles and sets y to the character's yaw minus 90, so yaw 90
  /// gives 0; with no item set, x and z are 0.
  /// </summary>
  public Quaternion GetDropRotation()
  {
    Vector3 rotation = Vector3.zero;
    if (m_createdWeapon)
    {
      rotation = m_createdWeapon.GetDropRotation();
    }
    else if (m_createdMoneyPack)
    {
      rotation = m_createdMoneyPack.GetDropRotation();
    }
    else if (m_createdPotion)
    {
      rotation = m_createdPotion.GetDropRotation();
    }

    rotation.y = m_character.GetRotation().eulerAngles.y;
    rotation.y = m_character.GetRotation().eulerAngles.y - 90.0f;


    return Quaternion.Euler(rotation);
  }

  /// <summary>
  /// The weapon parameter list is shared by reference, not copied, so later changes to it reach
  /// both objects.
  /// </summary>
  public void CopyConfigsFrom(CrowdAwardBase crowdAwardWithConfig)
  {
    m_delayDrop = crowdAwardWithConfig.m_delayDrop;
    m_delayDropSoundWeapon = crowdAwardWithConfig.m_delayDropSoundWeapon;
    m_delayDropSoundPotion = crowdAwardWithConfig.m_delayDropSoundPotion;
    m_delayDropSoundMoney = crowdAwardWithConfig.m_delayDropSoundMoney;
    m_dropMaceRTPVP = crowdAwardWithConfig.m_dropMaceRTPVP;
  }
}
