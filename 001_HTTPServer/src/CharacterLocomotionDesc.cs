/*
 * Builds the per-character-type animation description: the list of task descs, a relation matrix
 * between tasks, and transit task descs made from the transit points of those relations. Init
 * always reads a binary config; InitFromXML is a second reader of the same data from XML. Both
 * first choose the asset bundle from the type, resolve every clip path through StreamingManager
 * against that bundle, and index tasks by the hash code of their name. CharacterLocomotion
 * instances query it for task IDs, descs and the bundle.
 */
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Xml;
using UnityEngine;

public class CharacterLocomotionDesc
{
    private StreamAssetBundle           m_assetBundle = null;
    private MatrixRelation              m_matrix = null;
    private CharacterTaskDesc[]         m_tasks = null;
    private CharacterTaskTransitDesc[]  m_transitTasks = null;
    /// <summary>
    /// Maps a name's string hash code to the task's index. GetTaskIDByName looks names up only
    /// through this map.
    /// </summary>
    private Dictionary<int, int>        m_hashTasks = new Dictionary<int, int>();
    private Character.Type              m_type = Character.Type.Number;

    [Conditional("DEBUG_LOCOMOTION")]
    private void                    Log(string message)
    {
    }
    /// <summary>
    /// Always uses the binary config; InitFromXML is not called here.
    /// </summary>
    public bool                     Init(Character.Type type)
    {
        return InitFromBin(type);
    }
    /// <summary>
    /// Reads Config/Characters/&lt;type&gt;/AnimationSystem as XML. A task's ID is its position
    /// among the Tasks child nodes. It returns false only when the asset is missing; missing nodes
    /// or attributes throw.
    /// </summary>
    public bool                     InitFromXML(Character.Type type)
    {
        m_type = type;
        InitAssetBundle();

        
        Object obj = ResourcesProvider.LoadSync(GetAnimationSystemXmlPath());
        if (obj == null)
        {
            return false;
        }
        TextAsset xmlAsset = obj as TextAsset;

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xmlAsset.text);
        
        XmlNode animationSystem = doc["AnimationSystem"];
        XmlNode layer = animationSystem["Layers"]["Layer"];

        // Read tasks
        XmlNode tasks = layer["Tasks"];
        m_tasks = new CharacterTaskDesc[tasks.ChildNodes.Count];
        int taskID = 0;

        foreach (XmlNode task in tasks)
        {
            m_tasks[taskID] = new CharacterTaskDesc();
            m_tasks[taskID].SetID(taskID);
            m_tasks[taskID].SetName(task.Attributes["Name"].Value);
            m_tasks[taskID].SetTaskType(CharacterTaskDesc.GetTaskTypeByName(task.Attributes["type"].Value));
            XmlNode desc = task["Params"];
            m_tasks[taskID].SetCanBreak(System.Convert.ToBoolean(desc["CanBreak"].Attributes["Value"].Value));
            m_tasks[taskID].SetLoadingPolicy(CharacterTaskDesc.GetLoadingPolicyByName(task.Attributes["LoadingPolicy"].Value));

            // Groups the task belongs to
            XmlNode groups = task["Groups"];
            // Only the first Group child sets the tag.
            m_tasks[taskID].SetTag(GetTagByName(groups["Group"].Attributes["Name"].Value));

            // Animations, that task includes
            XmlNode animations = task["Animations"];
            StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[] animClips =
                new StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[animations.ChildNodes.Count];


            int animID = 0;
            foreach (XmlNode animation in animations.ChildNodes)
            {
                string path = animation.Attributes["path"].Value;
                animClips[animID] = SingletonGameObject<StreamingManager>.Instance.GetAnimationClip(path, true, m_assetBundle);
                // Markers come from the first clip path only.
                if (animID == 0)
                    m_tasks[taskID].GetMarkers().Init(path);
                ++animID;
            }
            m_tasks[taskID].SetAnimations(animClips);
            // A later task whose name has the same hash code overwrites the entry.
            m_hashTasks[m_tasks[taskID].GetName().GetHashCode()] = taskID;

            ++taskID;
        }

        // Read default curve damper
        XmlNode damper = animationSystem["DefaultCurveDamper"];
        // Invariant culture makes "0.25" parse the same on every locale.
        float switchingTime = float.Parse(damper["SwitchingTime"].Attributes["Value"].Value, System.Globalization.CultureInfo.InvariantCulture);

