/*
 * Maps an incoming punch type to hit-reaction, blocked-reaction and death task indices for each
 * side of the victim. Init loads the binary resource through InitFromBin, then CollectHitTasks
 * uses locomotion task names to build sets of all hit, block and death task ids. GetSide picks the
 * side from facing angles, GetTaskToExec reads the per-side map, and GetDeadTaskId rotates through
 * death variants. InitFromXml fills the same maps from text, resolving task names to ids.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

[Serializable]
public class PunchToHitInfo
{
    /// <summary>
    /// Numder is the side count (4); it sizes the per-side arrays and bounds every side loop.
    /// </summary>
    public enum Side : int
    {
        Front = 0,
        Back,
        Left,
        Right,
        Numder,
    }

    /// <summary>
    /// Indexed by (int)Side; each slot stays null until InitFromBin or InitFromXml fills it.
    /// </summary>
    private Dictionary<PunchType, int>[] m_punchToHitMap      = new Dictionary<PunchType, int>[(int)Side.Numder];                   
    private Dictionary<PunchType, int>[] m_punchToHitBlockMap = new Dictionary<PunchType, int>[(int)Side.Numder];
    private Dictionary<PunchType, List<int>> m_punchToDeadMap = new Dictionary<PunchType, List<int>>();

	/// <summary>
	/// One round-robin counter shared by all punch types.
	/// </summary>
	private int m_curDeadTask;

    private HashSet<int> m_hitTasks = new HashSet<int>();
    private HashSet<int> m_hitBlockTasks = new HashSet<int>();
    private HashSet<int> m_deadTasks = new HashSet<int>();

    public int GetDeadTaskId(PunchType punchType)
    {
        List<int> tasks = null;
        if(!m_punchToDeadMap.TryGetValue(punchType, out tasks))
        {
            // If execution continues past the assert, the FightHandR death list is used instead.
            Assert.Throw(String.Concat(
                "Unknown punch type '", punchType, "'! Default getting.."));

            // Take default
            m_punchToDeadMap.TryGetValue(PunchType.FightHandR, out tasks);
        }

        // The counter advances before indexing, so with 3 variants the calls return indices 1, 2,
        // 0, 1…; with one variant, always 0. A leftover value from a longer list is still brought
        // into range by the modulo.
        m_curDeadTask = (m_curDeadTask + 1) % tasks.Count;

        return tasks[m_curDeadTask];
    }
    public Dictionary<PunchType, int>[] GetHitBlockMap()
    {
        return m_punchToHitBlockMap;
    }
    public HashSet<int>  GetHitBlockTasks()
    {
        return m_hitBlockTasks;
    }
    public Dictionary<PunchType, int>[] GetHitMap()
    {
        return m_punchToHitMap;
    }
    public HashSet<int> GetHitTasks()
    {
        return m_hitTasks;
    }
    public HashSet<int> GetDeadTasks()
    {
        return m_deadTasks;
    }

    public static Side GetSide(Character character, Character enemy)
    {
        Vector3 charDir = character.GetDirection();
        
        // Negating the enemy's facing makes an enemy standing in front and facing the character
        // point the same way as charDir, giving angle 0 and Front.
        Vector3 enemyDir = - enemy.GetDirection();

        float angle = Helper.Angle360(charDir, enemyDir);                

        // Boundaries are tested in order: ±135 is Back, 45 is Right, -45 is Front, and only angles
        // strictly between -135 and -45 fall through to Left. Example: 90 gives Right.
        if (angle >= 135 || angle <= -135)
            return Side.Back;
        
        if (angle >= 45 && angle <= 135)
            return Side.Right;        
           
        if (angle <= 45 && angle >= -45)
            return Side.Front;

        return Side.Left;                
    }

    public static Side GetSide(Character character, Trap trap)
    {
        Vector3 charDir = character.GetDirection();

        // For traps, the horizontal vector from the trap to the character is used instead of a
        // facing direction.
        Vector3 enemyDir = character.GetPosition() - trap.transform.position;
        enemyDir.y  = 0f;

        float angle = Helper.Angle360(charDir, enemyDir);
        
        if (angle >= 135 || angle <= -135)
            return Side.Back;
        
        if (angle >= 45 && angle <= 135)
            return Side.Right;        
           
        if (angle <= 45 && angle >= -45)
            return Side.Front;

        return Side.Left;
    }

    /// <summary>
    /// side is a Side index; blocking chooses the block map. An unknown punch type falls back to
    /// FightHandR, and -1 is returned if that is missing too.
    /// </summary>
    public int GetTaskToExec(int side, PunchType ptype, bool blocking)
    {
        int taskToExec = -1;
        Dictionary<PunchType, int> map = null;
        if(blocking)
            map = GetHitBlockMap()[side];
        else map = GetHitMap()[side];

        if (!map.TryGetValue(ptype, out taskToExec))
        {
            Assert.Throw(String.Format(
                "Unknown punch type '{0}'! Default getting..", ptype));

            if (!map.TryGetValue(PunchType.FightHandR, out taskToExec))
            {
                Assert.Throw("Default punch type is not found");
                taskToExec = -1;
            }
        }
        return taskToExec;
    }

    private string GetXmlPath(Character.Type charType)
    {
        string subpath  =  charType.ToString();
        // Keeps the text after the last underscore: Player_Standard and AI_Standard both give
        // "Standard", AI_Giant gives "Giant". A name with no underscore is used whole.
        subpath = subpath.Substring(subpath.LastIndexOf("_") + 1);

        string file = "Config/Characters/" + subpath + "/PunchToHit";

        return file;
    }

    public bool Init(Character.Type charType)
    {
        // now we are using Xml config as bin
        bool result = InitFromBin(charType);

        // collect all hit tasks for the character
        CollectHitTasks(charType);
        
        return result;
    }

    private void CollectHitTasks(Character.Type charType)
    {
        CharacterLocomotionDesc locomotionDesc = Singleton<CharacterLocomotionManager>.Instance.GetLocomotionDesc(charType);

        // Only punch types that have a death entry are scanned. Each must also have an entry in
        // both hit maps for all four sides, or the dictionary indexer throws KeyNotFoundException.
        foreach (PunchType pt in m_punchToDeadMap.Keys)
        {
            int task = -1;
            string name;
            for (Side side = Side.Front; side < Side.Numder; side++)
            {
                // to hit map
                task = m_punchToHitMap[(int)side][pt];
                m_hitTasks.Add(task);

                name = locomotionDesc.GetTasks()[task].GetName();
                // A case-sensitive "BLOCK" in the task name marks a block reaction; tasks from
                // both the hit and the block maps go into m_hitTasks.
                if(name.IndexOf("BLOCK") >= 0)
                    m_hitBlockTasks.Add(task);

                task = m_punchToHitBlockMap[(int)side][pt];
                m_hitTasks.Add(task);

                name = locomotionDesc.GetTasks()[task].GetName();
                if (name.IndexOf("BLOCK") >= 0)
                    m_hitBlockTasks.Add(task);
            }

            foreach (int t in m_punchToDeadMap[pt])
            {
                name = locomotionDesc.GetTasks()[t].GetName();

                m_hitTasks.Add(t);
                // Death tasks also count as hit tasks.
                m_deadTasks.Add(t);

                if (name.IndexOf("BLOCK") >= 0)
                    m_hitBlockTasks.Add(t);
            }
        }
    }

    public bool InitFromXml(Character.Type charType)
    {
        CharacterLocomotionDesc locomotionDesc = Singleton<CharacterLocomotionManager>.Instance.GetLocomotionDesc(charType);
        
        UnityEngine.Object o = ResourcesProvider.LoadSync(GetXmlPath(charType));
        // A missing resource returns false before any map is touched.
        if (o == null)
            return false;

        TextAsset textAsset = o as TextAsset;
        
        XmlDocument xmlDoc = new XmlDocument();

        xmlDoc.LoadXml(textAsset.text);
        XmlNode node = xmlDoc["PunchToHitMap"];

                
        // Init maps
        for (Side side = Side.Front; side < Side.Numder; side++)
        {
            // The per-side maps are rebuilt on each load, but m_punchToDeadMap is not cleared, so
            // death lists grow with repeated loads.
            m_punchToHitMap[(int)side] = new Dictionary<PunchType, int>();            
            m_punchToHitBlockMap[(int)side] = new Dictionary<PunchType, int>();            
        }        
        
        foreach (XmlNode punchToHitMapNode in node)
        {
            string str_pt = punchToHitMapNode.Attributes["Name"].Value;
            PunchType ptEnum = Punchable.GetPunchTypeByName(str_pt);

            XmlNode nodeFightStand = punchToHitMapNode["FightStand"];
            LoadStandMode(nodeFightStand, ptEnum, m_punchToHitMap, locomotionDesc);

            XmlNode nodeFightBlock = punchToHitMapNode["FightBlock"];
            LoadStandMode(nodeFightBlock, ptEnum, m_punchToHitBlockMap, locomotionDesc);


            if (!m_punchToDeadMap.ContainsKey(ptEnum) ) {
                m_punchToDeadMap.Add(ptEnum, new List<int>());
            }


            // there might be Deads node, so check it
            if (punchToHitMapNode["Deads"] != null)
            {
                XmlNode nodeDeads = punchToHitMapNode["Deads"];
                foreach (XmlNode nodeDead in nodeDeads)
                {
                    string t = nodeDead.Attributes["Value"].Value;
                    int task = locomotionDesc.GetTaskIDByName(t);
                    m_punchToDeadMap[ptEnum].Add(task);
                }
            }
            else
            {
                string t = punchToHitMapNode["Dead"].Attributes["Value"].Value;
                int task = locomotionDesc.GetTaskIDByName(t);
                m_punchToDeadMap[ptEnum].Add(task);
            }
        }
        ResourcesProvider.UnloadAsset(o);
        o = null;
        textAsset = null;

        return true;
    }

    public bool InitFromBin(Character.Type charType)
    {
        string subpath    = GetXmlPath(charType);
        string binpath    = subpath + "Bin";

        UnityEngine.Object o = ResourcesProvider.LoadSync(binpath);
        if (o == null)
            return false;

        TextAsset textAsset = o as TextAsset;

        // Layout: one byte N, then N records. Each record is a punch-type byte, four (hit, block)
        // byte pairs in Front, Back, Left, Right order, a death-count byte and that many task
        // bytes. A record with 2 deaths takes 1+8+1+2 = 12 bytes. All ids must fit in 0–255.
        BinaryReader getReader = new BinaryReader(new MemoryStream(textAsset.bytes));


        // Init maps
        for (Side side = Side.Front; side < Side.Numder; side++)
        {
            m_punchToHitMap[(int)side]      = new Dictionary<PunchType, int>();
            m_punchToHitBlockMap[(int)side] = new Dictionary<PunchType, int>();
        }
        
        byte iterations = getReader.ReadByte();

        for (int i = 0; i < iterations; i++)
        {
            PunchType ptEnum = (PunchType) getReader.ReadByte();
            for (Side side = Side.Front; side < Side.Numder; side++)
            {
                m_punchToHitMap[(int)side][ptEnum] = getReader.ReadByte();
                m_punchToHitBlockMap[(int)side][ptEnum] = getReader.ReadByte();
            }

            byte count = getReader.ReadByte();
            if (!m_punchToDeadMap.ContainsKey(ptEnum))
                m_punchToDeadMap.Add(ptEnum, new List<int>());

            for (int j = 0; j < count; j++)
            {
                m_punchToDeadMap[ptEnum].Add(getReader.ReadByte());
            }
        }

        // Closing the reader also closes the MemoryStream it wraps.
        getReader.Close();
        getReader = null;

        ResourcesProvider.UnloadAsset(o);
        o = null;
        textAsset = null;

        
        return true;
    }
    /// <summary>
    /// Conditional removes calls to this method from builds without UNITY_EDITOR; the body is
    /// empty.
    /// </summary>
    [Conditional("UNITY_EDITOR")]
    public void SaveAsBin(Character.Type charType)
    {   
    }

    /// <summary>
    /// Expects Front, Back, Left and Right child elements, each with a Value attribute naming a
    /// locomotion task.
    /// </summary>
    private void LoadStandMode(XmlNode xml, PunchType punchType, Dictionary<PunchType, int>[] map, CharacterLocomotionDesc locomotion)
    {                
        string t = "";

        int task = -1;
        t = xml["Front"].Attributes["Value"].Value;
        task = locomotion.GetTaskIDByName(t);
        map[(int)Side.Front][punchType] = task;

        t = xml["Back"].Attributes["Value"].Value;
        task = locomotion.GetTaskIDByName(t);
        map[(int)Side.Back][punchType] = task;

        t = xml["Left"].Attributes["Value"].Value;
        task = locomotion.GetTaskIDByName(t);
        map[(int)Side.Left][punchType] = task;

        t = xml["Right"].Attributes["Value"].Value;
        task = locomotion.GetTaskIDByName(t);
        map[(int)Side.Right][punchType] = task;
    }
}
