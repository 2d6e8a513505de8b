using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps the potions lying on the arena: registers the scene's own and dropped ones, finds the
/// nearest for a character, heals on pick-up and plays the pick-up and drop sounds.
/// </summary>
[Serializable]
public class PotionManager : SingletonManual<PotionManager>
{
    [SerializeField]
    private string m_prefabPathFormat = "Prefabs/Potions/{0}";

    [SerializeField]
    private string m_waterPrefabName = "Water";

    public float m_takeRadius = 2.5f;

    [SerializeField]
    private AudioClip m_pickUpSound;

    [SerializeField]
    private AudioClip m_dropSound;

    private Transform m_potionsHolder;
    private AudioSource m_audio;
    private List<Potion> m_potions = new List<Potion>();

    public void Init()
    {
        GameObject holder = GameObject.Find("/Potions");
        if (holder == null)
        {
            holder = new GameObject("Potions");
        }
        m_potionsHolder = holder.transform;
        m_audio = holder.GetComponent<AudioSource>();
        if (m_audio == null)
        {
            m_audio = holder.AddComponent<AudioSource>();
        }

        // In real-time multiplayer the host hands the potions over, so the scene's own stay out.
        if (!SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode())
        {
            foreach (Potion potion in Object.FindObjectsOfType(typeof(Potion)))
            {
                if (!potion.IsRegistered())
                {
                    Register(potion);
                }
            }
        }
    }

    public void DeInit()
    {
        while (m_potions.Count != 0)
        {
            Deregister(m_potions[0]);
        }
    }

    private void Register(Potion potion)
    {
        m_potions.Add(potion);
        potion.Init();
    }

    public void Deregister(Potion potion)
    {
        m_potions.Remove(potion);
        potion.DeInit();
    }

    /// <summary>
    /// Makes a potion from the water prefab under the potions holder and registers it.
    /// </summary>
    public Potion CreateWater()
    {
        Object prefab = ResourcesProvider.LoadSync(string.Format(m_prefabPathFormat, m_waterPrefabName));
        GameObject potionObj = Object.Instantiate(prefab) as GameObject;
        potionObj.name = m_waterPrefabName;
        potionObj.transform.parent = m_potionsHolder;

        Potion potion = potionObj.GetComponent<Potion>();
        Register(potion);
        return potion;
    }

    public List<Potion> GetPotions()
    {
        return m_potions;
    }

    /// <summary>
    /// The nearest potion on the ground within the take radius; spun potions (still falling) are
    /// skipped.
    /// </summary>
    public Potion GetNearestPotion(Character character)
    {
        Vector3 position = character.GetPosition();
        float bestSqr = m_takeRadius * m_takeRadius;
        Potion nearest = null;

        foreach (Potion potion in m_potions)
        {
            if (potion.IsSpun())
            {
                continue;
            }
            Vector3 diff = position - potion.transform.position;
            diff.y = 0.0f;
            if (diff.sqrMagnitude <= bestSqr)
            {
                bestSqr = diff.sqrMagnitude;
                nearest = potion;
            }
        }
        return nearest;
    }

    /// <summary>
    /// The potion heals the character, then leaves the arena.
    /// </summary>
    public void PickUp(Character character, Potion potion)
    {
        if (!potion.PickUp(character))
        {
            return;
        }
        if (character.IsPlayer())
        {
            OnPickUp();
        }
        Deregister(potion);
        Object.Destroy(potion.gameObject);
    }

    public void OnPickUp()
    {
        PlaySound(m_pickUpSound);
    }

    public void OnDropSound()
    {
        PlaySound(m_dropSound);
    }

    public List<LORROTEC.MultiplayerCommands.PotionInfo> GetPotionsInfo()
    {
        List<LORROTEC.MultiplayerCommands.PotionInfo> infos = new List<LORROTEC.MultiplayerCommands.PotionInfo>();
        foreach (Potion potion in m_potions)
        {
            LORROTEC.MultiplayerCommands.PotionInfo info = new LORROTEC.MultiplayerCommands.PotionInfo();
            info.PotionType = (byte)potion.GetPotionType();
            info.Position = potion.transform.position;
            info.Rotation = potion.transform.rotation.eulerAngles;
            info.IsSpun = potion.IsSpun();
            infos.Add(info);
        }
        return infos;
    }

    private void PlaySound(AudioClip clip)
    {
        if (m_audio == null || clip == null)
        {
            return;
        }
        m_audio.mute = !SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsSoundOn();
        m_audio.clip = clip;
        m_audio.Play();
    }
}
