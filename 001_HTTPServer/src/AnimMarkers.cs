/*
 * Fetches an animation's marker list from the AnimInfoStorage singleton and sorts the markers by
 * name prefix into transit zones, start points, from-transit points, sync streams, footsteps and
 * breaths. The frame lookups read the raw marker array by name or index. The sync helpers search
 * one stream's points for the ones around a given frame. Init must run before any getter, and the
 * getters return the internal lists themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimMarkers
{
    public struct TransitZone
    {
        public float m_endTime;
        public float m_startTime;

        public TransitZone(float start, float end)
        {
            m_startTime = start;
            m_endTime = end;
        }
    }

    public struct SyncPoint
    {
        public float m_frame;
        public int m_id;
    }

    public struct SyncStream
    {
        public string m_name;
        public int m_numPhases;
        public List<SyncPoint> m_points;

        public SyncStream(string name)
        {
            m_points = new List<SyncPoint>();
            m_name = name;
            m_numPhases = 0;
        }
    };

    private List<float> m_breath;
    private List<float> m_fromTrPoints;
    /// <summary>
    /// Null when the storage has no markers for the animation, and in that case every categorized
    /// list stays empty.
    /// </summary>
    private AnimInfoStorage.MarkerInfo[] m_markers;
    private List<float> m_startPoints;
    private List<SyncStream> m_syncStreams;
    private List<TransitZone> m_transits;
    private List<float> m_steps;

    public void Init(string animPath)
    {
        m_markers = SingletonGameObject<AnimInfoStorage>.Instance.GetMarkers(animPath);

        m_transits = new List<TransitZone>();
        m_fromTrPoints = new List<float>();
        m_startPoints = new List<float>();
        m_syncStreams = new List<SyncStream>();
        m_steps = new List<float>();
        m_breath = new List<float>();

        if (m_markers != null)
        {
            var transitStart = "mrk_transit_start";
            var transitEnd = "mrk_transit_end";
            var transitFrom = "mrk_from_transit";
            var syncMarker = "mrk_sync";
            var startMarker = "mrk_start";
            var step = "mrk_footstep";
            var breath = "mrk_breath";

            // The template splits into two parts, so in "mrk_sync_walk_0" index 2 gives the stream
            // name "walk" and index 3 gives the phase id 0.
            string[] syncTemplArr = syncMarker.Split('_'); 

            foreach (AnimInfoStorage.MarkerInfo mrk in m_markers)
            {
                string[] nameSplited = mrk.m_name.Split('_');

                // Each marker goes to the first branch whose prefix begins its name. Other names
                // are ignored here but can still be found through GetMarkerFrame.
                if (mrk.m_name.IndexOf(transitStart) == 0)
                {
                    string transitID = nameSplited[nameSplited.Length - 1];

                    var id = System.Convert.ToInt32(transitID);

                    // The end frame is -1 until the matching end marker fills it in, and zones are
                    // appended in the order their start markers appear.
                    m_transits.Add(new TransitZone(mrk.m_frame, -1f));
                }
                else if (mrk.m_name.IndexOf(transitEnd) == 0)
                { 
                    // The end marker's numeric suffix indexes m_transits, so "mrk_transit_end_0"
                    // closes the first zone added. Its start marker must therefore have come
                    // earlier in the list.
                    string transitID = nameSplited[nameSplited.Length - 1];
                    var id = System.Convert.ToInt32(transitID);

                    var tr = m_transits[id];
                    tr.m_endTime = mrk.m_frame;
                    m_transits[id] = tr;
                }
                else if (mrk.m_name.IndexOf(startMarker) == 0)
                { 
                    string startID = nameSplited[nameSplited.Length - 1];
                    var id = System.Convert.ToInt32(startID);
                    m_startPoints.Add(mrk.m_frame);
                }
                else if (mrk.m_name.IndexOf(transitFrom) == 0)
                { 
                    string fromTransID = nameSplited[nameSplited.Length - 1];
                    var id = System.Convert.ToInt32(fromTransID);
                    m_fromTrPoints.Add(mrk.m_frame);
                }
                else if (mrk.m_name.IndexOf(syncMarker) == 0)
                {
                    string syncStreamName = nameSplited[syncTemplArr.Length];
                    int syncStreamID = GetSyncStreamIDByName(syncStreamName);
                    int syncPhaseID = System.Convert.ToInt32(nameSplited[syncTemplArr.Length + 1]);

                    // A stream name not seen before is appended, so stream ids follow the order in
                    // which names first appear.
                    if (syncStreamID == -1)
                    {
                        syncStreamID = m_syncStreams.Count;
                        m_syncStreams.Add(new SyncStream(syncStreamName));
                    }

                    var stream = m_syncStreams[syncStreamID];

                    SyncPoint point;
                    point.m_id = syncPhaseID;
                    // Each point with phase id 0 opens a new phase, and the count of these feeds
                    // GetNumSyncPointsInPhase.
                    if (syncPhaseID == 0)
                    {
                        stream.m_numPhases++;
                    }
                    else
                    {
                        if (m_syncStreams[syncStreamID].m_points.Count == 0)
                        Assert.Throw(string.Format("Sync points numbering must begin from 0! '{0}'", GetAnimPath()));
                    }
                    point.m_frame = mrk.m_frame;
                    
                    stream.m_points.Add(point);
                    // SyncStream is a struct, so the modified copy has to be stored back or the
                    // m_numPhases increment would be lost.
                    m_syncStreams[syncStreamID] = stream;
                }
                else if (mrk.m_name.IndexOf(step) == 0)
                {
                    m_steps.Add(mrk.m_frame);
                }
                else if (mrk.m_name.IndexOf(breath) == 0)
                {
                    m_breath.Add(mrk.m_frame);
                }
            }
        }
    }

    public string GetAnimPath()
    {
        return "In release build animation's path is not available!";
    }

    public List<float> GetBreath()
    {
        return m_breath;
    }

    public List<float> GetFromTransitPoints()
    {
        return m_fromTrPoints;
    }

    /// <summary>
    /// If several markers share a name, the first one wins. A missing name fails the assertion,
    /// while the overloads below return a fallback value instead.
    /// </summary>
    public float GetMarkerFrame(string name)
    {
        var markerID = GetMarkerID(name);

        if (markerID != -1)
            return m_markers[markerID].m_frame;

        Assert.Throw(string.Format("Marker '{0}' in animation '{1}' is not found", name, GetAnimPath()));
        return -1f;
    }

    public float GetMarkerFrame(int mrkId)
    {
        if (mrkId >= 0 && mrkId < m_markers.Length)
            return m_markers[mrkId].m_frame;

        Assert.Throw(string.Format("Wrong marker id '{0}' in animation '{1}'", mrkId, GetAnimPath()));
        return -1f;
    }

    public float GetMarkerFrame(string name, float defaultFrame)
    {
        var markerID = GetMarkerID(name);

        if (markerID != -1)
            return m_markers[markerID].m_frame;

        return defaultFrame;
    }

    public float GetMarkerFrame(int mrkId, float defaultFrame)
    {
        if (mrkId >= 0 && mrkId < m_markers.Length)
            return m_markers[mrkId].m_frame;

        return defaultFrame;
    }

    /// <summary>
    /// Returns false with frame set to -1 when the name is not found.
    /// </summary>
    public bool GetMarkerFrameTry(string name, out float frame)
    {
        var markerID = GetMarkerID(name);

        if (markerID != -1)
        {
            frame = m_markers[markerID].m_frame;
            return true;
        }

        frame = -1f;
        return false;
    }

    public float GetMarkerFrameTry(string name)
    {
        var markerID = GetMarkerID(name);

        if (markerID != -1)
            return m_markers[markerID].m_frame;

        return -1f;
    }

    /// <summary>
    /// Linear scan for an exact name match that returns -1 both when no marker matches and when the
    /// animation has no markers.
    /// </summary>
    public int GetMarkerID(string name)
    {
        if (m_markers != null)
        {
            int len = m_markers.Length;
            for (int i = 0; i < len; i++)
            {
                if (m_markers[i].m_name == name)
                    return i;
            }
        }

        return -1;
    }

    public AnimInfoStorage.MarkerInfo[] GetMarkers()
    {
        return m_markers;
    }

    /// <summary>
    /// Returns the index of the first point strictly after the frame, or 0 when there is none. With
    /// points at 0, 10 and 20, frame 10 gives 2 and frame 25 gives 0.
    /// </summary>
    public int GetNextSyncPointGlobalID(int streamId, float frame)
    {
        var stream = m_syncStreams[streamId];

        int numSyncPoints = stream.m_points.Count;

        for (int i = 0; i < numSyncPoints; i++)
        {
            if (stream.m_points[i].m_frame > frame)
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Integer division, so 8 points across 2 phases gives 4 points per phase.
    /// </summary>
    public int GetNumSyncPointsInPhase(int streamID)
    {
        return m_syncStreams[streamID].m_points.Count / m_syncStreams[streamID].m_numPhases;
    }

    /// <summary>
    /// Returns the index of the last point at or before the frame, and the last index when the
    /// frame comes before the first point. With points at 0, 10 and 20, frame 10 gives 1 and frames
    /// -5 or 25 give 2.
    /// </summary>
    public int GetPrevSyncPointGlobalID(int streamId, float frame)
    {
        var stream = m_syncStreams[streamId];

        int numSyncPoints = stream.m_points.Count;

        if (stream.m_points[0].m_frame > frame)
        {
            return numSyncPoints - 1;
        }

        for (int i = 1; i < numSyncPoints; i++)
        {
            if (stream.m_points[i].m_frame > frame)
            {
                return i - 1;
            }
        }

        return numSyncPoints - 1;
    }

    public List<float> GetStartPoints()
    {
        return m_startPoints;
    }

    public List<float> GetSteps()
    {
        return m_steps;
    }

    /// <summary>
    /// The global id indexes across all phases of the stream, matching the values returned by the
    /// two searches above.
    /// </summary>
    public SyncPoint GetSyncPoint(int streamId, int globalPointId)
    {
        return m_syncStreams[streamId].m_points[globalPointId];
    }

    public int GetSyncStreamIDByName(string name)
    {
        int len = m_syncStreams.Count;
        for (int i = 0; i < len; i++)
        {
            if (m_syncStreams[i].m_name == name)
                return i;
        }
        return -1;
    }

    public List<SyncStream> GetSyncStreams()
    {
        return m_syncStreams;
    }

    public List<TransitZone> GetTransits()
    {
        return m_transits;
    }
}
