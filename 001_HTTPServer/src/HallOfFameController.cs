using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hall of fame scene: its camera, and a place on the wall for each trophy where the model of
/// the trophy's present level is put. Trophies are picked by a click on their place (the camera
/// reports the name hit) or by gamepad through the places as selectable items.
/// </summary>
public class HallOfFameController : MonoBehaviour
{
    public enum CameraState
    {
        OutsideHall,
        InsideHall,
        TrophiesWall,
        SelectOnTrophiesWall,
        Number
    }

    /// <summary>
    /// One trophy's place in the hall. Its models are "&lt;m_modelsPath&gt;/&lt;Type&gt;_&lt;level, two digits&gt;".
    /// </summary>
    [Serializable]
    public class TrophyParameter : ISelectableItem
    {
        [SerializeField]
        private Trophy.Trophies m_type = Trophy.Trophies.Number;
        [SerializeField]
        private string m_placeName = string.Empty;
        [SerializeField]
        private string m_modelsPath = "Prefabs/HallOfFame";

        [NonSerialized]
        private HallOfFameController m_owner;
        [NonSerialized]
        private Trophy m_trophy;
        [NonSerialized]
        private GameObject m_model;
        [NonSerialized]
        private bool m_isAvailableForSelectScreen;

        public event Action<ISelectableItem> EventAvailableForSelectChanged;

        public Trophy.Trophies Type { get { return m_type; } }
        public string PlaceName { get { return m_placeName; } }

        public Trophy Trophy
        {
            get { return m_trophy; }
        }

        public bool IsAvailableForSelectScreen
        {
            get { return m_isAvailableForSelectScreen; }
            set
            {
                if (m_isAvailableForSelectScreen != value)
                {
                    m_isAvailableForSelectScreen = value;
                    ActionExt.SafeInvoke(EventAvailableForSelectChanged, this);
                }
            }
        }

        public void SetOwner(HallOfFameController owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// The model of the trophy's level; none below level 1.
        /// </summary>
        public string GetModelPath(Trophy trophy)
        {
            if (trophy == null || trophy.CurrentLevel <= 0)
            {
                return null;
            }
            return m_modelsPath + "/" + m_type + "_" + trophy.CurrentLevel.ToString("D2");
        }

        public void Load(Trophy trophy)
        {
            Unload();
            m_trophy = trophy;
            string path = GetModelPath(trophy);
            GameObject place = m_placeName.Length != 0 ? GameObject.Find(m_placeName) : null;
            if (path == null || place == null)
            {
                return;
            }
            GameObject prefab = ResourcesProvider.LoadSync(path) as GameObject;
            if (prefab != null)
            {
                m_model = (GameObject)Instantiate(prefab, place.transform.position, place.transform.rotation);
                m_model.transform.parent = place.transform;
            }
        }

        public void Unload()
        {
            if (m_model != null)
            {
                Destroy(m_model);
                m_model = null;
            }
            m_trophy = null;
        }

        public Vector3 GetPosition()
        {
            GameObject place = m_placeName.Length != 0 ? GameObject.Find(m_placeName) : null;
            return place != null ? place.transform.position : Vector3.zero;
        }

        public Rect GetRect()
        {
            return new Rect(0, 0, 0, 0);
        }

        public void SetSelectionState(SelectionState state)
        {
            if (m_owner == null || m_trophy == null)
            {
                return;
            }
            if (state == SelectionState.Selected)
            {
                m_owner.OnTrophySelected(m_trophy);
            }
            else if (state == SelectionState.Activated)
            {
                m_owner.OnTrophyPicked(m_trophy);
            }
        }

        public bool IsAvailableForSelect()
        {
            return m_isAvailableForSelectScreen && m_trophy != null;
        }
    }

