using UnityEngine;

/// <summary>
/// A helmet prefab: its defence, shop category and the meshes and materials it puts on the head.
/// </summary>
public class Helmet : MonoBehaviour
{
    public enum Category
    {
        Normal,
        Rare,
        Unique
    }

    [SerializeField]
    private float m_defence;

    [SerializeField]
    private string[] m_meshPathes = new string[0];

    [SerializeField]
    private string[] m_materialPathes = new string[0];

    /// <summary>
    /// Second materials, by mesh index; may be shorter than the mesh list.
    /// </summary>
    [SerializeField]
    private string[] m_material2Pathes = new string[0];

    public float Defence
    {
        get { return m_defence; }
        set { m_defence = value; }
    }

    public string[] GetMeshPathes()
    {
        return m_meshPathes;
    }

    public string[] GetMaterialPathes()
    {
        return m_materialPathes;
    }

    public string[] GetMaterial2Pathes()
    {
        return m_material2Pathes;
    }
}
