// Stand-in for the Unity engine.
namespace UnityEngine.Assertions
{
    // The parts only import the namespace; their Assert.Throw calls bind to the game's own Assert.
    public static class Assert
    {
    }
}