    [SerializeField]
    private HallCameraController m_hallCamera = new HallCameraController();
    [SerializeField]
    private List<TrophyParameter> m_trophyParameters = new List<TrophyParameter>();
    /// <summary>
    /// The object lit up when the hall rises a level.
    /// </summary>
    [SerializeField]
    private string m_lightingName = "fe_hall_lighting";

    private GameObject m_lighting;

    public event Action<Trophy> EventShowTrophyPanel;
    public event Action<Trophy> EventTrophySelected;

    public List<TrophyParameter> TrophyParameters
    {
        get { return m_trophyParameters; }
    }

    public Trophy Rudius
    {
        get { return GetTrophy(Trophy.Trophies.Rudis); }
    }

    public HallCameraController GetHallCamera()
    {
        return m_hallCamera;
    }

    public void Init()
    {
        m_hallCamera.Init();
        foreach (TrophyParameter parameter in m_trophyParameters)
        {
            parameter.SetOwner(this);
        }
        m_hallCamera.EventOnRaycast += OnRaycast;
        // Found while it is active: once switched off, Find no longer sees it.
        m_lighting = GameObject.Find(m_lightingName);
    }

    public void DeInit()
    {
        m_hallCamera.EventOnRaycast -= OnRaycast;
        UnloadAll();
    }

    public void Tick(float delta)
    {
        m_hallCamera.Tick(delta);
    }

    public void StartHallOfFame()
    {
        HallOfFame hall = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame();
        m_hallCamera.Start(() => hall.CurrentHallLevel);
        SetLighting(false);
        GetHallOfFameProgress();
    }

    public void ExitHallOfFame()
    {
        SetLighting(false);
        UnloadAll();
        m_hallCamera.Hide();
    }

    /// <summary>
    /// Lights the hall up for a level rise; the next start puts it out again.
    /// </summary>
    public void StartLighting()
    {
        SetLighting(true);
    }

    /// <summary>
    /// Puts each trophy's model for its level, as the profile's hall of fame knows it.
    /// </summary>
    public void GetHallOfFameProgress()
    {
        HallOfFame hall = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame();
        foreach (TrophyParameter parameter in m_trophyParameters)
        {
            parameter.Load(hall.GetTrophy(parameter.Type));
        }
    }

    public void UnloadAll()
    {
        foreach (TrophyParameter parameter in m_trophyParameters)
        {
            parameter.Unload();
        }
    }

    public Trophy GetTrophy(Trophy.Trophies type)
    {
        TrophyParameter parameter = m_trophyParameters.Find(p => p.Type == type);
        if (parameter != null && parameter.Trophy != null)
        {
            return parameter.Trophy;
        }
        return SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame().GetTrophy(type);
    }

    /// <summary>
    /// The models the hall will show, for loading them before it opens.
    /// </summary>
    public List<string> GetHallOfFameResourcesPathes()
    {
        HallOfFame hall = SingletonGameObject<Profile>.Instance.GetOnlineSetting().GetHallOfFame();
        List<string> paths = new List<string>();
        foreach (TrophyParameter parameter in m_trophyParameters)
        {
            string path = parameter.GetModelPath(hall.GetTrophy(parameter.Type));
            if (path != null)
            {
                paths.Add(path);
            }
        }
        return paths;
    }

    private void OnRaycast(string targetName)
    {
        TrophyParameter parameter = m_trophyParameters.Find(p => p.PlaceName == targetName);
        if (parameter != null && parameter.Trophy != null)
        {
            OnTrophySelected(parameter.Trophy);
            OnTrophyPicked(parameter.Trophy);
        }
    }

    private void OnTrophySelected(Trophy trophy)
    {
        ActionExt.SafeInvoke(EventTrophySelected, trophy);
    }

    private void OnTrophyPicked(Trophy trophy)
    {
        ActionExt.SafeInvoke(EventShowTrophyPanel, trophy);
    }

    private void SetLighting(bool active)
    {
        if (m_lighting != null)
        {
            m_lighting.SetActive(active);
        }
    }
}
