// Stand-in for the Unity engine.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // A data file that ships under a part's Resources folder (copied beside the assemblies) loads as a
    // TextAsset; any other load gives a blank placeholder of the asked type, or null for a prefab.
    public static class Resources
    {
        /// <summary>
        /// A missing asset gives null in Unity; here it becomes a new blank object of the asked
        /// type, named after the last path segment: "ui/icons/star" asked as Texture2D gives a 2x2
        /// texture named "star".
        /// </summary>
        internal static Object Placeholder(string path, Type type)
        {
            if (type == null || type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)
                || type.IsAbstract)
            {
                return null;
            }
            Object asset;
            if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                asset = new Texture2D(2, 2);
            }
            else if (type == typeof(Material))
            {
                asset = new Material((Shader)null);
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                asset = ScriptableObject.CreateInstance(type);
            }
            else if (type.GetConstructor(Type.EmptyTypes) != null)
            {
                asset = (Object)Activator.CreateInstance(type);
            }
            else
            {
                return null;
            }
            int slash = path == null ? -1 : path.LastIndexOf('/');
            asset.name = path == null ? string.Empty : path.Substring(slash + 1);
            return asset;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path != null && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset)))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                string folder = Path.GetDirectoryName(file);
                string[] found = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(file) + ".*") : new string[0];
                if (found.Length > 0)
                {
                    TextAsset asset = new TextAsset();
                    asset.m_bytes = File.ReadAllBytes(found[0]);
                    asset.name = Path.GetFileName(file);
                    return asset;
                }
            }
            return Placeholder(path, systemTypeInstance);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        // A folder holds nothing.
        public static Object[] LoadAll(string path)
        {
            // Always empty here, while Unity returns every asset in that Resources folder.
            return new Object[0];
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return new Object[0];
        }

        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            return Placeholder(assetPath, type);
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            Object[] found = EngineLoop.FindObjects(type, true).ToArray();
            Object[] result = (Object[])Array.CreateInstance(type, found.Length);
            Array.Copy(found, result, found.Length);
            return result;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        /// <summary>
        /// Finishes at once and frees nothing; Unity unloads asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.m_isDone = true;
            return op;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return new T[0];
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            return (T)Placeholder(assetPath, typeof(T));
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<Object> found = EngineLoop.FindObjects(typeof(T), true);
            return found.ConvertAll(o => (T)o).ToArray();
        }
    }
}
