/*
 * A runtime memory inspector. While switched on through SetActive, it draws a column of IMGUI
 * buttons: one toggles the sort order, others request unused-asset unloading or a managed GC, and
 * the rest dump every loaded object of one type to a text file. ListObjects builds each dump,
 * sorting with the shared ObjectComparer and summing runtime sizes, and SaveDump writes it beside
 * the persistent data folder. Only the first instance to wake becomes the static singleton.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class DetectLeaks : MonoBehaviour
{
	private static DetectLeaks sm_instance;

	private bool m_active = false;

	private Rect m_sortRect;
	private Rect m_unusedAssetsRect;
	private Rect m_GCRect;
	private Rect m_textureRect;
	private Rect m_soundRect;
	private Rect m_animationRect;
	private Rect m_gameObjectRect;
	private Rect m_meshesRect;
	private Rect m_textAssetRect;

	private ObjectComparer m_comparer = new ObjectComparer();

	/// <summary>
	/// Orders objects by runtime memory, largest first. Equal sizes, or any pair when size ordering
	/// is off, fall back to Comparer.Default on the names.
	/// </summary>
	public class ObjectComparer : System.Collections.Generic.IComparer<UnityEngine.Object>
	{
		private bool m_bySize = true;
		
		public int Compare(UnityEngine.Object o1, UnityEngine.Object o2)
		{
			if(m_bySize)
			{
				int o1MemSize = Profiler.GetRuntimeMemorySize(o1);
				int o2MemSize = Profiler.GetRuntimeMemorySize(o2);
				
				// Returning 1 when o1 is smaller puts larger objects earlier, giving descending
				// order.
				if(o1MemSize < o2MemSize)
					return 1;
				
				if(o1MemSize > o2MemSize)
					return -1;
			}
			
			return System.Collections.Comparer.Default.Compare(o1.name, o2.name);
		}
		
		public bool GetOrderBySize()
		{
			return m_bySize;
		}
		
		public void SetOrderBySize(bool value)
		{
			m_bySize = value;
		}
	}

	void Awake()
	{
		if(null == sm_instance)
		{
			sm_instance = this;
		}
		else
		{
			// Later instances destroy only this component, not their GameObject.
			UnityEngine.Object.Destroy(this);
		}
	}
	
	public static DetectLeaks Instance()
	{
		return sm_instance;
	}
	
	public bool GetActive()
	{
		return m_active;
	}

	void Start()
	{
		// Screen size is read once here, so later resolution changes do not move the buttons. All
		// buttons sit at 65% of the width, 30% wide and 10% high, stacked in 10% height steps.
		m_sortRect.Set(Screen.width*0.65f, Screen.height*0.0f, Screen.width*0.3f, Screen.height*0.1f);
		m_unusedAssetsRect.Set(Screen.width*0.65f, Screen.height*0.1f, Screen.width*0.3f, Screen.height*0.1f);
		m_GCRect.Set(Screen.width*0.65f, Screen.height*0.2f, Screen.width*0.3f, Screen.height*0.1f);

		m_textureRect.Set(Screen.width*0.65f, Screen.height*0.3f, Screen.width*0.3f, Screen.height*0.1f);
		m_soundRect.Set(Screen.width*0.65f, Screen.height*0.4f, Screen.width*0.3f, Screen.height*0.1f);
		m_animationRect.Set(Screen.width*0.65f, Screen.height*0.5f, Screen.width*0.3f, Screen.height*0.1f);
		
		m_gameObjectRect.Set(Screen.width*0.65f, Screen.height*0.6f, Screen.width*0.3f, Screen.height*0.1f);
		m_meshesRect.Set(Screen.width*0.65f, Screen.height*0.7f, Screen.width*0.3f, Screen.height*0.1f);

        m_textAssetRect.Set(Screen.width * 0.65f, Screen.height * 0.8f, Screen.width * 0.3f, Screen.height * 0.1f);
    }

	public void SetActive(bool active)
	{
		m_active = active;
	}

	void OnGUI()
	{
		if(!m_active)
			return;

		if(GUI.Button(m_sortRect, "Sort by size: " + m_comparer.GetOrderBySize()))
		{
			// The new order only affects later dumps.
			m_comparer.SetOrderBySize(!m_comparer.GetOrderBySize());
		}
		
		if(GUI.Button(m_unusedAssetsRect, "Unload Unused Assets"))
		{
			ResourcesProvider.UnloadUnusedAssets();
		}
		
		if(GUI.Button(m_GCRect, "Mono Garbage Collect"))
		{
			GC.Collect();
		}
		
		if(GUI.Button(m_textureRect, "List Loaded Textures"))
		{
			SaveDump(ListObjects<Texture>(true), "TexturesDump.txt");
		}
		
		if(GUI.Button(m_soundRect, "List Loaded Sounds"))
		{
			SaveDump(ListObjects<AudioClip>(true), "SoundsDump.txt");
		}

		if(GUI.Button(m_animationRect, "List Loaded Animations"))
		{
			SaveDump(ListObjects<AnimationClip>(true), "AnimationsDump.txt");
		}
		
		if(GUI.Button(m_gameObjectRect, "List Loaded GameObjects"))
		{
			SaveDump(ListObjects<GameObject>(true), "GameObjectsDump.txt");
		}

		if(GUI.Button(m_meshesRect, "List Loaded Meshes"))
		{
			SaveDump( ListObjects<Mesh>(true), "MeshDump.txt");
		}
	}
	
	public string ListObjects<T>(bool withDebugLog) where T : UnityEngine.Object
	{
		UnityEngine.Object[] objects = ResourcesProvider.FindObjectsOfTypeAll(typeof(T));
		System.Array.Sort(objects, m_comparer);
		
		string dump = string.Empty;
		int dumpLenght = 0;
		int curSize = 0;
		
		for(int i=0; i<objects.Length; i++)
		{
			string objName;
			
			if(objects[i].name == string.Empty)
				objName = "'No_Name'";
			else
				objName = objects[i].name;

			curSize = Profiler.GetRuntimeMemorySize(objects[i]);
			dumpLenght += curSize;
			// Each line holds index, name and size with thousands separators, e.g. "0. Grass
			// (1,048,576)". dumpLenght accumulates the sizes for the header.
			objName = string.Format("{0}. {1} ({2:N0})\n", i, objName, curSize );
			dump += objName;
			
			if( withDebugLog )
				DebugUtils.Log( objName );
		}

		string totalDebug = string.Format("{0}. Count: {1}.  Size: {2:N0}\n", typeof(T).ToString(), objects.Length, dumpLenght);
		
		if( withDebugLog )
			DebugUtils.Log( totalDebug );
		
		// The summary of type, count and total size is prepended so the file opens with it.
		dump = totalDebug + dump;

		return dump;
	}

	private string GetMobileDocumentsPath()
	{
		string applicationDataPath = Application.persistentDataPath;
		// Cuts the last path segment, giving the parent of persistentDataPath. If the path has no
		// '/', LastIndexOf returns -1 and Substring throws.
		return applicationDataPath.Substring(0, applicationDataPath.LastIndexOf('/'));
	}
	
	private void SaveDump(string dump, string fileName)
	{
		string writePath = GetMobileDocumentsPath() + "/" + fileName;
		
		byte[] data = new UTF8Encoding().GetBytes(dump);
		// File.Create replaces any earlier dump with the same name.
		Stream s = File.Create(writePath);
		s.Write(data, 0, data.Length);
		s.Flush();
		s.Close();
	}
}
