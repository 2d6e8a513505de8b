// Stand-in for ParseClass (a class of objects on the Parse backend, reached through its REST
// plugin). There is no backend: every request ends at once with an error, a sign-in answers
// not signed in.
public class ParseClass
{
    private static readonly ParseClass sm_users = new ParseClass("/users");

    private readonly string m_path;

    public ParseClass(string path)
    {
        m_path = path;
    }

    public static ParseClass users
    {
        get { return sm_users; }
    }

    public string path
    {
        get { return m_path; }
    }

    public static ParseInstance Authenticate(string username, string password)
    {
        return ParseInstance.Failed(sm_users, "not signed in", 401);
    }

    public ParseInstance New()
    {
        return new ParseInstance(this);
    }

    public ParseInstanceCollection List(string query)
    {
        return new ParseInstanceCollection("no Parse backend", 503);
    }
}
