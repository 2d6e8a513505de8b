using System;
using UnityEngine;

/// <summary>
/// A body armour prefab: its defence and the meshes and materials it dresses a character with,
/// whole (solid) and per body part once cut (precut piece and cutoff stump).
/// </summary>
public class Armor : MonoBehaviour
{
    /// <summary>
    /// The meshes of one body part when it is cut off.
    /// </summary>
    [Serializable]
    public class PartMeshes
    {
        public CharacterPart m_part = CharacterPart.None;
        public MeshUtils.SkinnedMeshPath m_precutMesh = new MeshUtils.SkinnedMeshPath();
        public string m_cutoffMeshPath = string.Empty;
    }

    [SerializeField]
    private float m_defence;

    [SerializeField]
    private MeshUtils.SkinnedMeshPath[] m_solidMeshes = new MeshUtils.SkinnedMeshPath[0];

    [SerializeField]
    private string[] m_solidMaterialPathes = new string[0];

    [SerializeField]
    private string m_cutoffMaterialPath = string.Empty;

    [SerializeField]
    private PartMeshes[] m_parts = new PartMeshes[0];

    public float Defence
    {
        get { return m_defence; }
        set { m_defence = value; }
    }

    public MeshUtils.SkinnedMeshPath[] GetSolidMeshes()
    {
        return m_solidMeshes;
    }

    public string[] GetSolidMaterialPathes()
    {
        return m_solidMaterialPathes;
    }

    public string GetCutoffMaterialPath()
    {
        return m_cutoffMaterialPath;
    }

    /// <summary>
    /// The precut and cutoff meshes of a part; a part the armour does not list gets an empty
    /// precut mesh and no cutoff mesh.
    /// </summary>
    public void SetParts(CharacterPart part, out MeshUtils.SkinnedMeshPath precutMesh, out string cutoffMeshPath)
    {
        for (int i = 0; i < m_parts.Length; ++i)
        {
            if (m_parts[i].m_part == part)
            {
                precutMesh = m_parts[i].m_precutMesh;
                cutoffMeshPath = m_parts[i].m_cutoffMeshPath;
                return;
            }
        }
        precutMesh = new MeshUtils.SkinnedMeshPath();
        cutoffMeshPath = string.Empty;
    }
}
