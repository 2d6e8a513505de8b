/// <summary>
/// A key-value store the profile and settings are saved to.
/// </summary>
public interface IStorage
{
    bool IsAvailable();
    bool Save();
    bool HasKey(string key);
    void DeleteKey(string key);
    void DeleteAll();

    /// <summary>
    /// Each of the four value kinds (int, float, string, bool) has a getter that takes only the
    /// key, one that also takes a caller-given default, and a matching setter keyed by the same
    /// string.
    /// </summary>
    int GetInt(string key);
    int GetInt(string key, int defaultValue);
    float GetFloat(string key);
    float GetFloat(string key, float defaultValue);
    string GetString(string key);
    string GetString(string key, string defaultValue);
    bool GetBool(string key);
    bool GetBool(string key, bool defaultValue);

    void SetInt(string key, int value);
    void SetFloat(string key, float value);
    void SetString(string key, string value);
    void SetBool(string key, bool value);
}
