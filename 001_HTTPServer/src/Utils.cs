using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Scene and layout helpers of the game: finding children by name, the components of a scene,
/// the effect point nearest a hit, relative HUD places in pixels, grouped digits.
/// </summary>
public static class Utils
{
    /// <summary>
    /// The first descendant of root with that name, depth first; null when there is none.
    /// </summary>
    public static Transform FindChildRecursive(this Transform root, string name)
    {
        for (int i = 0; i < root.childCount; ++i)
        {
            Transform child = root.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChildRecursive(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static GameObject FindChildRecursive(GameObject root, string name)
    {
        Transform found = FindChildRecursive(root.transform, name);
        return found != null ? found.gameObject : null;
    }

    /// <summary>
    /// Adds to result every descendant of root whose name starts with prefix ("tag_effect" finds
    /// "tag_effect", "tag_effect_01", ...).
    /// </summary>
    public static void FindChildsRecursive(Transform root, string prefix, List<Transform> result)
    {
        for (int i = 0; i < root.childCount; ++i)
        {
            Transform child = root.GetChild(i);
            if (child.name.StartsWith(prefix))
            {
                result.Add(child);
            }
            FindChildsRecursive(child, prefix, result);
        }
    }

    /// <summary>
    /// How deep under root the named child lies (its direct children are at level + 1); -1 when it
    /// is not there.
    /// </summary>
    public static int GetChildLevel(Transform root, string name, int level)
    {
        for (int i = 0; i < root.childCount; ++i)
        {
            Transform child = root.GetChild(i);
            if (child.name == name)
            {
                return level + 1;
            }
            int found = GetChildLevel(child, name, level + 1);
            if (found >= 0)
            {
                return found;
            }
        }
        return -1;
    }

    /// <summary>
    /// The named descendant whose depth is nearest to level (another rig may nest it one level
    /// more or less); null when none has the name.
    /// </summary>
    public static Transform FindChildApproximately(Transform root, string name, int level, int currentLevel)
    {
        Transform best = null;
        int bestDistance = int.MaxValue;
        FindChildApproximately(root, name, level, currentLevel, ref best, ref bestDistance);
        return best;
    }

    private static void FindChildApproximately(Transform root, string name, int level, int currentLevel, ref Transform best, ref int bestDistance)
    {
        for (int i = 0; i < root.childCount; ++i)
        {
            Transform child = root.GetChild(i);
            if (child.name == name)
            {
                int distance = Mathf.Abs(currentLevel + 1 - level);
                if (distance < bestDistance)
                {
                    best = child;
                    bestDistance = distance;
                }
            }
            FindChildApproximately(child, name, level, currentLevel + 1, ref best, ref bestDistance);
        }
    }

    /// <summary>
    /// Every component of type T on the scene's objects, inactive ones included.
    /// </summary>
    public static List<T> GetAllComponentsInScene<T>() where T : Component
    {
        List<T> result = new List<T>();
        foreach (Object found in Resources.FindObjectsOfTypeAll(typeof(T)))
        {
            T component = found as T;
            if (component != null)
            {
                result.Add(component);
            }
        }
        return result;
    }

    /// <summary>
    /// The effect point nearest the hit transform; the hit transform itself when there is none.
    /// </summary>
    public static Transform GetBestEffectPoint(Transform hit, List<Transform> effectPoints)
    {
        Transform best = hit;
        float bestSqr = float.MaxValue;
        Vector3 position = hit.position;
        foreach (Transform point in effectPoints)
        {
            float sqr = (point.position - position).sqrMagnitude;
            if (sqr < bestSqr)
            {
                bestSqr = sqr;
                best = point;
            }
        }
        return best;
    }

    /// <summary>
    /// A HUD place given in fractions of the screen, in pixels.
    /// </summary>
    public static void ToScreenPos(Vector2 pos, out Vector2 screenPos)
    {
        screenPos = new Vector2(pos.x * Screen.width, pos.y * Screen.height);
    }

    public static void ToScreenPos(Rect rect, out Rect screenRect)
    {
        screenRect = new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
    }

    /// <summary>
    /// The number with its digits in groups of groupSize from the right: 1234567 by 3 gives
    /// "1 234 567".
    /// </summary>
    public static string FormatNumberByDigitNumber(this int number, int groupSize)
    {
        return FormatNumberByDigitNumber((long)number, groupSize);
    }

    public static string FormatNumberByDigitNumber(this long number, int groupSize)
    {
        string digits = (number < 0 ? -number : number).ToString();
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < digits.Length; ++i)
        {
            if (i > 0 && (digits.Length - i) % groupSize == 0)
            {
                result.Append(' ');
            }
            result.Append(digits[i]);
        }
        return number < 0 ? "-" + result : result.ToString();
    }
}
