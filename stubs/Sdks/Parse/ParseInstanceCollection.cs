// Stand-in for ParseInstanceCollection (the answer to a Parse backend query). There is no
// backend: it is done at once, with an error and no items.
public class ParseInstanceCollection
{
    public ParseInstanceCollection(string error, int code)
    {
        isDone = true;
        this.error = error;
        this.code = code;
        items = new ParseInstance[0];
    }

    public bool isDone { get; private set; }
    public string error { get; private set; }
    public int code { get; private set; }
    public ParseInstance[] items { get; private set; }
}
