// Stand-in for the Unity engine.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random sm_random = new System.Random();

        public static float value
        {
            get { return (float)sm_random.NextDouble(); }
        }

        // Both ends included.
        public static float Range(float min, float max)
        {
            return min + (float)sm_random.NextDouble() * (max - min);
        }

        // Max excluded, unless min equals max.
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return sm_random.Next(min, max);
        }
    }
}
