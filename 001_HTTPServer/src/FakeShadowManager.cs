/*
 * Gives characters a flat shadow object when the quality setting has hard shadows off. Init
 * subscribes to the character manager's collection, whose add and remove callbacks create and
 * destroy one shadow per character under a shared holder object. Tick moves each shadow to its
 * character's feet and hides it while the character is inactive, and DeInit unsubscribes and
 * destroys everything. Each of these calls does nothing when Init found hard shadows on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Where the quality gives no real (hard) shadows, lays a flat shadow under each character of the
/// level and keeps it under the character's feet every frame.
/// </summary>
[Serializable]
public class FakeShadowManager : SingletonManual<FakeShadowManager>
{
    [SerializeField]
    private string m_shadowPrefabPath = "Prefabs/Effects/FakeShadow";

    /// <summary>
    /// Height above the feet, so the shadow does not sink into the ground.
    /// </summary>
    [SerializeField]
    private float m_heightOffset = 0.02f;

    private bool m_enabled = false;
    private Transform m_shadowsHolder;
    private Dictionary<Character, GameObject> m_shadows = new Dictionary<Character, GameObject>();
    /// <summary>
    /// Kept so that the same delegate objects given to StartCharacterCollection are handed back to
    /// StopCharacterCollection.
    /// </summary>
    private Action<Character> m_onAdded;
    private Action<Character> m_onRemoved;

    public void Init()
    {
        m_enabled = !SingletonGameObject<QualityManager>.Instance.GetQuality().m_useHardShadows;
        if (!m_enabled)
        {
            return;
        }

        m_shadowsHolder = new GameObject("FakeShadows").transform;
        m_onAdded = OnCharacterAdded;
        m_onRemoved = OnCharacterRemoved;
        SingletonManual<CharacterManager>.Instance.StartCharacterCollection(m_onAdded, m_onRemoved);
    }

    /// <summary>
    /// m_enabled is cleared at the end, so a second DeInit, or one after a disabled Init, returns
    /// at once.
    /// </summary>
    public void DeInit()
    {
        if (!m_enabled)
        {
            return;
        }

        SingletonManual<CharacterManager>.Instance.StopCharacterCollection(m_onAdded, m_onRemoved);
        foreach (GameObject shadow in m_shadows.Values)
        {
            Object.Destroy(shadow);
        }
        m_shadows.Clear();
        if (m_shadowsHolder != null)
        {
            Object.Destroy(m_shadowsHolder.gameObject);
        }
        m_shadowsHolder = null;
        m_enabled = false;
    }

    public void Tick()
    {
        if (!m_enabled)
        {
            return;
        }

        foreach (KeyValuePair<Character, GameObject> pair in m_shadows)
        {
            Character character = pair.Key;
            GameObject shadow = pair.Value;
            // A destroyed character compares equal to null under Unity's equality, so its shadow
            // hides instead of following it; the shadow stays in the map until OnCharacterRemoved.
            bool visible = character != null && character.gameObject.activeInHierarchy;
            if (shadow.activeSelf != visible)
            {
                shadow.SetActive(visible);
            }
            if (!visible)
            {
                continue;
            }

            Vector3 position = character.GetPosition();
            // Example: feet at y = 1.5 with the default offset 0.02 put the shadow at 1.52.
            position.y += m_heightOffset;
            shadow.transform.position = position;
        }
    }

    private void OnCharacterAdded(Character character)
    {
        // A character reported twice keeps its first shadow.
        if (m_shadows.ContainsKey(character))
        {
            return;
        }

        GameObject prefab = ResourcesProvider.LoadSync(m_shadowPrefabPath) as GameObject;
        // Without the prefab an empty object takes its place, so every character still gets an
        // entry and a name of the form FakeShadow_ plus the character's name.
        GameObject shadow = prefab != null ? Object.Instantiate(prefab) : new GameObject("FakeShadow");
        shadow.name = "FakeShadow_" + character.name;
        shadow.transform.parent = m_shadowsHolder;
        m_shadows.Add(character, shadow);
    }

    private void OnCharacterRemoved(Character character)
    {
        GameObject shadow;
        if (m_shadows.TryGetValue(character, out shadow))
        {
            m_shadows.Remove(character);
            Object.Destroy(shadow);
        }
    }
}
