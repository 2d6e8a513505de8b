/*
 * Builds and caches per-character-type data (locomotion, combo controller, attacks, punch-to-hit)
 * on first request. Each getter first remaps the requested type so several types share one
 * instance, then checks its dictionary; on a miss it creates the object, calls its Init with the
 * remapped type and stores it. Init and DeInit are empty, so cached entries stay for the
 * singleton's lifetime. PunchToHitInfo.Init calls back into GetLocomotionDesc, so building punch
 * data can also build a locomotion entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class CharacterLocomotionManager : Singleton<CharacterLocomotionManager>
{
    /// <summary>
    /// Keys are remapped types, so a type that is always redirected never appears as a key.
    /// </summary>
    private Dictionary<Character.Type, CharacterLocomotionDesc> m_locomotions = new Dictionary<Character.Type, CharacterLocomotionDesc>();
    private Dictionary<Character.Type, CharacterComboControllerDesc> m_comboControllers = new Dictionary<Character.Type, CharacterComboControllerDesc>();
    private Dictionary<Character.Type, AttacksInfo> m_attacksInfos = new Dictionary<Character.Type, AttacksInfo>();
    private Dictionary<Character.Type, PunchToHitInfo> m_punchToHitInfos = new Dictionary<Character.Type, PunchToHitInfo>();

    protected override void Init()
    {
    }
    protected override void DeInit()
    {
        
    }

    public CharacterComboControllerDesc GetComboControllerDesc(Character.Type charType)
    {
        // MP_Standard reuses the Player_Standard combo data, and all four AI sizes share one
        // AI_Thin instance; for example, AI_Giant and AI_Fat get the same object.
        switch (charType)
        {
            case Character.Type.MP_Standard:
                charType = Character.Type.Player_Standard;
                break;
            case Character.Type.AI_Thin:
            case Character.Type.AI_Standard:
            case Character.Type.AI_Fat:
            case Character.Type.AI_Giant:
                charType = Character.Type.AI_Thin;
                break;

            default:
                break;
        }
        
        CharacterComboControllerDesc controller = null;
        if (m_comboControllers.TryGetValue(charType, out controller))
            return controller;

        // Init runs before the object is stored, so if Init throws, nothing is cached and the next
        // call tries again.
        controller = new CharacterComboControllerDesc();
        controller.Init(charType);

        m_comboControllers[charType] = controller;

        return controller;
    }
    public CharacterLocomotionDesc GetLocomotionDesc(Character.Type charType)
    {
        switch (charType)
        {
            case Character.Type.Player_Standard:
            case Character.Type.MP_Standard:
                // The game mode is read on every call. Outside real-time multiplayer, both player
                // types use AI_Standard locomotion; inside it, both use MP_Standard. Both cached
                // entries are kept when the mode changes.
                bool isMPRealTime = SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode();
                if (!isMPRealTime)
                    charType = Character.Type.AI_Standard;
                else
                    charType = Character.Type.MP_Standard;

                break;

            default:
                break;
        }
        CharacterLocomotionDesc locomotion = null;
        if (m_locomotions.TryGetValue(charType, out locomotion))
            return locomotion;

        locomotion = new CharacterLocomotionDesc();
        locomotion.Init(charType);

        m_locomotions[charType] = locomotion;

        return locomotion;
    }
    public AttacksInfo GetAttacksInfo(Character.Type charType)
    {
        // Every AI size and MP_Standard reads Player_Standard attack data; any other type keeps
        // its own.
        switch (charType)
        {
            case Character.Type.AI_Thin:
            case Character.Type.AI_Standard:
            case Character.Type.AI_Fat:
            case Character.Type.AI_Giant:
            case Character.Type.MP_Standard:
                charType = Character.Type.Player_Standard;
                break;

            default:
                break;
        }
        AttacksInfo info = null;
        if (m_attacksInfos.TryGetValue(charType, out info))
            return info;

        info = new AttacksInfo();
        info.Init(charType);

        m_attacksInfos[charType] = info;

        return info;
    }
    public PunchToHitInfo GetPunchToHitInfo(Character.Type charType)
    {
        // Same remapping as GetAttacksInfo. The loaded data's Init then asks for the
        // Player_Standard locomotion, which GetLocomotionDesc remaps again by game mode.
        switch (charType)
        {
            case Character.Type.AI_Thin:
            case Character.Type.AI_Standard:
            case Character.Type.AI_Fat:
            case Character.Type.AI_Giant:
            case Character.Type.MP_Standard:
                charType = Character.Type.Player_Standard;
                break;

            default:
                break;
        }
        PunchToHitInfo ptToHit = null;
        if (m_punchToHitInfos.TryGetValue(charType, out ptToHit))
            return ptToHit;

        ptToHit = new PunchToHitInfo();
        ptToHit.Init(charType);

        m_punchToHitInfos[charType] = ptToHit;

        return ptToHit;
    }

}
