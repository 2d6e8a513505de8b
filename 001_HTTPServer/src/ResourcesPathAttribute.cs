using System;

/// <summary>
/// Marks a string field as a path under Resources to an asset of the given type.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ResourcesPathAttribute : Attribute
{
    private Type m_type;

    public ResourcesPathAttribute(Type type)
    {
        m_type = type;
    }

    public Type AssetType
    {
        get { return m_type; }
    }
}
