/*
 * Describes how locomotion moves from one task to another: either a blend, with a damper time and
 * optional sync, or a transit through intermediate animations. A relation starts as a blend with
 * the default damper, and ParseSettings then reads XML relation nodes. The first Transit node
 * switches the relation to transit and also reads the set-wide dampers. Each later Transit node
 * only appends one more animation, and a Blend node discards any transits and starts a fresh
 * blend.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

public class TaskRelation
{
    public enum Type
    {
        Blend,
        Transit,
        Number
    }

    public struct Transit
    {
        public string m_animPath;
        public bool m_canBreak;
        public int m_point;
        public int m_transitStart;
        public int m_zone;
    }

    public struct TransitCached
    {
        public int m_transitTaskID;
        public int m_point;
        public int m_transitStart;
        public int m_zone;
    }

    public class Blend
    {
        public bool m_canBreak;
        public float m_damper;
        public bool m_sync;
        public string m_syncName;
        public int m_startPoint;
    }

    public class TransitSet
    {
        public float m_damperBegin;
        public float m_damperEnd;
        /// <summary>
        /// Damper times keyed by task id, resolved from BreakingTask names; a repeated name keeps
        /// the last value.
        /// </summary>
        public Dictionary<int, float> m_breakDampers = new Dictionary<int, float>();
        public List<TransitCached> m_set = new List<TransitCached>();
        /// <summary>
        /// Transits grouped by their AnimationsSet index. The outer list grows on demand, so every
        /// index up to the highest one seen exists, even if its list is empty.
        /// </summary>
        public List<List<Transit>> m_sets = new List<List<Transit>>();
    }

    private Blend m_blend;
    private TransitSet m_transitsSet;
    private Type m_type = Type.Number;

    public TaskRelation(float defDamper)
    {
        m_type = Type.Blend;
        m_blend = new Blend();
        m_blend.m_damper = defDamper;
    }

    public bool IsBlend()
    {
        return m_type == Type.Blend;
    }

    public bool IsTransit()
    {
        return m_type == Type.Transit;
    }

    /// <summary>
    /// Drops the blend settings, so GetBlend returns null afterwards, and starts with an empty
    /// TransitSet.
    /// </summary>
    public void ConvertToTransit()
    {
        m_type = Type.Transit;
        m_blend = null;
        m_transitsSet = new TransitSet();
    }

    public Blend GetBlend()
    {
        return m_blend;
    }

    public Type GetRelationType()
    {
        return m_type;
    }

    public TransitSet GetTransitSet()
    {
        return m_transitsSet;
    }

    /// <summary>
    /// CurveDamper is optional and falls back to defDamper. The Sync, SyncName, CanBreak and
    /// StartPoint attributes are required, and Convert.ToBoolean accepts only "True" or "False", in
    /// any letter case.
    /// </summary>
    private void ParseBlendSettings(XmlNode xml, float defDamper)
    {
        //blend settings
        XmlNode blendDamper = xml["CurveDamper"];
        if (blendDamper != null)
            m_blend.m_damper = Convert.ToSingle(blendDamper["SwitchingTime"].Attributes["Value"].Value, CultureInfo.InvariantCulture);
        else
            m_blend.m_damper = defDamper;

        m_blend.m_sync = Convert.ToBoolean(xml.Attributes["Sync"].Value);
        m_blend.m_syncName = xml.Attributes["SyncName"].Value;
        m_blend.m_canBreak = Convert.ToBoolean(xml.Attributes["CanBreak"].Value);
        m_blend.m_startPoint = Convert.ToInt32(xml.Attributes["StartPoint"].Value);
    }

    public void ParseSettings(XmlNode xmlRelation, float defDamper, CharacterLocomotionDesc m_locomotion)
    {
        string relType = xmlRelation.Attributes["type"].Value;
        if (relType == "Blend")
        {
            m_type = Type.Blend;
            m_blend = new Blend();
            m_transitsSet = null;
            ParseBlendSettings(xmlRelation, defDamper);
        }
        else if (relType == "Transit")
        {
            // Only the first Transit node since the relation was last a blend sets the dampers.
            // Later ones only add animations to the existing set, so the begin, end and break
            // dampers must sit on that first node.
            if (m_type != Type.Transit)
            {
                ConvertToTransit();
                ParseTransitSetSettings(xmlRelation, defDamper, m_locomotion);
            }
            else
            {
                ParseTransitSettings(xmlRelation);
            }
        }
        else
        {
            Assert.Throw("Unknown type of relation '" + relType + "'");
        }
    }

    /// <summary>
    /// The begin and end dampers fall back to defDamper when their curve node is missing.
    /// </summary>
    private void ParseTransitSetSettings(XmlNode xml, float defDamper, CharacterLocomotionDesc m_locomotion)
    {
        ParseTransitSettings(xml);

        XmlNode transitDamperBegin = xml["CurveDamperBegin"];
        if (transitDamperBegin != null)
            m_transitsSet.m_damperBegin = Convert.ToSingle(transitDamperBegin["SwitchingTime"].Attributes["Value"].Value, CultureInfo.InvariantCulture);
        else
            m_transitsSet.m_damperBegin = defDamper;
        
        XmlNode transitDamperEnd = xml["CurveDamperEnd"];
        if (transitDamperEnd != null)
            m_transitsSet.m_damperEnd = Convert.ToSingle(transitDamperEnd["SwitchingTime"].Attributes["Value"].Value, CultureInfo.InvariantCulture);
        else
            m_transitsSet.m_damperEnd = defDamper;

        XmlNode breakDampers = xml["BreakDampers"];
        if (breakDampers != null)
        {
            foreach (XmlNode breakDamper in breakDampers)
            {
                float damper = Convert.ToSingle(breakDamper["SwitchingTime"].Attributes["Value"].Value, CultureInfo.InvariantCulture);
                string taskType = breakDamper.Attributes["BreakingTask"].Value;
                m_transitsSet.m_breakDampers[m_locomotion.GetTaskIDByName(taskType)] = damper;
            }
        }
    }
  
    private void ParseTransitSettings(XmlNode xml)
    {
        Transit trans = new Transit();
        trans.m_zone = Convert.ToInt32(xml.Attributes["Zone"].Value);
        trans.m_point = Convert.ToInt32(xml.Attributes["Point"].Value);
        trans.m_transitStart = Convert.ToInt32(xml.Attributes["TransitStart"].Value);

        trans.m_animPath = xml.Attributes["path"].Value;
        // A Params child holding a CanBreak element with a Value attribute is required.
        trans.m_canBreak = Convert.ToBoolean(xml["Params"]["CanBreak"].Attributes["Value"].Value);
        
        int transitsSetId = Convert.ToInt32(xml.Attributes["AnimationsSet"].Value);

        // Pads the outer list with empty sets until the index exists. For example, index 2 with no
        // sets adds three lists, and the transit goes into the third.
        while (transitsSetId >= this.m_transitsSet.m_sets.Count)
            this.m_transitsSet.m_sets.Add(new List<Transit>());

        this.m_transitsSet.m_sets[transitsSetId].Add(trans);
    }
}
