/*
 * Holds named arrays of scene objects as serializable groups.
 */
using UnityEngine;

public class ObjectsGrouping : MonoBehaviour 
{
  [System.Serializable]
  public class ObjGr
  {
    public string m_name;
    public GameObject[] m_objects;
  }

  public ObjGr[] m_groups;
}
