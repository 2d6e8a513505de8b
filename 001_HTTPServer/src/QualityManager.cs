/*
 * Picks a graphics quality profile for the running device and pushes it into scenes, renderers,
 * characters, cameras and screen resolution. GetQuality resolves the profile once: it uses the
 * player's saved graphics settings when those are in use; otherwise GetDefaultQuality takes the
 * first Android table entry whose CPU, graphics-card and memory thresholds the device meets, and
 * falls back to the last entry. Init prepares everything that lookup needs, in order: CPU
 * frequency, material and texture name dictionaries from XML, and normalised graphics card names.
 * ApplyToGameScene and ApplyToFrontend then apply shadows, fog, LOD bias, sun shafts, "_H"/"_L"
 * material variants and outline material swaps. Outline swaps go through m_materialsForChanges,
 * which AddMaterialCopyForOutline fills before ApplyOutlineShader can exchange materials.
 * ResolutionChanger, drawn from OnGUI, hides a resolution switch behind a black full-screen quad
 * for several repaint frames.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using System.Diagnostics;

/// <summary>
/// Менеджер высчитывающий настройки качества графики в зависимости от возможностей девайса.
/// </summary>
public class QualityManager : SingletonGameObject<QualityManager>
{
    /// <summary>
    /// GetLevelName turns this value into a scene name suffix: High gives "_H", Medium gives "_M",
    /// Low gives "_L". A profile built from the user's settings can only be High or Low.
    /// </summary>
    public enum QualityType
    {
        High, Medium, Low
    }
    /// <summary>
    /// Holds one flag per character type for ApplyVoiceController. A true flag makes that method
    /// destroy the VoiceController component on characters of that type.
    /// </summary>
    [Serializable]
    public class DisableVoiceQuality
    {
        public bool m_disableStandard = false;
        public bool m_disableFat = false;
        public bool m_disableGiant = false;
        public bool m_disableThin = false;
        public bool m_disablePlayer = false;


        public DisableVoiceQuality()
        {

        }
        /// <summary>
        /// Copies each flag into this existing instance rather than replacing the reference.
        /// Because of that, Quality.Set can copy nested settings and the two profiles still own
        /// separate objects.
        /// </summary>
        public void Set(DisableVoiceQuality val)
        {
            m_disableFat = val.m_disableFat;
            m_disableGiant = val.m_disableGiant;
            m_disablePlayer = val.m_disablePlayer;
            m_disableStandard = val.m_disableStandard;
            m_disableThin = val.m_disableThin;
        }




    }
    /// <summary>
    /// m_disableOutline gates the outline swaps for NPC characters and cutters that go through a
    /// Target. m_disablePlayer gates the player, and on its own also gates the CharacterFrontend
    /// overloads.
    /// </summary>
    [Serializable]
    public class DisableOutlineQuality
    {
        public bool m_disableOutline = false;
        public bool m_disablePlayer = false;

        public DisableOutlineQuality()
        {

        }

        public void Set(DisableOutlineQuality val)
        {
            m_disableOutline = val.m_disableOutline;
            m_disablePlayer = val.m_disablePlayer;
        }
    }

    /// <summary>
    /// ApplyCharacterDeleteTime reads these values. m_dead goes to the dead mode of both humans and
    /// lions, while m_stake is applied to humans only. A profile built from user settings gets 6
    /// and 10 on high character quality and 0 and 0 on low.
    /// </summary>
    [Serializable]
    public class CharacterDeleteTime
    {
        public float m_dead;

        public float m_stake;


        public CharacterDeleteTime()
        {

        }

        public void Set(CharacterDeleteTime val)
        {
            m_dead = val.m_dead;
            m_stake = val.m_stake;
        }
    }
    /// <summary>
    /// A remap table from the SkinQuality a skinned mesh was authored with to the one
    /// ApplySkinnedMeshRendererQuality sets on it. The defaults map each value to itself, so a
    /// default instance changes nothing. Init also reads m_replaceAutoTo to pick the global blend
    /// weights.
    /// </summary>
    [Serializable]
    public class BonesPerVertex
    {
        public SkinQuality m_replaceAutoTo = SkinQuality.Auto;

        public SkinQuality m_replaceBone1To = SkinQuality.Bone1;
        public SkinQuality m_replaceBone2To = SkinQuality.Bone2;
        public SkinQuality m_replaceBone4To = SkinQuality.Bone4;


        public BonesPerVertex()
        {

        }
        public void Set(BonesPerVertex val)
        {
            m_replaceAutoTo = val.m_replaceAutoTo;
            m_replaceBone1To = val.m_replaceBone1To;
            m_replaceBone2To = val.m_replaceBone2To;
            m_replaceBone4To = val.m_replaceBone4To;
        }


    }
    /// <summary>
    /// ApplyPostprocessingEffects reads m_sunShafts. It decides whether a camera's SunShafts
    /// component is configured and enabled.
    /// </summary>
    [Serializable]
    public class PostprocessingEffects
    {
        public bool m_sunShafts;

        public PostprocessingEffects()
        {

        }
        public void Set(PostprocessingEffects val)
        {
            m_sunShafts = val.m_sunShafts;
        }
    }

    /// <summary>
    /// Pairs an asset type with the LOD count that GetLodNumber returns. FreeUnusedLodGeometry
    /// removes that many levels from the front of an object's LOD list, and -1 keeps all of them.
    /// </summary>
    [Serializable]
    public class AssetsQuality
    {
        public AssetType m_assetType;
        public int m_lodNumber;

        public AssetsQuality(AssetType assetType, int lodNumber)
        {
            m_assetType = assetType;
            m_lodNumber = lodNumber;
        }
        public AssetsQuality(AssetsQuality aq)
        {
            Set(aq);
        }
        public void Set(AssetsQuality val)
        {
            m_assetType = val.m_assetType;
            m_lodNumber = val.m_lodNumber;
        }
    }
    /// <summary>
    /// ApplyHighMaterialQuality checks each of these groups in turn. When a high-material path
    /// contains m_resourceNamePart, that group's m_useHighResource decides instead of the profile's
    /// m_highMaterial. If several groups match, the last one in the list decides.
    /// </summary>
    [Serializable]
    public class ResoursesCustomGroup
    {
        public string m_resourceNamePart;
        public bool m_useHighResource;
        public ResoursesCustomGroup(string resourceNamePart, bool useHighResource)
        {
            m_resourceNamePart = resourceNamePart;
            m_useHighResource = useHighResource;
        }
        public ResoursesCustomGroup(ResoursesCustomGroup rcg)
        {
            Set(rcg);
        }
        public void Set(ResoursesCustomGroup val)
        {
            m_resourceNamePart = val.m_resourceNamePart;
            m_useHighResource = val.m_useHighResource;
        }
    }
    /// <summary>
    /// A complete quality profile. Set(Quality) copies another profile deeply. Set(Settings)
    /// derives every field from the player's five graphics setting indices, where 0 means the high
    /// option.
    /// </summary>
    [Serializable]
    public class Quality
    {
        public string m_name; //читаемое в списках имя.


        public bool m_fog;
        public bool m_highMaterial;
        public bool m_highTextureHud;
        public bool m_desableCharacterSenators;
        public bool m_disableShadows;
        public bool m_useHardShadows;
        /// <summary>
        /// ApplyToGameScene writes this to QualitySettings.lodBias. Set(Settings) never assigns it,
        /// so a profile built from user settings keeps the 0.3 initializer.
        /// </summary>
        public float m_unityLodBias = 0.3f;
        public bool m_useHeadLookController = true;
        public bool m_useVariativeSounds = true;
        public bool m_useHalfResolution;
        public bool m_disableGooseLiver;
        public bool m_loadCSAnimsByOneIfNeed;
        public bool m_unuseSomeEffects;
        public bool m_unuseSomeCharacterSounds;
        public bool m_unuseSomeWeaponSounds;
        public QualityType m_sceneQualityType;
        public DisableVoiceQuality m_disableVoiceQuality = new DisableVoiceQuality();
        public DisableOutlineQuality m_disableOutlineQuality = new DisableOutlineQuality();
        public CharacterDeleteTime m_characterDeleteTime = new CharacterDeleteTime();
        public BonesPerVertex m_bonesPerVertex = new BonesPerVertex();
        public PostprocessingEffects m_postprocessingEffects = new PostprocessingEffects();
        public List<AssetsQuality> m_assetsQuality = new List<AssetsQuality>();
        public List<ResoursesCustomGroup> m_resCustomGroups = new List<ResoursesCustomGroup>();

        public Quality()
        {
        }
        public Quality(GraphicsQualitySettings.Settings gqs)
        {
            Set(gqs);
        }
        public Quality(Quality q)
        {
            Set(q);
        }
        /// <summary>
        /// Copies the scalars and calls the nested Set methods. It then rebuilds both lists from
        /// new element instances, so a later change to this profile never reaches the source entry,
        /// such as an element of m_androidQuality. Each list's capacity is set to the source count,
        /// so the adds do not need to grow it.
        /// </summary>
        public void Set(Quality q)
        {
            m_name = q.m_name;
            m_fog = q.m_fog;
            m_highMaterial = q.m_highMaterial;
            m_highTextureHud = q.m_highTextureHud;
            m_desableCharacterSenators = q.m_desableCharacterSenators;
            m_disableShadows = q.m_disableShadows;
            m_useHardShadows = q.m_useHardShadows;
            m_useHeadLookController = q.m_useHeadLookController;
            m_useVariativeSounds = q.m_useVariativeSounds;
            m_useHalfResolution = q.m_useHalfResolution;
            m_disableGooseLiver = q.m_disableGooseLiver;
            m_loadCSAnimsByOneIfNeed = q.m_loadCSAnimsByOneIfNeed;
            m_unuseSomeEffects = q.m_unuseSomeEffects;
            m_unuseSomeCharacterSounds = q.m_unuseSomeCharacterSounds;
            m_unuseSomeWeaponSounds = q.m_unuseSomeWeaponSounds;
            m_sceneQualityType = q.m_sceneQualityType;
            m_disableVoiceQuality.Set(q.m_disableVoiceQuality);
            m_disableOutlineQuality.Set(q.m_disableOutlineQuality);
            m_characterDeleteTime.Set(q.m_characterDeleteTime);
            m_bonesPerVertex.Set(q.m_bonesPerVertex);
            m_postprocessingEffects.Set(q.m_postprocessingEffects);
            // Clearing first keeps entries from an earlier profile out of the rebuilt list.
            m_assetsQuality.Clear();
            m_assetsQuality.Capacity = q.m_assetsQuality.Count;
            foreach (var aq in q.m_assetsQuality)
            {
                m_assetsQuality.Add(new AssetsQuality(aq));
            }
            m_resCustomGroups.Clear();
            m_resCustomGroups.Capacity = q.m_resCustomGroups.Count;
            foreach (var rcg in q.m_resCustomGroups)
            {
                m_resCustomGroups.Add(new ResoursesCustomGroup(rcg));
            }
            m_unityLodBias = q.m_unityLodBias;
        }
        /// <summary>
        /// Each setting index is tested against 0 on its own, and isHigh is reused for each group.
        /// Index 0 selects the high branch and any other value selects the low branch, so the user
        /// path never produces Medium.
        /// </summary>
        public void Set(GraphicsQualitySettings.Settings gqs)
        {
            // A fixed name, which GetLodNumber and GetTexturePath print in their assertion
            // messages for this profile.
            m_name = "User's Quality";

            // Arena quality controls the scene variant, fog and three simplification flags. For
            // example, m_arenaQuality = 0 gives a High scene with fog, and 1 or 2 gives a Low
            // scene without fog.
            bool isHigh = gqs.m_arenaQuality == 0;
            m_sceneQualityType = isHigh ? QualityType.High : QualityType.Low;
            m_fog = isHigh;
            m_disableGooseLiver = !isHigh;
            m_desableCharacterSenators = !isHigh;
            // The material index assigns this flag again further down, and that later value is the
            // one the profile keeps.
            m_loadCSAnimsByOneIfNeed = !isHigh;

            // Character quality controls head look, variative sounds, voices, shadows, outlines,
            // skinning, corpse timing, sound trimming and the LOD and resource lists below.
            isHigh = gqs.m_characterQuality == 0;
            m_useHeadLookController = isHigh;
            m_useVariativeSounds = isHigh;
            m_disableVoiceQuality.m_disableFat = !isHigh;
            m_disableVoiceQuality.m_disableGiant = !isHigh;
            m_disableVoiceQuality.m_disablePlayer = !isHigh;
            m_disableVoiceQuality.m_disableStandard = !isHigh;
            m_disableVoiceQuality.m_disableThin = !isHigh;
            m_disableShadows = !isHigh;
            // Always false here, so ApplyShadows switches every light's shadows off for any
            // profile built from user settings.
            m_useHardShadows = false;
            m_disableOutlineQuality.m_disableOutline = !isHigh;
            m_disableOutlineQuality.m_disablePlayer = !isHigh;
            // Auto stays Auto in both branches. High maps Bone1, Bone2 and Bone4 all to Bone4. Low
            // keeps Bone1 and Bone2 and lowers Bone4 to Bone2.
            m_bonesPerVertex.m_replaceAutoTo = isHigh ? SkinQuality.Auto : SkinQuality.Auto;
            m_bonesPerVertex.m_replaceBone1To = isHigh ? SkinQuality.Bone4 : SkinQuality.Bone1;
            m_bonesPerVertex.m_replaceBone2To = isHigh ? SkinQuality.Bone4 : SkinQuality.Bone2;
            m_bonesPerVertex.m_replaceBone4To = isHigh ? SkinQuality.Bone4 : SkinQuality.Bone2;
            m_characterDeleteTime.m_dead = isHigh ? 6 : 0;
            m_characterDeleteTime.m_stake = isHigh ? 10 : 0;
            m_unuseSomeCharacterSounds = !isHigh;
            m_unuseSomeWeaponSounds = !isHigh;

            // The asset types and resource-name parts are taken from the device's default profile,
            // and only their values depend on character quality. High gives LOD 0 and high
            // resources; low gives LOD 1 and low resources.
            Quality defaultQuality = SingletonGameObject<QualityManager>.Instance.GetDefaultQuality();
            m_assetsQuality.Clear();
            m_assetsQuality.Capacity = defaultQuality.m_assetsQuality.Count;

            foreach (var aq in defaultQuality.m_assetsQuality)
            {
                // For example, a default entry for Character becomes Character with LOD 0 or 1.
                // FreeUnusedLodGeometry then removes 0 or 1 of the leading LOD levels.
                m_assetsQuality.Add(new AssetsQuality(aq.m_assetType, isHigh ? 0 : 1));
            }

            m_resCustomGroups.Clear();
            m_resCustomGroups.Capacity = defaultQuality.m_resCustomGroups.Count;
            foreach (var rcg in defaultQuality.m_resCustomGroups)
            {
                m_resCustomGroups.Add(new ResoursesCustomGroup(rcg.m_resourceNamePart, isHigh));
            }

            // Material quality controls high materials, HUD textures, effect trimming and the
            // final value of m_loadCSAnimsByOneIfNeed.
            isHigh = gqs.m_materialQuality == 0;
            m_highMaterial = isHigh;
            m_highTextureHud = isHigh;
            m_unuseSomeEffects = !isHigh;
            m_loadCSAnimsByOneIfNeed = !isHigh;

            isHigh = gqs.m_postProcessQuality == 0;
            m_postprocessingEffects.m_sunShafts = isHigh;

            // Any resolution index other than 0 makes ApplyHalfResolution halve the screen size.
            isHigh = gqs.m_resolutionQuality == 0;
            m_useHalfResolution = !isHigh;
        }
    }
    /// <summary>
    /// CheckAlliOSPlatform requires m_generation on some entry to cover every Devices value.
    /// </summary>
    [Serializable]
    public class iOSQuality : Quality
    {
        public Devices m_generation;
    }
    [Serializable]
    public class WP8Quality : Quality
    {
        public bool m_isHighMemory;
    }
    /// <summary>
    /// Device thresholds for an Android table entry. A device matches when its CPU maximum
    /// frequency is at least m_processorFrequence × 1000, its graphics points are at least
    /// m_graphicsPoints, and SystemInfo.systemMemorySize (megabytes) is at least m_memory.
    /// </summary>
    [Serializable]
    public class AndroidParam
    {
        public int m_processorFrequence;
        public int m_memory;
        public int m_graphicsPoints;
    }
    [Serializable]
    public class AndroidQuality : Quality
    {
        public AndroidParam m_androidParam = null;
    }
    /// <summary>
    /// GetTexturePath reads this preference. With manual settings, m_highTexture alone decides
    /// whether a high texture is looked up. Without manual settings, the profile's m_highTextureHud
    /// decides.
    /// </summary>
    [Serializable]
    public class TexturePreference
    {
        public bool m_useManualSettings;
        public bool m_highTexture;
    }
    /// <summary>
    /// Assigns a score to a set of graphics card names. Init normalises these names with
    /// GetUnifiedGraphicsDeviceName so they compare equal to the device name, which
    /// GetGraphicPoints normalises the same way.
    /// </summary>
    [Serializable]
    public class GraphicsPoints
    {
        public string m_name;
        public List<string> m_graphicsCards;
        public int m_points;
    }
    //----------
    public enum AssetType
    {
        Character,
    }
    /// <summary>
    /// FreeUnusedLodGeometry uses m_numberOfQuality directly when m_useManualSettings is true.
    /// Otherwise it asks the profile via m_assetType. A count of -1 makes it return without
    /// removing anything.
    /// </summary>
    [Serializable]
    public class LODQuality
    {
        public string m_name;
        public AssetType m_assetType;
        public bool m_useManualSettings;
        [Tooltip("-1 - disable")]
        public int m_numberOfQuality;
    }
    [Serializable]
    public class IOSLODQuality : LODQuality
    {
        public Devices m_generation;
    }
    [Serializable]
    public class AndroidLODQuality : LODQuality
    {
        public AndroidParam m_androidParam = null;
    }

    /// <summary>
    /// The values are explicit, and the three unknown kinds sit at 10001–10003. CheckAlliOSPlatform
    /// asserts that some iOSQuality entry exists for each value, Unknown included.
    /// </summary>
    public enum Devices
    {
        Unknown = 0,
        iPhone3GS = 3,
        iPad1Gen = 7,
        iPhone4 = 8,
        iPodTouch4Gen = 9,
        iPad2Gen = 10,
        iPhone4S = 11,
        iPad3Gen = 12,
        iPhone5 = 13,
        iPodTouch5Gen = 14,
        iPadMini1Gen = 15,
        iPad4Gen = 16,
        iPhoneUnknown = 10000 + 1,
        iPadUnknown = 10000 + 2,
        iPodTouchUnknown = 10000 + 3,
    }
    public enum Platform
    {
        Standalone,
        WSA,
        Android,
        iOS,
        WP8,
    }

    /// <summary>
    /// SetQuality raises this with the previous profile and the new one. The previous one is null
    /// when no profile had been resolved yet.
    /// </summary>
    public Action<Quality, Quality> EventQualityChanged;
#pragma warning disable 169
    [SerializeField]
    private iOSQuality[] m_iOSQuality = null;
    [SerializeField]
    private WP8Quality[] m_WP8Quality = null;
    /// <summary>
    /// GetDefaultQuality scans this table in order and takes the first entry the device satisfies.
    /// Entries therefore belong in order from most to least demanding, and the last entry doubles
    /// as the fallback.
    /// </summary>
    [SerializeField]
    private AndroidQuality[] m_androidQuality = null;
    [SerializeField]
    private AndroidQuality[] m_amazonQuality = null;
    [SerializeField]
    private Quality[] m_wsaQuality = null;
    [SerializeField]
    private Quality m_standaloneQuality = null;

    /// <summary>
    /// Shaders that can stand in for a material's shader in outline swaps. A match is a shader
    /// named either the material's shader name plus " Outline", or that name with " Outline"
    /// removed.
    /// </summary>
    [SerializeField]
    private Shader[] m_shaders = null;
    /// <summary>
    /// UseEffect filters against this list, and GetUnusedCharacterSound and GetUnusedWeaponSound
    /// combine the next two. None of the three applies unless the matching m_unuseSome… flag is
    /// set.
    /// </summary>
    [SerializeField]
    private List<string> m_unusedEffects = null;
    [SerializeField]
    private List<SoundController.SoundType> m_unusedCharacterSounds = null;
    [SerializeField]
    private List<WeaponSoundController.SoundType> m_unusedWeaponSounds = null;
    /// <summary>
    /// GetGraphicPoints scans this table in order. Its last entry also gives the points for a card
    /// it does not list.
    /// </summary>
    [SerializeField]
    private GraphicsPoints[] m_pointsForGraphicsCards = null;
    /// <summary>
    /// Init parses both assets into dictionaries, then unloads them and clears the references.
    /// </summary>
    [SerializeField]
    private TextAsset m_materialXML = null;
    [SerializeField]
    private TextAsset m_textureXML = null;
    [SerializeField, HideInInspector]
    private Platform m_m_standaloneUseLikePlatform = Platform.iOS;
    [SerializeField, HideInInspector]
    private int m_m_standaloneUseLikeQualityIndex = 0;
#pragma warning restore 169

    /// <summary>
    /// Keyed by material name. Key holds the original material and Value holds a copy that uses the
    /// paired shader. The outline methods write Key when enable is true and Value when it is false.
    /// </summary>
    private Dictionary<string, KeyValuePair<Material, Material>> m_materialsForChanges = new Dictionary<string, KeyValuePair<Material, Material>>();

    /// <summary>
    /// Maps a lower-case material or texture name from the XML "Name" attribute to the path in its
    /// "High" child's "Value" attribute.
    /// </summary>
    private Dictionary<string, string> m_materialDict = new Dictionary<string, string>();
    private Dictionary<string, string> m_textureDict = new Dictionary<string, string>();
    /// <summary>
    /// Keyed by the XML name with "_l" removed. ParseXML fills it from both XML assets whenever a
    /// "High" node carries a "Scale" attribute.
    /// </summary>
    private Dictionary<string, int> m_textureScaleDict = new Dictionary<string, int>();
    /// <summary>
    /// Captured in Init before any halving. Both ApplyHalfResolution and RollbackHalfResolution
    /// measure from it.
    /// </summary>
    private Vector2 m_originalResolution = Vector2.zero;

    private bool IsChangingMaterialsDisabled { get; set; }

    /// <summary>
    /// A reference to the chosen table entry, cached after the first lookup. m_currentQuality, by
    /// contrast, is a copy built by GetQuality, or whatever SetQuality last stored.
    /// </summary>
    private Quality m_defaultQuality;
    private Quality m_currentQuality;
    /// <summary>
    /// A shared out slot reused by every dictionary lookup in the outline methods. The value is
    /// only meaningful directly after a successful TryGetValue.
    /// </summary>
    private KeyValuePair<Material, Material> m_pairValue;
    private ResolutionChanger m_resolutionChanger;
    /// <summary>
    /// The parsed CPU maximum frequency, or 0 when the reply does not parse. With 0, only table
    /// entries whose frequency threshold is 0 or less can match.
    /// </summary>
    private int m_cpuFrequency;

    /// <summary>
    /// The order matters. The CPU frequency and the normalised card names must be ready before
    /// GetQuality reaches GetDefaultQuality. m_currentQuality must be set before the blend-weight
    /// switch reads it.
    /// </summary>
    protected override void Init()
    {
        base.Init();
        InitCpuFrequency();
        m_resolutionChanger = new ResolutionChanger();

        ParseXML(m_materialXML, "MaterialInfo", "Material", ref m_materialDict);
        ParseXML(m_textureXML, "TextureInfo", "Texture", ref m_textureDict);

        ResourcesProvider.UnloadAsset(m_materialXML);
        ResourcesProvider.UnloadAsset(m_textureXML);
        m_textureXML = null;
        m_materialXML = null;

        // Normalising the table once here lets GetGraphicPoints compare strings directly on every
        // lookup.
        for (int i = 0; i < m_pointsForGraphicsCards.Length; i++)
        {
            GraphicsPoints point = m_pointsForGraphicsCards[i];
            for (int j = 0; j < point.m_graphicsCards.Count; j++)
            {
                point.m_graphicsCards[j] = GetUnifiedGraphicsDeviceName(point.m_graphicsCards[j]);
            }
        }



        // Called for its side effect of setting m_currentQuality. Several apply methods read that
        // field directly and would fail while it is null.
        GetQuality();

        m_originalResolution = new Vector2(Screen.width, Screen.height);

        // Only the Auto remap sets the global blend weights. When it maps to Auto, no case matches
        // and the current setting stays.
        switch (m_currentQuality.m_bonesPerVertex.m_replaceAutoTo)
        {
            case SkinQuality.Bone1:
                QualitySettings.blendWeights = BlendWeights.OneBone;
                break;
            case SkinQuality.Bone2:
                QualitySettings.blendWeights = BlendWeights.TwoBones;
                break;
            case SkinQuality.Bone4:
                QualitySettings.blendWeights = BlendWeights.FourBones;
                break;
        }

        // DeInit removes both handlers. The PredictionManager one is removed only while that
        // singleton still exists.
        PredictionManager.EventMaterialUnload += OnMaterialUnload;
        StreamAssetMaterial.EventUnload += OnMaterialUnload;
    }

    protected override void DeInit()
    {
        base.DeInit();
        if (SingletonGameObject<PredictionManager>.TryInstance != null)
        {
            PredictionManager.EventMaterialUnload -= OnMaterialUnload;
        }
        StreamAssetMaterial.EventUnload -= OnMaterialUnload;
    }

    /// <summary>
    /// Humans get both the dead and stake times. Lions get only the dead time. Other characters are
    /// left unchanged.
    /// </summary>
    public void ApplyCharacterDeleteTime(Character character)
    {
        if (character.IsHuman())
        {
            var ch = character as CharacterHuman;
            ch.GetLocomotion().GetModeDead().m_deadTime = m_currentQuality.m_characterDeleteTime.m_dead;
            ch.GetLocomotion().GetModeDead().m_stakeTime = m_currentQuality.m_characterDeleteTime.m_stake;
        }
        else if (character.IsLion())
        {
            var ch = character as CharacterLion;
            ch.GetLocomotion().GetModeDead().m_deadTime = m_currentQuality.m_characterDeleteTime.m_dead;
        }
    }
    /// <summary>
    /// Sets the frame size on the first MaterialAnimatedOptionsExtended in the scene.
    /// ApplyToGameScene passes 256×84 for high materials and 128×42 otherwise.
    /// </summary>
    private void ApplyCrowdQuality(int width, int height)
    {
        List<MaterialAnimatedOptionsExtended> objects = Utils.GetAllComponentsInScene<MaterialAnimatedOptionsExtended>();
        objects[0].m_frameWidth = width;
        objects[0].m_frameHeight = height;
    }

    /// <summary>
    /// Used for renderers that appear after the scene was set up. Both targets carry
    /// Conditional("MP_CLIENT"), so without that symbol the calls compile away and this does
    /// nothing.
    /// </summary>
    public void ApplyDynamicHighMaterialQuality(Renderer[] renders)
    {
        if (m_currentQuality.m_highMaterial)
        {
            ApplyHighMaterialQuality(renders);
        }
        else
        {
            ApplyLowMaterialQuality(renders);
        }
    }
    public void CollectDynamicOutlineShader(Target target)
    {
        // Copies are only added once the dictionary already has entries, which means after
        // ApplyToGameScene collected outline materials for the scene. A character target takes
        // priority over a cutter.
        if (m_currentQuality.m_disableOutlineQuality.m_disableOutline && m_materialsForChanges.Count > 0)
        {
            Character character = target.GetCharacter();
            if (character != null)
            {
                AddMaterialCopyForOutline(target.GetCharacter());
            }
            else if (target.GetCutter() != null)
            {
                AddMaterialCopyForOutline(target.GetCutter());
            }
        }
    }
    public void CollectDynamicOutlineShader(CharacterFrontend target)
    {
        if (m_currentQuality.m_disableOutlineQuality.m_disablePlayer)
        {
            AddMaterialCopyForOutline(target);
        }
    }
    /// <summary>
    /// Removes the HeadLookController when the profile turns head look off. DestroyImmediate makes
    /// the component disappear at once instead of at the end of the frame.
    /// </summary>
    public void ApplyHeadLookController(GameObject character)
    {
        if (!GetQuality().m_useHeadLookController)
        {
            HeadLookController control = character.GetComponent<HeadLookController>();
            if (control != null)
            {
                DestroyImmediate(control);
            }
        }
    }
    /// <summary>
    /// For each material whose name, without " (Instance)", ends in "_L", it looks up the
    /// lower-case name in m_materialDict and loads the mapped material synchronously. This happens
    /// when the profile allows high materials, or when a matching custom group overrides that
    /// choice.
    /// </summary>
    [Conditional("MP_CLIENT")]
    public void ApplyHighMaterialQuality(Renderer[] renders)
    {
        int length = renders.Length;
        for (int i = 0; i < length; i++)
        {
            Renderer render = renders[i];
            // sharedMaterials is read twice so that one array keeps the old materials for
            // comparison after the other has been edited.
            Material[] materials = render.sharedMaterials;
            Material[] materialsToUnload = render.sharedMaterials;

            bool hasChanged = false;
            for (int j = 0; j < materials.Length; j++)
            {
                // For example, "Sand_L (Instance)" becomes "Sand_L", and the dictionary is then
                // searched for "sand_l".
                string name = materials[j].name.DeleteSuffix(" (Instance)");
                if (name.EndsWith("_L"))
                {
                    string resultName = null;
                    string lowerName = name.ToLower();
                    m_materialDict.TryGetValue(lowerName, out resultName);
                    hasChanged = m_currentQuality.m_highMaterial;
                    foreach (ResoursesCustomGroup cg in m_currentQuality.m_resCustomGroups)
                    {
                        if (resultName.Contains(cg.m_resourceNamePart))
                        {
                            hasChanged = cg.m_useHighResource;
                        }
                    }
                    if (hasChanged)
                    {
                        Material m = ResourcesProvider.LoadSync(resultName, typeof(Material)) as Material;
                        materials[j] = m;
                    }
                }
            }
            // The new array is assigned before unloading, so the renderer no longer refers to the
            // materials being released.
            render.sharedMaterials = materials;
            for (int j = 0; j < materialsToUnload.Length; j++)
            {
                // Unchanged slots are skipped. A plain "_L" asset is unloaded as an asset, while a
                // runtime " (Instance)" copy is destroyed.
                if (materials[j] == materialsToUnload[j]) continue;
                if (materialsToUnload[j].name.EndsWith("_L"))
                {
                    UnloadMaterial(materialsToUnload[j], false);
                }
                else if (materialsToUnload[j].name.EndsWith("_L (Instance)"))
                {
                    UnloadMaterial(materialsToUnload[j], true);
                }
            }
        }
    }
    /// <summary>
    /// Rewrites each renderer's skin quality through the profile's remap table. For example, with
    /// the low user table a Bone4 mesh becomes Bone2 and a Bone1 mesh stays Bone1.
    /// </summary>
    public void ApplySkinnedMeshRendererQuality(SkinnedMeshRenderer[] renderers)
    {
        Quality quality = GetQuality();
        foreach (var skMeshRend in renderers)
        {
            switch (skMeshRend.quality)
            {
                case SkinQuality.Auto:
                    skMeshRend.quality = quality.m_bonesPerVertex.m_replaceAutoTo;
                    break;
                case SkinQuality.Bone1:
                    skMeshRend.quality = quality.m_bonesPerVertex.m_replaceBone1To;
                    break;
                case SkinQuality.Bone2:
                    skMeshRend.quality = quality.m_bonesPerVertex.m_replaceBone2To;
                    break;
                case SkinQuality.Bone4:
                    skMeshRend.quality = quality.m_bonesPerVertex.m_replaceBone4To;
                    break;
                default:
                    Assert.Throw("Unknown SkinQuality " + skMeshRend.quality, skMeshRend);
                    break;
            }
        }
    }
    /// <summary>
    /// Swaps each "_H" material for its low variant. It rewrites the last two characters of both
    /// the lookup key and the found path to "_l". For example, "Rock_H" is looked up as "rock_l",
    /// and a path ending in "_H" is loaded as the same path ending in "_l". Custom groups play no
    /// part here.
    /// </summary>
    [Conditional("MP_CLIENT")]
    public void ApplyLowMaterialQuality(Renderer[] renders)
    {
        int length = renders.Length;
        for (int i = 0; i < length; i++)
        {
            Renderer render = renders[i];
            Material[] materials = render.sharedMaterials;
            Material[] materialsToUnload = render.sharedMaterials;

            for (int j = 0; j < materials.Length; j++)
            {
                string name = materials[j].name.DeleteSuffix(" (Instance)");
                if (name.EndsWith("_H"))
                {
                    string resultName = null;
                    string lowerName = name.ToLower();
                    lowerName = lowerName.Substring(0, lowerName.Length - 2) + "_l";
                    m_materialDict.TryGetValue(lowerName, out resultName);
                    resultName = resultName.Substring(0, resultName.Length - 2) + "_l";
                    Material m = ResourcesProvider.LoadSync(resultName, typeof(Material)) as Material;
                    materials[j] = m;
                }
            }
            render.sharedMaterials = materials;
            // Each "_H" slot was replaced above, so every old "_H" material is released: an asset
            // by unloading it, an " (Instance)" copy by destroying it.
            for (int j = 0; j < materialsToUnload.Length; j++)
            {
                if (materialsToUnload[j].name.EndsWith("_H"))
                {
                    UnloadMaterial(materialsToUnload[j], false);
                }
                else if (materialsToUnload[j].name.EndsWith("_H (Instance)"))
                {
                    UnloadMaterial(materialsToUnload[j], true);
                }
            }
        }
    }
    /// <summary>
    /// Low scene quality removes the "ArenaAsh" child found anywhere under the player.
    /// </summary>
    private void ApplyOther()
    {
        Quality quality = GetQuality();
        if (quality.m_sceneQualityType == QualityType.Low)
        {
            GameObject ash = Utils.FindChildRecursive(SingletonManual<CharacterManager>.Instance.GetPlayer().gameObject, "ArenaAsh");
            DestroyImmediate(ash);
        }
    }
    /// <summary>
    /// Swaps outline material pairs on a human's body and helmet renderers. When enabling, it
    /// registers each swapped mesh with the body or helmet OutlineAnimationController. The code
    /// expects at least two controllers when the helmet is present, and tells them apart by
    /// "Helmet" in their names.
    /// </summary>
    private void ApplyOutlineForCharacter(Character c, bool enable)
    {
        Renderer[] rendereres = c.GetComponentsInChildren<Renderer>(true);
        if (rendereres == null) return;

        OutlineAnimationController mainOAC = null;
        OutlineAnimationController helmetOAC = null;
        OutlineAnimationController[] oac = c.GetComponentsInChildren<OutlineAnimationController>(true);

        if (!c.GetHealth().IsDead())
        {
            mainOAC = oac[0].name.Contains("Helmet") ? oac[1] : oac[0];
            helmetOAC = oac[1].name.Contains("Helmet") ? oac[1] : oac[0];
        }
        else
        {
            // Cut-off and hidden parts are merged into one CharacterPart mask. When the helmet is
            // gone from a dead body, only the first controller is used, as the body controller.
            CharacterPart cutOff = (CharacterPart)(byte)(c.GetReceivePunch().m_partCutoff | c.GetReceivePunch().m_partHide);
            if (!cutOff.HasFlag(CharacterPart.Helmet))
            {
                mainOAC = oac[0].name.Contains("Helmet") ? oac[1] : oac[0];
                helmetOAC = oac[1].name.Contains("Helmet") ? oac[1] : oac[0];
            }
            else
            {
                mainOAC = oac[0];
            }
        }

        List<GameObject> meshSolids = new List<GameObject>();

        for (int i = 0; i < rendereres.Length; i++)
        {
            // With low materials, only the exact names listed pass. With high materials, any name
            // containing "mesh_solid" or "Helmet_mesh", or exactly "render", passes, which
            // includes other LOD variants.
            if (rendereres[i].name != "mesh_solid" && rendereres[i].name != "mesh_solid_LOD_01" &&
                rendereres[i].name != "Helmet_mesh" && rendereres[i].name != "Helmet_mesh_LOD_01" &&
                rendereres[i].name != "render" && !m_currentQuality.m_highMaterial)
            {
                continue;
            }
            else if (!rendereres[i].name.Contains("mesh_solid") && !rendereres[i].name.Contains("Helmet_mesh") && rendereres[i].name != "render")
            {
                continue;
            }

            Material[] mats = rendereres[i].sharedMaterials;
            for (int j = 0; j < mats.Length; j++)
            {
                // While material changes are disabled, the array is written back unchanged, and no
                // meshes are collected for the controllers.
                if (IsChangingMaterialsDisabled) continue;
                if (enable)
                {
                    if (m_materialsForChanges.TryGetValue(mats[j].name, out m_pairValue))
                    {
                        mats[j] = m_pairValue.Key;
                        if (rendereres[i].name != "render")
                        {
                            // Only body and helmet meshes become outline objects; the "render"
                            // renderer gets its materials swapped but no controller entry.
                            meshSolids.Add(rendereres[i].gameObject);
                        }
                    }
                }
                else
                {
                    if (m_materialsForChanges.TryGetValue(mats[j].name, out m_pairValue))
                    {
                        mats[j] = m_pairValue.Value;
                    }
                }
            }
            rendereres[i].sharedMaterials = mats;
        }

        if (enable)
        {
            foreach (var o in meshSolids)
            {
                OutlineAnimationController.OutlineObjects outlineObject = new OutlineAnimationController.OutlineObjects();
                outlineObject.m_meshObject = o;
                if (o.name.Contains("Helmet"))
                {
                    helmetOAC.m_outlineObjects.Add(outlineObject);
                    helmetOAC.Restart();
                    helmetOAC.enabled = true;
                }
                else
                {
                    mainOAC.m_outlineObjects.Add(outlineObject);
                    mainOAC.Restart();
                    mainOAC.enabled = true;
                }
            }
        }
        else
        {
            // When disabling, the controllers are only restarted. Their outline object lists keep
            // the entries they already had.
            if (helmetOAC) helmetOAC.Restart();
            if (mainOAC) mainOAC.Restart();
        }
    }
    /// <summary>
    /// Every material under a frontend character must have a registered pair, and any material
    /// without one raises an assertion.
    /// </summary>
    private void ApplyOutlineForCharacterFrontend(Component c, bool enable)
    {
        Renderer[] rendereres = c.GetComponentsInChildren<Renderer>(true);

        for (int i = 0; i < rendereres.Length; i++)
        {
            Material[] mats = rendereres[i].sharedMaterials;
            for (int j = 0; j < mats.Length; j++)
            {
                if (m_materialsForChanges.TryGetValue(mats[j].name, out m_pairValue))
                {
                    mats[j] = enable ? m_pairValue.Key : m_pairValue.Value;
                }
                else
                {
                    Assert.Throw("CharacterFrontend wrong " + mats[j], null);
                }
            }
            rendereres[i].sharedMaterials = mats;
        }
    }
    /// <summary>
    /// Uses the same renderer name filter as the human version but touches no outline controllers.
    /// </summary>
    private void ApplyOutlineForPlayer(Character c, bool enable)
    {
        Renderer[] rendereres = c.GetComponentsInChildren<Renderer>(true);
        if (rendereres == null) return;


        for (int i = 0; i < rendereres.Length; i++)
        {
            if (rendereres[i].name != "mesh_solid" && rendereres[i].name != "mesh_solid_LOD_01" &&
                rendereres[i].name != "Helmet_mesh" && rendereres[i].name != "Helmet_mesh_LOD_01" &&
                rendereres[i].name != "render" && !m_currentQuality.m_highMaterial)
            {
                continue;
            }
            else if (!rendereres[i].name.Contains("mesh_solid") && !rendereres[i].name.Contains("Helmet_mesh") && rendereres[i].name != "render")
            {
                continue;
            }

            Material[] mats = rendereres[i].sharedMaterials;
            for (int j = 0; j < mats.Length; j++)
            {
                if (enable)
                {
                    if (m_materialsForChanges.TryGetValue(mats[j].name, out m_pairValue))
                    {
                        mats[j] = m_pairValue.Key;
                    }
                }
                else
                {
                    if (m_materialsForChanges.TryGetValue(mats[j].name, out m_pairValue))
                    {
                        mats[j] = m_pairValue.Value;
                    }
                }
            }
            rendereres[i].sharedMaterials = mats;
        }
    }
    /// <summary>
    /// Renderers whose name contains "Base_" or is exactly "cutter" become outline objects on the
    /// cutter's own OutlineAnimationController.
    /// </summary>
    private void ApplyOutlineForCutter(Cutter c, bool enable)
    {
        Renderer[] rendereres = c.GetComponentsInChildren<Renderer>(true);
        if (rendereres == null) return;

        OutlineAnimationController oac = c.GetComponent<OutlineAnimationController>();

        List<GameObject> meshSolids = new List<GameObject>();

        for (int i = 0; i < rendereres.Length; i++)
        {
            Material[] mats = rendereres[i].sharedMaterials;
            for (int j = 0; j < mats.Length; j++)
            {
                if (enable)
                {
                    if (m_materialsForChanges.TryGetValue(mats[j].name, out m_pairValue))
                    {
                        mats[j] = m_pairValue.Key;
                        if (rendereres[i].name.Contains("Base_") || rendereres[i].name == "cutter")
                        {
                            meshSolids.Add(rendereres[i].gameObject);
                        }
                    }
                }
                else
                {
                    if (m_materialsForChanges.TryGetValue(mats[j].name, out m_pairValue))
                    {
                        mats[j] = m_pairValue.Value;
                    }
                }
            }
            rendereres[i].sharedMaterials = mats;
        }

        if (enable)
        {
            foreach (var o in meshSolids)
            {
                OutlineAnimationController.OutlineObjects outlineObject = new OutlineAnimationController.OutlineObjects();
                outlineObject.m_meshObject = o;
                oac.m_outlineObjects.Add(outlineObject);
                oac.Restart();
                oac.enabled = true;
            }
        }
        else
        {
            oac.Restart();
        }
    }
    private void ApplyOutlineForLion(Character c, bool enable)
    {
    }
    /// <summary>
    /// Swaps pairs on every renderer under the macler, with no name filter and no controller
    /// updates.
    /// </summary>
    private void ApplyOutlineForMacler(MaclerController macler, bool enable)
    {
        Renderer[] rendereres = macler.GetComponentsInChildren<Renderer>(true);
        if (rendereres == null)
            return;

        for (int i = 0; i < rendereres.Length; i++)
        {
            Material[] mats = rendereres[i].sharedMaterials;
            for (int j = 0; j < mats.Length; j++)
            {
                if (enable)
                {
                    if (m_materialsForChanges.TryGetValue(mats[j].name, out m_pairValue))
                    {
                        mats[j] = m_pairValue.Key;
                    }
                }
                else
                {
                    if (m_materialsForChanges.TryGetValue(mats[j].name, out m_pairValue))
                    {
                        mats[j] = m_pairValue.Value;
                    }
                }
            }
            rendereres[i].sharedMaterials = mats;
        }
    }

    /// <summary>
    /// Does nothing unless outlines are disabled in the profile. Otherwise it routes by target
    /// kind: the player needs m_disablePlayer as well, humans and lions have their own methods, and
    /// targets without a character fall through to the cutter path.
    /// </summary>
    [Conditional("MP_CLIENT")]
    public void ApplyOutlineShader(Target target, bool enable)
    {
        if (!m_currentQuality.m_disableOutlineQuality.m_disableOutline) return;
        Character c = target.GetCharacter();
        if (c != null)
        {
            if (c.IsPlayer())
            {
                if (m_currentQuality.m_disableOutlineQuality.m_disablePlayer)
                {
                    ApplyOutlineForPlayer(c, enable);
                }
            }
            else if (c.IsHuman())
            {
                ApplyOutlineForCharacter(c, enable);
            }
            else if (c.IsLion())
            {
                ApplyOutlineForLion(c, enable);
            }
        }
        else if (target.GetCutter() != null)
        {
            ApplyOutlineForCutter(target.GetCutter(), enable);
        }
    }
    /// <summary>
    /// This overload checks only m_disablePlayer, not m_disableOutline.
    /// </summary>
    public void ApplyOutlineShader(CharacterFrontend target, bool enable)
    {
        if (m_currentQuality.m_disableOutlineQuality.m_disablePlayer)
        {
            ApplyOutlineForCharacterFrontend(target, enable);
        }
    }
    /// <summary>
    /// Returns true when the character ends up without voice handling. That is the case for lions,
    /// or when a VoiceController was found and destroyed. Bosses always keep theirs. An unknown
    /// type raises an assertion and is then treated as disabled.
    /// </summary>
    public bool ApplyVoiceController(Character character)
    {
        bool disableVoiceController = false;
        switch (character.GetCharacterType())
        {
            case Character.Type.AI_Fat:
                if (m_currentQuality.m_disableVoiceQuality.m_disableFat) disableVoiceController = true;
                break;
            case Character.Type.AI_Giant:
                if (m_currentQuality.m_disableVoiceQuality.m_disableGiant) disableVoiceController = true;
                break;
            case Character.Type.AI_Standard:
                if (m_currentQuality.m_disableVoiceQuality.m_disableStandard) disableVoiceController = true;
                break;
            case Character.Type.AI_Thin:
                if (m_currentQuality.m_disableVoiceQuality.m_disableThin) disableVoiceController = true;
                break;
            case Character.Type.Player_Standard:
            case Character.Type.MP_Standard:
                if (m_currentQuality.m_disableVoiceQuality.m_disablePlayer) disableVoiceController = true;
                break;
            case Character.Type.AI_Lion:
                return true;
            case Character.Type.AI_Boss_Druid:
            case Character.Type.AI_Boss_Kolhid:
            case Character.Type.AI_Boss_Berserker:
            case Character.Type.AI_Boss_Spiculus:
                return false;
            default:
                Assert.Throw("Unknown character type " + character.GetCharacterType(), null);
                disableVoiceController = true;
                break;
        }
        if (disableVoiceController)
        {
            VoiceController vc = character.GetComponent<VoiceController>();
            if (vc != null)
            {
                DestroyImmediate(vc);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Registers, once per material name, the original material paired with a copy whose shader is
    /// the first matching entry of m_shaders. For example, a material on "X" pairs with a shader
    /// named "X Outline", and one on "X Outline" pairs with "X".
    /// </summary>
    private void AddMaterialCopyForOutline(Component root)
    {
        Renderer[] objs = root.GetComponentsInChildren<Renderer>(true);

        foreach (var obj in objs)
        {
            foreach (var mat in obj.sharedMaterials)
            {
                foreach (var shader in m_shaders)
                {
                    string originalShaderOutlineName = mat.shader.name + " Outline";
                    string originalShaderName = mat.shader.name.DeleteSuffix(" Outline");
                    if (shader.name == originalShaderOutlineName || shader.name == originalShaderName)
                    {
                        // The first registration for a name wins, so materials sharing a name
                        // share one copy.
                        if (!m_materialsForChanges.ContainsKey(mat.name))
                        {
                            Material mat1 = new Material(mat);
                            mat1.shader = shader;
                            m_materialsForChanges.Add(mat.name, new KeyValuePair<Material, Material>(mat, mat1));
                        }
                        // Stops at the first matching shader, so the order of m_shaders decides
                        // between candidates.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Editor-only check: each Devices value, compared as an int, must appear as some iOS entry's
    /// m_generation.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void CheckAlliOSPlatform()
    {
        Array devices = Enum.GetValues(typeof(Devices));

        foreach (int device in devices)
        {
            bool foundType = false;
            foreach (var iOS in m_iOSQuality)
            {
                if (device == (int)iOS.m_generation)
                {
                    foundType = true;
                    break;
                }
            }
            if (!foundType)
            {
                Assert.Throw(((Devices)device).ToString() + " not found in QualityManager", this);
            }
        }
    }
    /// <summary>
    /// Passes enable = false for every cutter and for the macler, which writes the Value copies.
    /// Characters are not handled here.
    /// </summary>
    private void DisableOutline()
    {
        List<Cutter> cutters = SingletonManual<CutterManager>.Instance.GetCutters();
        foreach (Cutter cutter in cutters)
        {
            Target target = new Target(cutter);
            ApplyOutlineShader(target, false);
        }
        ApplyOutlineForMacler(SingletonManual<CharacterManager>.Instance.GetMacler(), false);
    }
    /// <summary>
    /// Destroys the leading LOD objects of an object. The count comes from the manual setting when
    /// it is enabled, and otherwise from the current profile for the asset type.
    /// </summary>
    public void FreeUnusedLodGeometry(GeometrySwitchingOptions options)
    {
        int levelsToRemove = 0;
        if (options.GetCurrentLODQuality().m_useManualSettings)
        {
            levelsToRemove = options.GetCurrentLODQuality().m_numberOfQuality;
        }
        else
        {
            levelsToRemove = SingletonGameObject<QualityManager>.Instance.GetLodNumber(options.GetCurrentLODQuality().m_assetType);
        }

        if (levelsToRemove == -1)
        {
            return;
        }

        var geometry = options.GetObjects();
        var dists = options.GetDistance();
        OutlineAnimationController oac = options.GetComponent<OutlineAnimationController>();
        for (int i = 0; i < levelsToRemove; i++)
        {
            // The outline entry that points at the object about to be destroyed is removed first,
            // so the controller keeps no entry for a destroyed mesh.
            if (oac)
            {
                var outlineObjects = oac.m_outlineObjects;
                for (int j = 0; j < outlineObjects.Count; j++)
                {
                    if (outlineObjects[j].m_meshObject == geometry[0])
                    {
                        outlineObjects.RemoveAt(j);
                        break;
                    }
                }
            }
            DestroyImmediate(geometry[0]);
            geometry.RemoveAt(0);
            // Each pass drops the nearest LOD object and the second-to-last distance, so the
            // remaining distances shift down one level. With levelsToRemove = 2, levels 0 and 1 are
            // destroyed and level 2 becomes the first.
            dists.RemoveAt(dists.Count - 2);
        }
    }
    /// <summary>
    /// Returns the value read in Init, or 0 if that reply did not parse.
    /// </summary>
    public int GetCpuFrequency()
    {
        return m_cpuFrequency;
    }
    /// <summary>
    /// Calls "GetCat" on the Java activity's static Instance with the Linux sysfs path for cpu0's
    /// maximum frequency. The kernel reports that file in kHz, so a table threshold of 1500 needs a
    /// reading of at least 1,500,000.
    /// </summary>
    private void InitCpuFrequency()
    {
        AndroidJavaClass acj = new AndroidJavaClass("com.integrationunityactivity.MainIGActivity");
        AndroidJavaObject aj = acj.CallStatic<AndroidJavaObject>("Instance");
        string result = aj.Call<string>("GetCat", "/sys/devices/system/cpu/cpu0/cpufreq/cpuinfo_max_freq");

        int temp;
        if (int.TryParse(result, out temp))
            m_cpuFrequency = temp;
        else
            m_cpuFrequency = 0;
    }
    /// <summary>
    /// Appends the suffix for the profile's scene type. For example, "Arena" with a Low profile
    /// gives "Arena_L".
    /// </summary>
    public string GetLevelName(string levelName)
    {
        Quality quality = GetQuality();
        switch (quality.m_sceneQualityType)
        {
            case QualityType.High:
                return levelName + "_H";
            case QualityType.Medium:
                return levelName + "_M";
            case QualityType.Low:
                return levelName + "_L";
            default:
                Assert.Throw("Something wrong with QualityType", null);
                return null;
        }
    }
    /// <summary>
    /// Returns the LOD count of the first entry for the type. If no entry exists, it raises an
    /// assertion and returns -1, and FreeUnusedLodGeometry then keeps all levels.
    /// </summary>
    public int GetLodNumber(AssetType type)
    {
        Quality quality = m_currentQuality;
        foreach (var a in quality.m_assetsQuality)
        {
            if (a.m_assetType == type)
            {
                return a.m_lodNumber;
            }
        }
        Assert.Throw(String.Format("Device '{0}':  LOD of type '{1}' is missing in QualityManager", quality.m_name, type), null);
        return -1;
    }
    /// <summary>
    /// Matches the Android LOD table with the same rule GetDefaultQuality uses for profiles, but
    /// does not cache the result, so each call scans the table again.
    /// </summary>
    public LODQuality GetLODQuality(IOSLODQuality[] iOSLODQuality,
                                                   AndroidLODQuality[] androidLODQuality)
    {
        LODQuality device = null;

        int graphicsPoints = GetGraphicPoints();
        int device_memory = SystemInfo.systemMemorySize;
        // A memory size of 0 or less becomes int.MaxValue, so an unknown memory size never fails a
        // threshold.
        if (device_memory <= 0)
        {
            device_memory = int.MaxValue;
        }

        for (int i = 0; i < androidLODQuality.Length; i++)
        {
            if (m_cpuFrequency >= androidLODQuality[i].m_androidParam.m_processorFrequence * 1000 &&
                graphicsPoints >= androidLODQuality[i].m_androidParam.m_graphicsPoints &&
                device_memory >= androidLODQuality[i].m_androidParam.m_memory)
            {
                device = androidLODQuality[i];
                break;
            }
        }

        // If no profile matches, this falls back to the last, least demanding entry of the LOD
        // array, as GetDefaultQuality does.
        if (device == null)
        {
            device = androidLODQuality[androidLODQuality.Length - 1];
        }

        return device;
    }
    /// <summary>
    /// Rewrites textureName in place. It is always lower-cased. On a hit it becomes the mapped path
    /// and the method returns true. On a miss TryGetValue sets it to null, an assertion is raised,
    /// and the method returns false.
    /// </summary>
    public bool GetTexturePath(ref string textureName, TexturePreference tp)
    {
        string originalName = textureName;
        textureName = textureName.ToLower();

        // A manual request for high textures looks the name up. Without manual settings, the
        // profile's HUD flag decides. A manual request for low textures returns false and keeps
        // the lower-cased name.
        if (tp.m_useManualSettings && tp.m_highTexture)
        {
            if (m_textureDict.TryGetValue(textureName, out textureName))
            {
                return true;
            }
            else
            {
                Assert.Throw(String.Format("Device '{0}':  Texture '{1}' is missing in QualityManager", m_currentQuality.m_name, originalName), null);
            }
        }
        else if (m_currentQuality.m_highTextureHud && !tp.m_useManualSettings)
        {
            if (m_textureDict.TryGetValue(textureName, out textureName))
            {
                return true;
            }
            else
            {
                Assert.Throw(String.Format("Device '{0}':  Texture '{1}' is missing in QualityManager", m_currentQuality.m_name, originalName), null);
            }
        }
        return false;
    }
    /// <summary>
    /// Callers must only ask for names whose XML "High" node had a "Scale" attribute, since the
    /// indexer throws for a missing key.
    /// </summary>
    public int GetTextureScale(string name)
    {
        return m_textureScaleDict[name.ToLower()];
    }
    /// <summary>
    /// Same contract as GetTexturePath without the preference: a lower-cased name that maps to a
    /// path on success, and null with false on a miss.
    /// </summary>
    public bool GetMaterialPath(ref string materialName)
    {
        materialName = materialName.ToLower();
        if (m_materialDict.TryGetValue(materialName, out materialName))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// With high materials, "Materials/Sand_L" becomes "Materials/Sand_H". Otherwise the path is
    /// returned unchanged.
    /// </summary>
    public string GetMaterialPathByPath(string materialPath)
    {
        if (GetQuality().m_highMaterial)
        {
            materialPath = materialPath.DeleteSuffix("_L") + "_H";
        }
        return materialPath;
    }
    /// <summary>
    /// Returns the cached table entry itself, not a copy, so callers that change it change the
    /// table entry.
    /// </summary>
    public QualityManager.Quality GetDefaultQuality()
    {
        if (m_defaultQuality == null)
        {
            int graphicsPoints = GetGraphicPoints();
            int device_memory = SystemInfo.systemMemorySize;
            if (device_memory <= 0)
            {
                device_memory = int.MaxValue;
            }

            // The first entry that satisfies all three thresholds wins.
            for (int i = 0; i < (m_androidQuality.Length); i++)
            {
                if (m_cpuFrequency >= m_androidQuality[i].m_androidParam.m_processorFrequence * 1000 &&
                    graphicsPoints >= m_androidQuality[i].m_androidParam.m_graphicsPoints &&
                    device_memory >= m_androidQuality[i].m_androidParam.m_memory)
                {
                    m_defaultQuality = m_androidQuality[i];
                    break;
                }
            }

            // No profile matched, so the last, least demanding entry is used (a plain one when the
            // scene gives no table).
            if (m_defaultQuality == null)
            {
                m_defaultQuality = m_androidQuality.Length > 0 ? m_androidQuality[m_androidQuality.Length - 1] : new Quality();
            }
        }
        return m_defaultQuality;
    }
    /// <summary>
    /// The first call fixes the profile. Saved user settings take priority; otherwise a copy of the
    /// default is used. Only SetQuality replaces the profile after that.
    /// </summary>
    public Quality GetQuality()
    {
        if (m_currentQuality == null)
        {
            if (Profile.Instance.GetGraphicsQualitySettings().GetIsUsed())
            {
                m_currentQuality = new Quality(Profile.Instance.GetGraphicsQualitySettings().GetCurrentQuality());
            }
            else
            {
                m_currentQuality = new Quality(GetDefaultQuality());
            }
        }
        return m_currentQuality;
    }

    /// <summary>
    /// Expects a root element named header whose children carry a "Name" attribute and a "High"
    /// child with a "Value" attribute and an optional "Scale" attribute. Each name is recorded
    /// once.
    /// </summary>
    private void ParseXML(TextAsset xml, string header, string nodeName, ref Dictionary<string, string> dictionary)
    {
        // A scene without the quality table keeps the names unchanged.
        if (xml == null || string.IsNullOrEmpty(xml.text))
        {
            return;
        }
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.LoadXml(xml.text);
        XmlNode mainnode = xmlDocument[header];
        foreach (XmlNode node in mainnode)
        {
            string keyName = node.Attributes["Name"].Value;
            string valueName = node["High"].Attributes["Value"].Value;
            string oldValue;

            // A repeated name raises an assertion. If execution continues, Dictionary.Add throws
            // on the duplicate key.
            if (dictionary.TryGetValue(keyName, out oldValue))
            {
                Assert.Throw(oldValue + " exist in " + header + " now", null);
            }
            if (node["High"].HasAttribute("Scale"))
            {
                m_textureScaleDict.Add(keyName.DeleteSuffix("_l"), Int32.Parse(node["High"].Attributes["Scale"].Value));
            }
            dictionary.Add(keyName, valueName);
        }
    }
    /// <summary>
    /// Every effect is allowed unless the profile trims effects, in which case names in
    /// m_unusedEffects are refused.
    /// </summary>
    public bool UseEffect(string effectName)
    {
        if (GetQuality().m_unuseSomeEffects)
        {
            return !m_unusedEffects.Contains(effectName);
        }
        else return true;
    }
    /// <summary>
    /// ORs the listed flag values into one mask. For example, two listed types give both bits set,
    /// and a profile without trimming gives None.
    /// </summary>
    public SoundController.SoundType GetUnusedCharacterSound()
    {
        SoundController.SoundType unsed = SoundController.SoundType.None;

        if (GetQuality().m_unuseSomeCharacterSounds)
        {
            foreach (SoundController.SoundType type in m_unusedCharacterSounds)
            {
                unsed |= type;
            }
        }
        return unsed;
    }
    public WeaponSoundController.SoundType GetUnusedWeaponSound()
    {
        WeaponSoundController.SoundType unsed = WeaponSoundController.SoundType.None;
        if (GetQuality().m_unuseSomeWeaponSounds)
        {
            foreach (WeaponSoundController.SoundType type in m_unusedWeaponSounds)
            {
                unsed |= type;
            }
        }
        return unsed;
    }
    /// <summary>
    /// Empties the outline pairs so collection starts again for the new scene. It then remaps skin
    /// quality on every skinned renderer present before respawns.
    /// </summary>
    public void ApplyToGameSceneBeforeRespawns()
    {
        m_materialsForChanges.Clear();
        ApplySkinnedMeshRendererQuality(Utils.GetAllComponentsInScene<SkinnedMeshRenderer>().ToArray());
    }
    /// <summary>
    /// Lights get hard shadows only when the profile asks for them and the game is not in MP
    /// real-time mode. Otherwise every light gets no shadows.
    /// </summary>
    private void ApplyShadows()
    {
        List<Light> lights = Utils.GetAllComponentsInScene<Light>();
        bool useShadows = m_currentQuality.m_useHardShadows;
        useShadows &= !SingletonGameObject<GameManager>.Instance.IsMPRealTimeMode();

        foreach (var light in lights)
        {
            light.shadows = useShadows ? LightShadows.Hard : LightShadows.None;
        }
    }
    /// <summary>
    /// Does nothing until a profile is resolved. Unlike ApplyToGameScene, it leaves fog, LOD bias,
    /// skybox, crowd and outlines alone.
    /// </summary>
    public void ApplyToFrontend()
    {
        if (m_currentQuality != null)
        {
            ApplyShadows();

            List<Camera> cameras = Utils.GetAllComponentsInScene<Camera>();
            for (int i = 0, n = cameras.Count; i < n; ++i)
            {
                ApplyPostprocessingEffects(cameras[i]);
            }
            ApplyDynamicHighMaterialQuality(Utils.GetAllComponentsInScene<Renderer>().ToArray());

        }
    }
    /// <summary>
    /// Applies shadows, fog, LOD bias and sun shafts on the CameraManager cameras. It then swaps
    /// materials, skybox and crowd frame size, collects and applies outline pairs, and runs the
    /// low-scene cleanup. Unused assets are unloaded even when no profile is set.
    /// </summary>
    public void ApplyToGameScene()
    {
        if (m_currentQuality != null)
        {
            ApplyShadows();

            RenderSettings.fog = m_currentQuality.m_fog;
            QualitySettings.lodBias = m_currentQuality.m_unityLodBias;


            List<Camera> cameras = SingletonManual<CameraManager>.Instance.GetCameras();
            for (int i = 0, n = cameras.Count; i < n; ++i)
            {
                ApplyPostprocessingEffects(cameras[i]);
            }

            List<Renderer> rendereres = Utils.GetAllComponentsInScene<Renderer>();
            if (m_currentQuality.m_highMaterial)
            {
                ApplyHighMaterialQuality(rendereres.ToArray());
            }
            else
            {
                ApplyLowMaterialQuality(rendereres.ToArray());
            }
            // The skybox's current material name goes through m_materialDict. The mapped material
            // replaces it only if the lookup succeeds and the load returns a material.
            if (m_currentQuality.m_highMaterial)
            {
                string path = RenderSettings.skybox.name;
                if (GetMaterialPath(ref path))
                {
                    Material skyboxMaterial = ResourcesProvider.LoadSync(path) as Material;
                    if (skyboxMaterial)
                    {
                        RenderSettings.skybox = skyboxMaterial;
                    }

                }
                ApplyCrowdQuality(256, 84);
            }
            else
            {
                ApplyCrowdQuality(128, 42);
            }
            // All outline copies are collected first, so the swap in DisableOutline has pairs to
            // use. The player is collected only when m_disablePlayer is set.
            if (m_currentQuality.m_disableOutlineQuality.m_disableOutline)
            {
                List<Character> characters = SingletonManual<CharacterManager>.Instance.GetCharacters();
                foreach (Character character in characters)
                {
                    if (character.IsPlayer() && !m_currentQuality.m_disableOutlineQuality.m_disablePlayer)
                    {
                        continue;
                    }
                    AddMaterialCopyForOutline(character);
                }

                List<Cutter> cutters = SingletonManual<CutterManager>.Instance.GetCutters();
                foreach (Cutter cutter in cutters)
                {
                    AddMaterialCopyForOutline(cutter);
                }
                AddMaterialCopyForOutline(SingletonManual<CharacterManager>.Instance.GetMacler());

                DisableOutline();
            }
            ApplyOther();
        }
        // Releases the assets replaced by the material swaps above.
        ResourcesProvider.UnloadUnusedAssets();
    }
    /// <summary>
    /// Returns the points of the first table entry listing this device's normalised card name. For
    /// example, a card listed in the second entry scores that entry's points even if it also
    /// appears later.
    /// </summary>
    private int GetGraphicPoints()
    {
        int points = 10;
        bool foundPoints = false;
        string graphicsDeviceName = GetUnifiedGraphicsDeviceName();
        int length = m_pointsForGraphicsCards.Length;
        foreach (GraphicsPoints p in m_pointsForGraphicsCards)
        {
            foreach (string graphicsCard in p.m_graphicsCards)
            {
                if (graphicsCard == graphicsDeviceName)
                {
                    points = p.m_points;
                    foundPoints = true;
                    break;
                }
            }
            if (foundPoints) break;
        }
        // An unknown graphics card gets the points of the last table entry, and the 10 set above
        // is overwritten; an empty table (none from the scene) keeps the 10.
        if (!foundPoints && length > 0)
        {
            points = m_pointsForGraphicsCards[length - 1].m_points;
        }
        return points;
    }
    /// <summary>
    /// When sun shafts are on, it sets a fixed low-cost configuration before enabling the
    /// component. When they are off, it only disables it. A null camera raises an assertion.
    /// </summary>
    public void ApplyPostprocessingEffects(Camera camera)
    {
        if (camera != null)
        {
            SunShafts sunShaftsComponent = camera.GetComponent<SunShafts>();
            if (sunShaftsComponent)
            {
                bool use = m_currentQuality.m_postprocessingEffects.m_sunShafts;
                if (use)
                {
                    sunShaftsComponent.useDepthTexture = false;
                    sunShaftsComponent.resolution = SunShaftsResolution.Low;
                    sunShaftsComponent.maxRadius = 0.9f;
                    sunShaftsComponent.sunShaftBlurRadius = 10f;
                    sunShaftsComponent.radialBlurIterations = 1;
                    sunShaftsComponent.sunShaftIntensity = 1.6f;
                    sunShaftsComponent.useSkyBoxAlpha = 0.0f;
                }
                sunShaftsComponent.enabled = use;
            }
        }
        else
        {
            Assert.Throw("Camera is null", null);
        }
    }
    /// <summary>
    /// Halves the size captured in Init. For example, 1920×1080 becomes 960×540. The fake flag is
    /// passed to ResolutionChanger, which then skips the masking sequence.
    /// </summary>
    public void ApplyHalfResolution(bool fake = false)
    {
        if (GetQuality().m_useHalfResolution)
        {
            m_resolutionChanger.SetResolution((int)(m_originalResolution.x / 2), (int)(m_originalResolution.y / 2), fake);
        }
    }

    /// <summary>
    /// Restores the size captured in Init, with masking enabled.
    /// </summary>
    public void RollbackHalfResolution()
    {
        m_resolutionChanger.SetResolution((int)m_originalResolution.x, (int)m_originalResolution.y, false);
    }
    /// <summary>
    /// Stores the given reference without copying it and notifies listeners. It does not re-run any
    /// apply method itself.
    /// </summary>
    public void SetQuality(Quality q)
    {
        Quality prevQuality = m_currentQuality;
        m_currentQuality = q;

        if (EventQualityChanged != null)
        {
            EventQualityChanged(prevQuality, q);
        }
    }
    /// <summary>
    /// Unloads the main texture first. A runtime instance is destroyed because it is not a loaded
    /// asset, while an asset is unloaded through ResourcesProvider.
    /// </summary>
    private void UnloadMaterial(Material m, bool instance)
    {
        ResourcesProvider.UnloadAsset(m.mainTexture);
        if (instance)
        {
            Destroy(m);
        }
        else
        {
            ResourcesProvider.UnloadAsset(m);
        }
    }
    public void UnloadUnusedObjects(GameObject[] unusedObjects)
    {
        int length = unusedObjects.Length;
        for (int i = 0; i < length; i++)
        {
            DestroyImmediate(unusedObjects[i]);
        }
    }
    /// <summary>
    /// When a material is unloaded elsewhere, its copy is destroyed and the pair is dropped, so a
    /// later material with the same name gets a new copy.
    /// </summary>
    private void OnMaterialUnload(Material m)
    {
        KeyValuePair<Material, Material> pair;
        if (m_materialsForChanges.TryGetValue(m.name, out pair))
        {
            Destroy(pair.Value);
            m_materialsForChanges.Remove(m.name);
        }
    }
    /// <summary>
    /// Runs on every GUI event, which keeps the ResolutionChanger sequence moving.
    /// </summary>
    private void OnGUI()
    {
        m_resolutionChanger.Draw();
    }
    /// <summary>
    /// Lower-cases the name and removes " (tm)", " / chainfire3d", spaces and hyphens. For example,
    /// "Xyz-Gpu (TM) 500" becomes "xyzgpu500".
    /// </summary>
    private string GetUnifiedGraphicsDeviceName(string name = null)
    {
        if (name == null)
        {
            name = SystemInfo.graphicsDeviceName;
        }
        return name.ToLower().Replace(" (tm)", string.Empty).Replace(" / chainfire3d", string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty);
    }

    /// <summary>
    /// A state machine that masks a resolution change. Number means idle. After a request, three
    /// repaints pass in Before, Changing applies the resolution, and three more repaints pass in
    /// After, with the screen covered in black throughout.
    /// </summary>
    public class ResolutionChanger
    {
        enum State
        {
            Before,
            Changing,
            After,
            Number
        }

        private int m_targetWidth;
        private int m_targetHeight;
        /// <summary>
        /// Covers the screen at its original size whatever the current resolution is.
        /// </summary>
        private Rect m_origRect = new Rect(0.0f, 0.0f, Screen.origWidth, Screen.origHeight);
        private Texture2D m_texture;
        private State m_state = State.Number;
        /// <summary>
        /// Opaque black, used as the tint for the 1×1 texture drawn over the screen.
        /// </summary>
        private Color m_color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        private Color m_guiColor;
        private int m_skipCount;

        public ResolutionChanger()
        {
        }
        /// <summary>
        /// Applies the size immediately in full screen. Unless fake is true, and only when the real
        /// size differs from the request, it starts the masking sequence and creates the 1×1
        /// texture it draws.
        /// </summary>
        public void SetResolution(int width, int height, bool fake = false)
        {
            Screen.SetResolution(width, height, true);
            if (!fake)
            {
                if (Screen.realHeight != height || Screen.realWidth != width)
                {
                    m_targetWidth = width;
                    m_targetHeight = height;
                    m_state = ResolutionChanger.State.Before;
                    m_skipCount = 3;

                    if (m_texture == null)
                    {
                        m_texture = new Texture2D(1, 1, TextureFormat.RGB24, false);
                    }
                }
            }
        }
        public void Draw()
        {
            if (m_state == ResolutionChanger.State.Number)
            {
                return;
            }

            // The lowest depth value draws this cover above other OnGUI output. The previous GUI
            // colour is restored afterwards.
            GUI.depth = int.MinValue;
            m_guiColor = GUI.color;
            GUI.color = m_color;
            GUI.DrawTexture(m_origRect, m_texture);
            GUI.color = m_guiColor;

            // The cover is drawn on every GUI event, but the countdown advances only on repaint,
            // so it counts drawn frames.
            if (Event.current.type != EventType.repaint)
            {
                return;
            }

            switch (m_state)
            {
                case ResolutionChanger.State.Before:
                    m_skipCount--;
                    if (m_skipCount == 0)
                    {
                        m_state = ResolutionChanger.State.Changing;
                    }
                    break;
                case ResolutionChanger.State.Changing:
                    // Applies the stored size again, this time with full screen off, then waits
                    // three more repaints before going idle.
                    Screen.SetResolution(m_targetWidth, m_targetHeight, false);
                    m_skipCount = 3;
                    m_state = ResolutionChanger.State.After;
                    break;
                case ResolutionChanger.State.After:
                    m_skipCount--;
                    if (m_skipCount == 0)
                    {
                        m_state = ResolutionChanger.State.Number;
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
