/*
 * Parses the XML text asset once during Init into a table of marker arrays, keyed by the hash of
 * each animation's name with everything up to its last slash removed. GetMarkers strips the same
 * prefix before hashing, so a full path and a bare name find the same entry. The source asset is
 * unloaded and its reference cleared at the end of Init.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class AnimInfoStorage : SingletonGameObject<AnimInfoStorage>
{
    public struct MarkerInfo
    {
        public float m_frame;
        public string m_name;
    }

    private Dictionary<int, MarkerInfo[]> m_markers = new Dictionary<int, MarkerInfo[]>();
    [SerializeField]
    private TextAsset m_sourceXML;

    protected override void Init()
    {
        base.Init();

        XmlDocument doc = new XmlDocument();
                        
        doc.LoadXml(m_sourceXML.text);

        XmlNode animsInfo = doc["AnimationsInfo"];

        foreach (XmlNode animInfo in animsInfo)
        {
            string animName = animInfo.Attributes["Name"].Value;

            // LastIndexOf returns -1 when there is no slash, so Substring(0) keeps the whole name,
            // while "Anims/Hero/run" becomes "run".
            var trim = animName.LastIndexOf('/');

            animName = animName.Substring(trim + 1);

            XmlNode markers = animInfo["Markers"];

            // Animations with no markers get no entry, so GetMarkers returns null for them.
            if (markers.ChildNodes.Count != 0)
            {
                MarkerInfo[] arr = new MarkerInfo[markers.ChildNodes.Count];

                int i = 0;
                foreach (XmlNode marker in markers)
                {
                    arr[i].m_name = marker.Attributes["Name"].Value;
                    // The invariant culture makes "12.5" parse the same way whatever the device
                    // locale is.
                    arr[i].m_frame = System.Convert.ToSingle(marker.Attributes["Frame"].Value, System.Globalization.CultureInfo.InvariantCulture);
                    i++;
                }

                m_markers[animName.GetHashCode()] = arr;
            }
        }

        ResourcesProvider.UnloadAsset(m_sourceXML);
        m_sourceXML = null;
    }

    public MarkerInfo[] GetMarkers(string animName)
    {
        animName = animName.Substring(animName.LastIndexOf('/')+1);

        MarkerInfo[] markers;
        m_markers.TryGetValue(animName.GetHashCode(), out markers);

        return markers;
    }
}
