/*
 * Instantiates the Prefabs array as children of this object, at most once per index. It then
 * initializes nested PrefabHolders. Only when every nested holder reports ready and all prefabs
 * exist does it enable this object's behaviours, initialize IInitializable components on it and
 * its children, and activate children added after the first call. A nested holder that is not
 * ready, or an exception, leaves IsInitialized false, so a later Initialize call retries and
 * reuses instances already stored by index.
 */
using UnityEngine;
using System.Collections.Generic;

using System;

public class PrefabHolder : MonoBehaviour, IInitializable
{
	public bool IsRoot = false;
	public GameObject[] Prefabs;
	
	/// <summary>
	/// Setting this to false makes sense for buildings
	/// </summary>
	public bool ActivateChildren = true;
	
	public bool IsInitialized { get; set; }
	public bool IsInstantiated { get; private set; }
	
	/// <summary>
	/// The sentinel -1 is replaced on the first call, before any instance is added. Children at
	/// that index or higher are the ones created afterwards.
	/// </summary>
	private int initialChildCount = -1;
	private Dictionary<int, GameObject> instantiated = new Dictionary<int, GameObject>();
	
	public void Initialize()
	{
		// initialize prefabs value
		if (initialChildCount == -1)
			initialChildCount = this.transform.childCount;
		
		if(IsInitialized)return;
		IsInitialized = true;
		
		try
		{
			GameObject prefab;
			GameObject instance;
			PrefabHolder holder;
			
			// set all childs inactive and instantiate all prefabs
			bool childsAlreadyInitialized = true;
			for(int i = 0; i < Prefabs.Length; i++)
			{
				prefab = Prefabs[i];
				
				if(instantiated.ContainsKey(i))
					instance = instantiated[i];
				else
				{
					// A null prefab makes Instantiate throw before the null check. The catch below
					// then logs it and resets IsInitialized.
					instance = Instantiate(prefab);
				
					if (instance != null)
					{
						instance.name = prefab.name;
				
						instance.transform.SetParent(transform, false);
						instance.transform.SetAsLastSibling();
						instance.transform.localScale = Vector3.one;
						
						instantiated.Add(i, instance);
					}
					else throw new Exception("The prefab you want to instantiate is null!" + this);
				}
				
				holder = instance.GetComponent<PrefabHolder>();
				if (holder != null)
				{
					holder.Initialize();
					// A nested holder that is not ready keeps this holder uninitialized, so the
					// whole subtree is retried on the next call.
					IsInitialized &= holder.IsInitialized;
					childsAlreadyInitialized &= holder.IsInitialized;
				}
			}
			
			IsInstantiated = instantiated.Count == Prefabs.Length;
			
			if (childsAlreadyInitialized && IsInstantiated)
			{
				// activate all components and enable init
				foreach (Behaviour beh in GetComponents<Behaviour>())
				{
					beh.enabled = true;
					
					if (beh is IInitializable && !(beh is PrefabHolder))
					{
						((IInitializable)beh).Initialize();
						IsInitialized &= ((IInitializable)beh).IsInitialized;
					}
				}
				
				// initialize all child components (not recursively because this instance should be handled)
				foreach (Behaviour beh in GetComponentsInChildren<Behaviour>(true))
				{
					if (beh is IInitializable && !(beh is PrefabHolder))
					{
						((IInitializable)beh).Initialize();
						IsInitialized &= ((IInitializable)beh).IsInitialized;
					}
				}
				
				// activate all childs beyond this "root prefab scope"
				bool activeState;
				for (int i = 0; i < transform.childCount; i++)
					if (initialChildCount <= i)
					{
						activeState = transform.GetChild(i).gameObject.activeSelf; 
						// Each new child is activated once. Its prior active state is restored
						// when ActivateChildren is false.
						transform.GetChild(i).gameObject.SetActive(true);
						
						if (!ActivateChildren)
							transform.GetChild(i).gameObject.SetActive(activeState);
					}
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning("Exception in " + this + "\n" + ex);
			IsInitialized = false;
		}
	}
}
