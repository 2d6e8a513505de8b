/*
 * Reads and builds XML from text assets loaded through ResourcesProvider. Parameters are stored as
 * child elements whose value attribute holds the data, for example a Speed element with value 2.5.
 * GetStringParam finds such an element, and the typed getters parse its string, while AppendChild
 * with a name and value writes the same shape back. The Find methods return the first matching
 * direct child, or null if none matches.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

public static class XmlUtils
{
    private const string sm_value = "value";

    public static XmlDocument GetXmlDocument(string xmlAssetPath)
    {
        // The asset's text is parsed, then the asset is released through ResourcesProvider before
        // the document is returned.
        TextAsset textAsset = (TextAsset)ResourcesProvider.LoadSync(xmlAssetPath);
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(textAsset.text);
        ResourcesProvider.UnloadAsset(textAsset);
        textAsset = null;
        return doc;
    }

    public static XmlTextReader GetXmlTextReader(string xmlAssetPath)
    {
        TextAsset ta = (TextAsset)ResourcesProvider.LoadSync(xmlAssetPath);
        // The reader wraps the text string rather than the asset, so the asset is released before
        // the caller starts reading.
        XmlTextReader reader = new XmlTextReader(new StringReader(ta.text));
        reader.XmlResolver = null;
        ResourcesProvider.UnloadAsset(ta);
        ta = null;
        return reader;
    }

    /// <summary>
    /// Returns the value attribute of the first child named paramName that has one; same-named
    /// children without it are skipped. If none is found it calls Assert.Throw, and if that
    /// returns, it gives an empty string.
    /// </summary>
    public static string GetStringParam(XmlNode parentNode, string paramName)
    {
        foreach (XmlNode node in parentNode.ChildNodes)
        {
            if (node.Name == paramName)
            {
                XmlNode value = node.Attributes[sm_value];
                if (value != null)
                {
                    return value.Value;
                }
            }
        }
        Assert.Throw("Parameter '" + paramName + "' not found in node '" + parentNode.Name + "'.", null);
        return String.Empty;
    }

    public static float GetFloatParam(XmlNode parentNode, string paramName)
    {
        string param = GetStringParam(parentNode, paramName);
        float value;
        // Uses invariant culture, so 1,000.5 reads as 1000.5 whatever the device locale. A failed
        // parse leaves value at 0.
        float.TryParse(param, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value);
        return value;
    }

    public static int GetIntParam(XmlNode parentNode, string paramName)
    {
        string param = GetStringParam(parentNode, paramName);
        int value;
        // Uses the current culture and does not allow thousands separators, unlike GetFloatParam.
        // A failed parse gives 0.
        int.TryParse(param, out value);
        return value;
    }

    public static bool GetEnumParam<T>(this XmlNode _this, string fieldName, out T value, bool showAsserts = true)
    {
        value = default(T);

        string stringValue = GetStringParam(_this, fieldName);
        try
        {
            // Enum.Parse here is case-sensitive, so Fire matches a member named Fire but fire does
            // not. Any failure returns false and leaves value at default.
            value = (T)Enum.Parse(typeof(T), stringValue);
            return true;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Builds an element with no namespace and one attribute. The node stays detached until a
    /// caller appends it.
    /// </summary>
    public static XmlNode CreateNode(XmlDocument doc, string nodeName, string attributeName, string attributeValue)
    {
        XmlNode node = doc.CreateNode(XmlNodeType.Element, nodeName, string.Empty);
        var attribute = doc.CreateAttribute(attributeName);
        attribute.Value = attributeValue;
        node.Attributes.Append(attribute);
        return node;
    }

    public static XmlNode AppendChild(this XmlNode node, string nodeName, string value)
    {
        // Writes the value-attribute shape that GetStringParam reads back.
        return node.AppendChild(CreateNode(node.OwnerDocument, nodeName, sm_value, value));
    }

    public static XmlNode AppendChild(this XmlNode node, string nodeName, string attributeName, string attributeValue)
    {
        return node.AppendChild(CreateNode(node.OwnerDocument, nodeName, attributeName, attributeValue));
    }

    public static XmlNode FindNode(this XmlNode node, string nodeName)
    {
        foreach (XmlNode next in node.ChildNodes)
        {
            if (next.Name == nodeName)
            {
                return next;
            }
        }
        return null;
    }

    public static XmlNode FindNodeWithAttribute(this XmlNode node, string nodeName, string attributeName, string attributeValue)
    {
        foreach (XmlNode next in node.ChildNodes)
        {
            if (next.Name == nodeName)
            {
                foreach (XmlAttribute attribute in next.Attributes)
                {
                    // Matches the first child that has the element name and an attribute with
                    // exactly that name and value.
                    if (attribute.Name == attributeName && attribute.Value == attributeValue)
                    {
                        return next;
                    }
                }
            }
        }
        return null;
    }
}
