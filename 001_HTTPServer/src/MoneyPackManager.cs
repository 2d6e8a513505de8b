using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Keeps the money packs lying on the arena: registers the scene's own and dropped ones, finds
/// the nearest for a character, pays on pick-up and plays the pick-up and drop sounds.
/// </summary>
[Serializable]
public class MoneyPackManager : SingletonManual<MoneyPackManager>
{
    [SerializeField]
    private string m_prefabPathFormat = "Prefabs/MoneyPacks/{0}";

    public float m_takeRadius = 2.5f;

    [SerializeField]
    private AudioClip m_pickUpSound;

    [SerializeField]
    private AudioClip m_dropSound;

    private Transform m_moneyPacksHolder;
    private AudioSource m_audio;
    private List<MoneyPack> m_moneyPacks = new List<MoneyPack>();

    public void Init()
    {
        GameObject holder = GameObject.Find("/MoneyPacks");
        if (holder == null)
        {
            holder = new GameObject("MoneyPacks");
        }
        m_moneyPacksHolder = holder.transform;
        m_audio = holder.GetComponent<AudioSource>();
        if (m_audio == null)
        {
            m_audio = holder.AddComponent<AudioSource>();
        }

        foreach (MoneyPack moneyPack in Object.FindObjectsOfType(typeof(MoneyPack)))
        {
            if (!moneyPack.IsRegistered())
            {
                Register(moneyPack);
            }
        }
    }

    public void DeInit()
    {
        while (m_moneyPacks.Count != 0)
        {
            Deregister(m_moneyPacks[0]);
        }
    }

    private void Register(MoneyPack moneyPack)
    {
        m_moneyPacks.Add(moneyPack);
        moneyPack.Init();
    }

    public void Deregister(MoneyPack moneyPack)
    {
        m_moneyPacks.Remove(moneyPack);
        moneyPack.DeInit();
    }

    /// <summary>
    /// Makes a pack from the named prefab under the money packs holder and registers it.
    /// </summary>
    public MoneyPack CreateMoneyPack(string prefabName)
    {
        Object prefab = ResourcesProvider.LoadSync(string.Format(m_prefabPathFormat, prefabName));
        GameObject packObj = Object.Instantiate(prefab) as GameObject;
        packObj.name = prefabName;
        packObj.transform.parent = m_moneyPacksHolder;

        MoneyPack moneyPack = packObj.GetComponent<MoneyPack>();
        Register(moneyPack);
        return moneyPack;
    }

    public List<MoneyPack> GetMoneyPacks()
    {
        return m_moneyPacks;
    }

    /// <summary>
    /// The nearest pack on the ground within the take radius; spun packs (still falling) are
    /// skipped.
    /// </summary>
    public MoneyPack GetNearestMoneyPack(Character character)
    {
        Vector3 position = character.GetPosition();
        float bestSqr = m_takeRadius * m_takeRadius;
        MoneyPack nearest = null;

        foreach (MoneyPack moneyPack in m_moneyPacks)
        {
            if (moneyPack.IsSpun())
            {
                continue;
            }
            Vector3 diff = position - moneyPack.transform.position;
            diff.y = 0.0f;
            if (diff.sqrMagnitude <= bestSqr)
            {
                bestSqr = diff.sqrMagnitude;
                nearest = moneyPack;
            }
        }
        return nearest;
    }

    /// <summary>
    /// The pack pays out, then leaves the arena.
    /// </summary>
    public void PickUp(MoneyPack moneyPack)
    {
        if (moneyPack == null)
        {
            return;
        }
        moneyPack.PickUp();
        PlaySound(m_pickUpSound);
        if (moneyPack.IsRegistered())
        {
            Deregister(moneyPack);
        }
        Object.Destroy(moneyPack.gameObject);
    }

    public void OnDropSound()
    {
        PlaySound(m_dropSound);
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
