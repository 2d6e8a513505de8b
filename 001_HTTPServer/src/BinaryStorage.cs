/*
 * Keeps boxed int, float, string and bool values under string keys and persists them as one binary
 * image: a magic int, a format version, an entry count, then per entry a type byte, the key and
 * the value. Init decides availability from whether the file exists, then Load swaps in the parsed
 * values only when the whole image reads. Save writes through a temporary file and refuses while
 * unavailable. GetAsByteArrayCompressed wraps the same image in GZip, and Load(byte[]) recognises
 * that wrapper, so either form can be fed back in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

/// <summary>
/// The profile's save: typed key-value pairs kept in memory and written as one binary file under
/// the persistent data folder. It is available on a fresh install (empty until set) and once the
/// file was read or created; a file that can't be read leaves it unavailable until Create.
/// </summary>
public class BinaryStorage : Singleton<BinaryStorage>, IStorage
{
    private const string sm_fileName = "profile.bin";
    /// <summary>
    /// Load rejects any image whose first int differs from this.
    /// </summary>
    private const int sm_magic = 0x53424D53;
    /// <summary>
    /// Load accepts images of this version or lower, read with the same layout, and refuses newer
    /// ones.
    /// </summary>
    private const int sm_version = 1;

    /// <summary>
    /// These byte values are written into the file, so renumbering them would make existing saves
    /// unreadable.
    /// </summary>
    private enum ValueType : byte
    {
        Int = 0,
        Float = 1,
        String = 2,
        Bool = 3
    }

    private Dictionary<string, object> m_values = new Dictionary<string, object>();
    private bool m_isAvailable = false;

    public static string GetFilePath()
    {
        return Path.Combine(Application.persistentDataPath, sm_fileName);
    }

    /// <summary>
    /// Deletes the save file and drops the loaded instance.
    /// </summary>
    public static void Clear()
    {
        string path = GetFilePath();
        if (File.Exists(path))
        {
            File.Delete(path);
        }
        FreeInstance();
    }

    protected override void Init()
    {
        base.Init();
        // With no file the storage is usable at once and empty. With a file it stays unavailable
        // unless Load parses it, so an unreadable save makes Save refuse and leaves that file
        // untouched until Create.
        m_isAvailable = !File.Exists(GetFilePath());
        Load();
    }

    public bool IsAvailable()
    {
        return m_isAvailable;
    }

    /// <summary>
    /// Makes the save available with the values set so far and writes it.
    /// </summary>
    public void Create()
    {
        m_isAvailable = true;
        Save();
    }

    public bool Load()
    {
        string path = GetFilePath();
        if (!File.Exists(path))
        {
            return false;
        }
        try
        {
            return Load(File.ReadAllBytes(path));
        }
        catch (IOException e)
        {
            Debug.LogError("BinaryStorage: can't read " + path + ": " + e.Message);
            return false;
        }
    }

    /// <summary>
    /// Replaces the values by those in bytes, plain or compressed as GetAsByteArrayCompressed gives them.
    /// </summary>
    public bool Load(byte[] bytes)
    {
        // Eight bytes is the magic plus the version. Shorter input is refused before bytes[1] is
        // read, which also keeps that index in range.
        if (bytes == null || bytes.Length < 8)
        {
            return false;
        }
        // 0x1f 0x8b is the GZip header, as produced by GetAsByteArrayCompressed.
        if (bytes[0] == 0x1f && bytes[1] == 0x8b)
        {
            bytes = Decompress(bytes);
        }
        // Parsed into a fresh dictionary and swapped in only after the last entry, so a truncated
        // or unknown entry leaves the current values and availability as they were.
        Dictionary<string, object> values = new Dictionary<string, object>();
        try
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
            {
                // The version is read only when the magic matches.
                if (reader.ReadInt32() != sm_magic || reader.ReadInt32() > sm_version)
                {
                    return false;
                }
                int count = reader.ReadInt32();
                for (int i = 0; i < count; ++i)
                {
                    // The read order of tag, key and value must mirror GetAsByteArray exactly.
                    ValueType type = (ValueType)reader.ReadByte();
                    string key = reader.ReadString();
                    switch (type)
                    {
                        case ValueType.Int: values[key] = reader.ReadInt32(); break;
                        case ValueType.Float: values[key] = reader.ReadSingle(); break;
                        case ValueType.String: values[key] = reader.ReadString(); break;
                        case ValueType.Bool: values[key] = reader.ReadBoolean(); break;
                        // An unknown tag gives no way to know the value's length, so parsing stops
                        // there.
                        default: return false;
                    }
                }
            }
        }
        catch (EndOfStreamException)
        {
            // Raised when the count promises more entries than the bytes hold.
            return false;
        }
        m_values = values;
        m_isAvailable = true;
        return true;
    }

    public bool Save()
    {
        if (!m_isAvailable)
        {
            return false;
        }
        string path = GetFilePath();
        try
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // Written aside first, so a failed write keeps the previous save.
            string temp = path + ".tmp";
            // File.Move fails when the target exists, hence the delete of the old save just below.
            File.WriteAllBytes(temp, GetAsByteArray());
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            File.Move(temp, path);
            return true;
        }
        catch (IOException e)
        {
            Debug.LogError("BinaryStorage: can't write " + path + ": " + e.Message);
            return false;
        }
    }

    public byte[] GetAsByteArray()
    {
        MemoryStream stream = new MemoryStream();
        using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8))
        {
            writer.Write(sm_magic);
            writer.Write(sm_version);
            // Load loops exactly this many times, so the count must precede the entries.
            writer.Write(m_values.Count);
            foreach (KeyValuePair<string, object> pair in m_values)
            {
                if (pair.Value is int)
                {
                    writer.Write((byte)ValueType.Int);
                    writer.Write(pair.Key);
                    writer.Write((int)pair.Value);
                }
                else if (pair.Value is float)
                {
                    writer.Write((byte)ValueType.Float);
                    writer.Write(pair.Key);
                    writer.Write((float)pair.Value);
                }
                else if (pair.Value is bool)
                {
                    writer.Write((byte)ValueType.Bool);
                    writer.Write(pair.Key);
                    writer.Write((bool)pair.Value);
                }
                else
                {
                    writer.Write((byte)ValueType.String);
                    writer.Write(pair.Key);
                    writer.Write((string)pair.Value ?? string.Empty);
                }
            }
        }
        // The writer is disposed first so its buffered bytes reach the stream. ToArray still works
        // on the closed MemoryStream.
        return stream.ToArray();
    }

    public byte[] GetAsByteArrayCompressed()
    {
        MemoryStream stream = new MemoryStream();
        // The GZip stream must be disposed before ToArray so its trailing block and footer are
        // written.
        using (GZipStream zip = new GZipStream(stream, CompressionMode.Compress))
        {
            byte[] bytes = GetAsByteArray();
            zip.Write(bytes, 0, bytes.Length);
        }
        return stream.ToArray();
    }

    private static byte[] Decompress(byte[] bytes)
    {
        using (GZipStream zip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress))
        {
            MemoryStream result = new MemoryStream();
            zip.CopyTo(result);
            return result.ToArray();
        }
    }

    public bool HasKey(string key)
    {
        return key != null && m_values.ContainsKey(key);
    }

    public void DeleteKey(string key)
    {
        if (key != null)
        {
            m_values.Remove(key);
        }
    }

    /// <summary>
    /// A null key (an entry whose id was never given) is never stored.
    /// </summary>
    private bool TryGet(string key, out object value)
    {
        value = null;
        return key != null && m_values.TryGetValue(key, out value);
    }

    private void Set(string key, object value)
    {
        if (key != null)
        {
            m_values[key] = value;
        }
    }

    /// <summary>
    /// Clears memory only; the file changes on the next Save.
    /// </summary>
    public void DeleteAll()
    {
        m_values.Clear();
    }

    public int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    public int GetInt(string key, int defaultValue)
    {
        object value;
        if (TryGet(key, out value) && value is int)
        {
            return (int)value;
        }
        return defaultValue;
    }

    public float GetFloat(string key)
    {
        return GetFloat(key, 0f);
    }

    public float GetFloat(string key, float defaultValue)
    {
        object value;
        // A stored int also reads as a float, for example SetInt("x", 3) then GetFloat("x") gives
        // 3.0. A stored float read with GetInt gives the default.
        if (TryGet(key, out value))
        {
            if (value is float)
            {
                return (float)value;
            }
            if (value is int)
            {
                return (int)value;
            }
        }
        return defaultValue;
    }

    public string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    public string GetString(string key, string defaultValue)
    {
        object value;
        if (TryGet(key, out value) && value is string)
        {
            return (string)value;
        }
        return defaultValue;
    }

    public bool GetBool(string key)
    {
        return GetBool(key, false);
    }

    public bool GetBool(string key, bool defaultValue)
    {
        object value;
        if (TryGet(key, out value) && value is bool)
        {
            return (bool)value;
        }
        return defaultValue;
    }

    /// <summary>
    /// Setters change memory only; nothing reaches disk until Save.
    /// </summary>
    public void SetInt(string key, int value)
    {
        Set(key, value);
    }

    public void SetFloat(string key, float value)
    {
        Set(key, value);
    }

    public void SetString(string key, string value)
    {
        // Stored as an empty string so GetAsByteArray and GetString never meet null. SetString(k,
        // null) followed by GetString(k, "d") therefore gives "" and not "d".
        Set(key, value ?? string.Empty);
    }

    public void SetBool(string key, bool value)
    {
        Set(key, value);
    }
}