        // Read matrix relation
        m_matrix = new MatrixRelation(m_tasks.Length, switchingTime);
        XmlNode relations = layer["Relations"];
        foreach (XmlNode relation in relations)
        {
            string fromName = relation.Attributes["From"].Value;
            string toName = relation.Attributes["To"].Value;

            int fromID = GetTaskIDByName(fromName);
            int toID = GetTaskIDByName(toName);

            // Relation settings start from the matrix default damper, which is built from
            // switchingTime.
            m_matrix.GetRelation(fromID, toID).ParseSettings(relation, m_matrix.GetDefaultDamper(), this);
        }

        // First pass counts transit points so the array can be sized. The second pass must visit
        // the pairs in the same order to fill it exactly.
        int countTransit = 0;
        for (int from = 0; from < m_tasks.Length; from++)
        {
            for (int to = 0; to < m_tasks.Length; to++)
            {
                if (from == to)
                    continue;
                TaskRelation relation = m_matrix.GetRelation(from, to);
                if(relation.GetRelationType() != TaskRelation.Type.Transit)
                    continue;
                TaskRelation.TransitSet transitSet = relation.GetTransitSet();
                // The point count comes from the first animation set. Every other set is indexed
                // by the same pointID, so the second pass expects at least as many points in each
                // set.
                countTransit += transitSet.m_sets[0].Count;
            }
        }

        // Convert transit points to transit tasks with desc
        m_transitTasks = new CharacterTaskTransitDesc[countTransit];
        taskID = 0;
        for (int from = 0; from < m_tasks.Length; from++)
        {
            for (int to = 0; to < m_tasks.Length; to++)
            {
                if (from == to)
                    continue;
                TaskRelation relation = m_matrix.GetRelation(from, to);
                if(relation.GetRelationType() != TaskRelation.Type.Transit)
                    continue;
                TaskRelation.TransitSet transitSet = relation.GetTransitSet();
                // Each transit point becomes one transit task desc, with one clip per animation
                // set at that point index. For example, 3 points across 2 sets give 3 descs with 2
                // clips each.
                transitSet.m_set.Capacity = transitSet.m_sets[0].Count;

                for (int pointID = 0; pointID < transitSet.m_sets[0].Count; pointID++)
                {
                    m_transitTasks[taskID] = new CharacterTaskTransitDesc();
                    TaskRelation.TransitCached cachedPoint = new TaskRelation.TransitCached();
                    TaskRelation.Transit point = transitSet.m_sets[0][pointID];
                    cachedPoint.m_zone = point.m_zone;
                    cachedPoint.m_transitStart = point.m_transitStart;
                    cachedPoint.m_point = point.m_point;
                    m_transitTasks[taskID].SetID(GetTasks().Length + from + to);
                    m_transitTasks[taskID].SetFromID(from);
                    m_transitTasks[taskID].SetToID(to);
                    m_transitTasks[taskID].SetTaskType(CharacterTaskDesc.Type.Transit);
                    m_transitTasks[taskID].SetName(string.Format("Transit {0}: \"{1}\"->\"{2}\"", cachedPoint.m_zone, m_tasks[from].GetName(), m_tasks[to].GetName()));
                    m_transitTasks[taskID].SetCanBreak(point.m_canBreak);

                    StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[] animClips =
                        new StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[transitSet.m_sets.Count];
                    int animID = 0;
                    foreach(var animSet in transitSet.m_sets)
                    {
                        animClips[animID] = SingletonGameObject<StreamingManager>.Instance.GetAnimationClip(animSet[pointID].m_animPath, true, m_assetBundle);
                        if (animID == 0)
                            m_transitTasks[taskID].GetMarkers().Init(animSet[pointID].m_animPath);
                        ++animID;
                    }
                    m_transitTasks[taskID].SetAnimations(animClips);

                    // Links the cached point to its index in m_transitTasks.
                    cachedPoint.m_transitTaskID = taskID;
                    transitSet.m_set.Add(cachedPoint);

                    ++taskID;
                }
                // Once the points are converted, only m_set is kept for this relation.
                transitSet.m_sets = null;
            }
        }

        ResourcesProvider.UnloadAsset(obj);
        obj = null;
        xmlAsset = null;

