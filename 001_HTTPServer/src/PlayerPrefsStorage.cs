/*
 * Every call joins the prefix to the key, so several storages can share PlayerPrefs without mixing
 * their values. Save flushes through PlayerPrefs.Save. Both Save and IsAvailable report true in
 * every case. The getters that take no default return 0, 0f, an empty string or false for a
 * missing key.
 */
using UnityEngine;

/// <summary>
/// IStorage over the engine's PlayerPrefs; every key is put behind the given prefix.
/// Booleans are kept as 0/1 ints.
/// </summary>
public class PlayerPrefsStorage : IStorage
{
    private string m_prefix;

    public PlayerPrefsStorage(string prefix)
    {
        // A null prefix becomes empty, so Key never joins null to a key, and DeleteAll is allowed
        // as it would be for the unprefixed storage.
        m_prefix = prefix ?? string.Empty;
    }

    private string Key(string key)
    {
        // With the prefix "p1_", the key "mp_player_id" is stored as "p1_mp_player_id".
        return m_prefix + key;
    }

    public bool IsAvailable()
    {
        return true;
    }

    public bool Save()
    {
        PlayerPrefs.Save();
        return true;
    }

    public bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(Key(key));
    }

    public void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(Key(key));
    }

    /// <summary>
    /// PlayerPrefs can't list its keys, so only the storage without a prefix can clear itself.
    /// </summary>
    public void DeleteAll()
    {
        if (m_prefix.Length != 0)
        {
            // Throwing here, instead of clearing everything, keeps a prefixed storage from wiping
            // the other storages' keys.
            throw new System.NotSupportedException("PlayerPrefsStorage: DeleteAll with a prefix");
        }
        PlayerPrefs.DeleteAll();
    }

    public int GetInt(string key)
    {
        return PlayerPrefs.GetInt(Key(key), 0);
    }

    public int GetInt(string key, int defaultValue)
    {
        return PlayerPrefs.GetInt(Key(key), defaultValue);
    }

    public float GetFloat(string key)
    {
        return PlayerPrefs.GetFloat(Key(key), 0f);
    }

    public float GetFloat(string key, float defaultValue)
    {
        return PlayerPrefs.GetFloat(Key(key), defaultValue);
    }

    public string GetString(string key)
    {
        return PlayerPrefs.GetString(Key(key), string.Empty);
    }

    public string GetString(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(Key(key), defaultValue);
    }

    public bool GetBool(string key)
    {
        return GetBool(key, false);
    }

    public bool GetBool(string key, bool defaultValue)
    {
        // A bool is stored as an int, so any nonzero value reads as true. A missing key returns
        // the default, mapped through 0 or 1 first.
        return PlayerPrefs.GetInt(Key(key), defaultValue ? 1 : 0) != 0;
    }

    public void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(Key(key), value);
    }

    public void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(Key(key), value);
    }

    public void SetString(string key, string value)
    {
        PlayerPrefs.SetString(Key(key), value);
    }

    public void SetBool(string key, bool value)
    {
        // true is written as 1 and false as 0, which GetBool reads back as nonzero and zero.
        PlayerPrefs.SetInt(Key(key), value ? 1 : 0);
    }
}
