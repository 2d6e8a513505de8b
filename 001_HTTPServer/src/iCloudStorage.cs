/*
 * Implements IStorage where this iCloud store cannot be used. The setters, Save, HasKey,
 * IsAvailable, the bool getters and the single-argument float and int getters only call
 * Assert.Throw with the current platform, then return zero, false or nothing. The float, int and
 * string getters that take a default call HasKey, which asserts and returns false, so they return
 * that default. DeleteAll and DeleteKey do nothing, and byte loading and the GetAll methods throw
 * NotSupportedException.
 */
using UnityEngine;
using System.Collections.Generic;

public class iCloudStorage : Singleton<iCloudStorage>, IStorage
{
    /// <summary>
    /// Key read by GetLastSavingDate through GetString, so the caller receives GetString's default.
    /// </summary>
    static string sm_lastSavingDate = "ig_last_saving_date";

    public void DeleteAll() { }

    public void DeleteKey(string key) { }

    public float GetFloat(string key) 
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
        return 0; 
    }

    /// <summary>
    /// HasKey returns false here, so execution that continues past its assertion skips the second
    /// one and returns defaultValue.
    /// </summary>
    public float GetFloat(string key, float defaultValue)
    {
        if (HasKey(key))
            Assert.Throw("WRONG USING ON " + Application.platform);

        return defaultValue; 
    }

    public int GetInt(string key)
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
        return 0; 
    }
    
    public int GetInt(string key, int defaultValue) 
    {
        if (HasKey(key))
            Assert.Throw("WRONG USING ON " + Application.platform);

        return defaultValue; 
    }

    public string GetLastSavingDate()
    {
        return GetString(sm_lastSavingDate);
    }

    public string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    public string GetString(string key, string defaultValue)
    {        
        if (HasKey(key))
            Assert.Throw("WRONG USING ON " + Application.platform);

        return defaultValue;
    }

    public bool IsAvailable()
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
        return false;
    }
    
    public bool HasKey(string key)
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
        return false;
    }

    public bool Save()
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
        return false;
    }

    /// <summary>
    /// Reports success only when IsAvailable does, and IsAvailable here calls Assert.Throw and
    /// returns false.
    /// </summary>
    public bool Load()
    {
        if(IsAvailable())
            return true;

        return false;
    }

    public void SetFloat(string key, float value)
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
    }

    public void SetInt(string key, int value)
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
    }

    public void SetString(string key, string value)
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
    }

    public bool Load(byte[] bytes)
    {
        throw new System.NotSupportedException();
    }


    public Dictionary<string, float> GetAllFloat(string keyPrefix)
    {
        throw new System.NotSupportedException();
    }

    public Dictionary<string, int> GetAllInt(string keyPrefix)
    {
        throw new System.NotSupportedException();
    }

    public Dictionary<string, string> GetAllString(string keyPrefix)
    {
        throw new System.NotSupportedException();
    }

    public bool GetBool(string key)
    {
        return GetBool(key, false);
    }

    /// <summary>
    /// Unlike the other getters that take a default, this one does not consult HasKey and returns
    /// false whatever default is passed.
    /// </summary>
    public bool GetBool(string key, bool defaultValue)
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
        return false;
    }

    public Dictionary<string, bool> GetAllBool(string keyPrefix)
    {
        throw new System.NotSupportedException();
    }

    public void SetBool(string key, bool value)
    {
        Assert.Throw("WRONG USING ON " + Application.platform);
    }
}