        return true;
    }
    /// <summary>
    /// Reads the same data from a length-prefixed binary asset named after the XML path plus "Bin".
    /// The reads must follow the writer's order exactly: tasks, switching time, three relation
    /// lists, then transit relations with their points.
    /// </summary>
    public bool                     InitFromBin(Character.Type type)
    {
        m_type = type;
        InitAssetBundle();

        Object obj = ResourcesProvider.LoadSync(GetAnimationSystemXmlPath() + "Bin");
        if (obj == null)
        {
            return false;
        }
        TextAsset rawAsset = obj as TextAsset;

        BinaryReader reader = new BinaryReader(new MemoryStream(rawAsset.bytes));

        // The task count is one byte, so at most 255 tasks; from/to indices below are also single
        // bytes.
        m_tasks = new CharacterTaskDesc[reader.ReadByte()];
        int taskID;
        for (taskID = 0; taskID < m_tasks.Length; taskID++)
        {
            m_tasks[taskID] = new CharacterTaskDesc();
            m_tasks[taskID].SetID(taskID);
            m_tasks[taskID].SetName(reader.ReadString());
            m_tasks[taskID].SetTaskType((CharacterTaskDesc.Type)reader.ReadByte());
            m_tasks[taskID].SetCanBreak(reader.ReadBoolean());
            m_tasks[taskID].SetLoadingPolicy((CharacterTaskDesc.LoadingPolicy)reader.ReadByte());
            // Here the tag is stored as a number, unlike the XML group name.
            m_tasks[taskID].SetTag(reader.ReadInt32());

            StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[] animClips =
                new StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[reader.ReadByte()];
            for (int animID = 0; animID < animClips.Length; animID++)
            {
                string path = reader.ReadString();
                animClips[animID] = SingletonGameObject<StreamingManager>.Instance.GetAnimationClip(path, true, m_assetBundle);
                if (animID == 0)
                    m_tasks[taskID].GetMarkers().Init(path);
            }
            m_tasks[taskID].SetAnimations(animClips);
            m_hashTasks[m_tasks[taskID].GetName().GetHashCode()] = taskID;
        }

        // The next float is the default switching time.
        m_matrix = new MatrixRelation(m_tasks.Length, reader.ReadSingle());

        // Three lists follow, each an int32 count of byte from/to pairs: per-pair damper values,
        // pairs with sync enabled, and pairs whose start point is set to 1.
        int count = reader.ReadInt32();
        int from = -1, to = -1;
        for(int i = 0; i < count; i++)
        {
            from = reader.ReadByte();
            to = reader.ReadByte();
            m_matrix.GetRelation(from, to).GetBlend().m_damper = reader.ReadSingle();
        }
        count = reader.ReadInt32();
        for(int i = 0; i < count; i++)
        {
            from = reader.ReadByte();
            to = reader.ReadByte();
            m_matrix.GetRelation(from, to).GetBlend().m_sync = true;
        }
        count = reader.ReadInt32();
        for(int i = 0; i < count; i++)
        {
            from = reader.ReadByte();
            to = reader.ReadByte();
            m_matrix.GetRelation(from, to).GetBlend().m_startPoint = 1;
        }

        // Total number of transit tasks across all relations, followed by the number of relations
        // that are transits.
        m_transitTasks = new CharacterTaskTransitDesc[reader.ReadInt32()];
        int countTransitionPoints = reader.ReadInt32();
        taskID = 0;
        for(int i = 0; i < countTransitionPoints; i++)
        {
            from = reader.ReadByte();
            to = reader.ReadByte();
            m_matrix.GetRelation(from, to).ConvertToTransit();
            TaskRelation.TransitSet transitSet = m_matrix.GetRelation(from, to).GetTransitSet();
            transitSet.m_damperBegin = reader.ReadSingle();
            transitSet.m_damperEnd = reader.ReadSingle();
            int countSets = reader.ReadByte();
            // For new List<T>(n), Capacity is exactly n, so the loop below reads that many points.
            transitSet.m_set = new List<TaskRelation.TransitCached>(reader.ReadByte());

            for (int ts = 0; ts < transitSet.m_set.Capacity; ts++)
            {
                TaskRelation.TransitCached transitPoint = new TaskRelation.TransitCached();
                // Three bytes per point, then one path per animation set.
                transitPoint.m_point = reader.ReadByte();
                transitPoint.m_transitStart = reader.ReadByte();
                transitPoint.m_zone = reader.ReadByte();
                transitPoint.m_transitTaskID = taskID;
                transitSet.m_set.Add(transitPoint);

                CharacterTaskTransitDesc transitTask = new CharacterTaskTransitDesc();
                transitTask.SetID(GetTasks().Length + from + to);
                transitTask.SetFromID(from);
                transitTask.SetToID(to);
                transitTask.SetTaskType(CharacterTaskDesc.Type.Transit);
                transitTask.SetName(string.Format("Transit {0}: \"{1}\"->\"{2}\"", transitPoint.m_zone, m_tasks[from].GetName(), m_tasks[to].GetName()));

                StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[] animClips =
                    new StreamDoubleAssetFromBundle<AnimationClip, CharacterArrow>[countSets];
                for (int animID = 0; animID < countSets; animID++)
                {
                    string path = reader.ReadString();
                    animClips[animID] = SingletonGameObject<StreamingManager>.Instance.GetAnimationClip(path, true, m_assetBundle);
                    if (animID == 0)
                        transitTask.GetMarkers().Init(path);
                }
                transitTask.SetAnimations(animClips);
                m_transitTasks[taskID] = transitTask;

                ++taskID;
            }
        }
        reader.Close();
        reader = null;

        ResourcesProvider.UnloadAsset(obj);
        obj = null;
        rawAsset = null;

        return true;
    }
    [Conditional("UNITY_EDITOR")]
    private void                    CheckRelations()
    {
    }

    /// <summary>
    /// Builds the config path from the type name. Every type except MP_Standard keeps only the text
    /// after its last underscore: AI_Fat gives "Config/Characters/Fat/AnimationSystem", and
    /// MP_Standard keeps its full name. A name without an underscore stays whole, since LastIndexOf
    /// returns -1.
    /// </summary>
    private string                  GetAnimationSystemXmlPath()
    {
        string path = m_type.ToString();
        if(m_type != Character.Type.MP_Standard)
            path = path.Substring(path.LastIndexOf("_") + 1);
        path = "Config/Characters/" + path + "/AnimationSystem";
        return path;
    }
    public StreamAssetBundle GetAssetBundle()
    {
        return m_assetBundle;
    }
    public MatrixRelation           GetMatrixRelation()
    {
        return m_matrix;
    }
    /// <summary>
    /// Human-like types share CharacterLocomotionHuman's tag table, and bosses and the lion always
    /// get tag 0. Any other type asserts and returns 0 if Assert.Throw returns.
    /// </summary>
    private int                     GetTagByName(string tagName)
    {
        switch (m_type)
        {
            case Character.Type.Player_Standard:
            case Character.Type.AI_Thin:
            case Character.Type.AI_Standard:
            case Character.Type.AI_Fat:
            case Character.Type.AI_Giant:
            case Character.Type.MP_Standard:
                return CharacterLocomotionHuman.GetTagByName(tagName);

            case Character.Type.AI_Boss_Druid:
            case Character.Type.AI_Boss_Kolhid:
            case Character.Type.AI_Boss_Berserker:
            case Character.Type.AI_Boss_Spiculus:
            case Character.Type.AI_Lion:
                return 0;
        }
        Assert.Throw("Unknown CharacterType '" + m_type + "'!");
        return 0;
    }
    /// <summary>
    /// Looks a name up by its hash code. An unknown name asserts and yields -1 if Assert.Throw
    /// returns.
    /// </summary>
    public int                      GetTaskIDByName(string name)
    {
        int             id;
        if(m_hashTasks.TryGetValue(name.GetHashCode(), out id))
        {
            return id;
        }
        Assert.Throw(string.Format("Unknown task name '{0}' in animation system '{1}'. Try by HashCode", name, m_type));
        return -1;
    }
    public CharacterTaskDesc[]      GetTasks()
    {
        return m_tasks;
    }
    public CharacterTaskTransitDesc[] GetTransitTasks()
    {
        return m_transitTasks;
    }
    /// <summary>
    /// Maps the type to a bundle name. Player, AI and MP standard types share "Standard". An
    /// unlisted type asserts and leaves the bundle null.
    /// </summary>
    private void                    InitAssetBundle()
    {
        string fileName;
        switch (m_type)
        {
            case Character.Type.Player_Standard:
            case Character.Type.AI_Standard:
            case Character.Type.MP_Standard:
                fileName = "Standard";
                break;
            case Character.Type.AI_Giant:
                fileName = "Giant";
                break;
            case Character.Type.AI_Fat:
                fileName = "Fat";
                break;
            case Character.Type.AI_Thin:
                fileName = "Thin";
                break;
            case Character.Type.AI_Lion:
                fileName = "Lion";
                break;
            case Character.Type.AI_Boss_Druid:
                fileName = "Boss_01";
                break;
            case Character.Type.AI_Boss_Kolhid:
                fileName = "Boss_02";
                break;
            case Character.Type.AI_Boss_Berserker:
                fileName = "Boss_03";
                break;
            case Character.Type.AI_Boss_Spiculus:
                fileName = "Boss_04";
                break;
            default:
                Assert.Throw("Unknown CharacterType '" + m_type + "'!");
                m_assetBundle = null;
                return;
        }
        m_assetBundle = SingletonGameObject<StreamingManager>.Instance.GetAssetBundle(fileName, true);
    }
    [Conditional("UNITY_EDITOR")]
    public void                     SaveAsBin()
    {
    }
}
