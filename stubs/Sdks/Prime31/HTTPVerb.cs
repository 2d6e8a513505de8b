// Stand-in for Prime31.HTTPVerb of the Prime31 plugins: the verb of a Graph API request.
namespace Prime31
{
    public enum HTTPVerb
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
