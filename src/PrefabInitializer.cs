/*
 * Singleton created lazily on first access to Instance. Initialize runs the hierarchy step and
 * then the prefab step at most once successfully: IsInitialized becomes true only if neither
 * throws, so a failed call can be repeated. PrefabEntry loads a GameObject from Resources by path
 * and throws when the path yields nothing. It can also name a parent object that is searched for
 * in the scene on each access.
 */
using UnityEngine;


using System;
	
/// <summary>
/// Initializes all the persistent prefabs and assures they're in the correct parent.
/// </summary>
public class PrefabInitializer : IInitializable
{
	#region singleton
	private static PrefabInitializer unique;
	
	public static PrefabInitializer Instance
	{
		get
		{
			if (unique == null)
				unique = new PrefabInitializer();
			
			return unique;
		}
	}
	
	private PrefabInitializer() {}
	#endregion

	#region object PrefabEntry
	private class PrefabEntry
	{
		public PrefabEntry(string path)
		{
			Prefab = Resources.Load<GameObject>(path);
		
			if (Prefab == null)
				throw new Exception("Unable to load prefab from resources! " + path);
		}
	
		public PrefabEntry(string path, string parent)
		{
			Prefab = Resources.Load<GameObject>(path);
		
			if (Prefab == null)
				throw new Exception("Unable to load prefab from resources! " + path);
		
		 	Parent = parent;
		}
	
		public string Parent { get; private set; }
		public GameObject ParentInScene
		{
			get
			{
				// GameObject.Find searches only active objects by name, so an inactive parent also
				// throws.
				var found = GameObject.Find(Parent);
			
				if (found == null)
					throw new Exception("Unable to find parent GameObject in scene! " + Parent);
			
				return found;
			}
		}
	
		public GameObject Prefab { get; private set; }
		public PrefabItem PrefabItem
		{
			get
			{
				if (Prefab != null)
				{
					// This returns null when the prefab has no PrefabItem component.
					return Prefab.GetComponent<PrefabItem>();
				}

				throw new Exception("Prefab is null!");
			}
		}

		public Component[] GetComponents()
		{
			if (Prefab != null)
				return Prefab.GetComponents<Component>();

			throw new Exception("Prefab is null!");
		}
	}
	#endregion
	
	#region IInitializable implementation
	
	public bool IsInitialized { get; set; }
	
	public void Initialize()
	{
		if (IsInitialized) return;

		try
		{
			GenerateHierarchy();
			GeneratePrefabs();
		
			IsInitialized = true;
		}
		catch (Exception)
		{
		}
	}
	
	private void GenerateHierarchy()
	{
	}
	
	private void GeneratePrefabs()
	{
	}
	
	#endregion
}
