// Stand-in for ParseInstance (one object of a Parse backend class). Keeps the fields set on it;
// Create ends at once with an error, as there is no backend.
using System;
using System.Collections.Generic;

public class ParseInstance
{
    private readonly ParseClass m_class;
    private readonly Dictionary<string, object> m_fields = new Dictionary<string, object>();

    public ParseInstance(ParseClass parseClass)
    {
        m_class = parseClass;
    }

    internal static ParseInstance Failed(ParseClass parseClass, string error, int code)
    {
        ParseInstance instance = new ParseInstance(parseClass);
        instance.isDone = true;
        instance.error = error;
        instance.code = code;
        return instance;
    }

    public bool isDone { get; private set; }
    public string error { get; private set; }
    public int code { get; private set; }

    public void Set(string key, object value)
    {
        m_fields[key] = value;
    }

    public T Get<T>(string key)
    {
        object value;
        if (m_fields.TryGetValue(key, out value) && value != null)
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }
        return default(T);
    }

    public void Create()
    {
        isDone = true;
        error = "no Parse backend for " + m_class.path;
        code = 503;
    }
}
