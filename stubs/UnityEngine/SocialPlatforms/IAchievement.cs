// Stand-in for the Unity engine.
namespace UnityEngine.SocialPlatforms
{
    // An achievement as the platform's social service reports it.
    public interface IAchievement
    {
        string id { get; set; }

        bool completed { get; }
    }
}
