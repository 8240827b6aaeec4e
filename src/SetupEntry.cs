/*
 * Describes a prefab to place at an offset under a parent. The building constructor loads
 * "building_" plus the type name and caches one shared animator prefab. The path constructor loads
 * any prefab. Each instantiate method throws when the entry kind does not match. InstantiateEntry
 * places the clone directly at the offset. InstantiateBuilding places an animator wrapper at the
 * offset and nests the building inside it at zero, then returns the building's Building component.
 */
using UnityEngine;


using System;

/// <summary>
/// Sets up insantiated buildings or prefabs.
/// </summary>
public class SetupEntry
{
	/// <summary>
	/// The prefab of the BuildingAnimator.
	/// </summary>
	static private GameObject BuildingAnimatorPrefab { get; set; }
	
	public SetupEntry(BuildingTypes type, Vector2 offsetPosition)
	{
		IsBuilding = true;

		if (BuildingAnimatorPrefab == null)
		{
			// Static, so the animator prefab is loaded once and shared by all building entries.
			BuildingAnimatorPrefab = Resources.Load<GameObject>("Prefabs/Buildings/BuildingAnimator");
	
			if (BuildingAnimatorPrefab == null)
				throw new Exception("Unable to find the BuildingAnimatorPrefab!");
		}
		
		// The enum value is appended by name, for example "building_Wall".
		Prefab = Resources.Load<GameObject>("Prefabs/Buildings/building_" + type);
	
		if (Prefab == null)
			throw new Exception("Unable to find building prefab for " + type);
	
		OffsetPosition = offsetPosition;
	}
 
	public SetupEntry(string prefabPath, Vector2 offsetPosition)
	{
		IsBuilding = false;
		Prefab = Resources.Load<GameObject>(prefabPath);
	
		if (Prefab == null)
			throw new Exception("Unable to load prefab! " + prefabPath);
	
		OffsetPosition = offsetPosition;
	}
	
	public GameObject Prefab { get; private set; }
	public Vector2 OffsetPosition { get; private set; }
	public bool IsBuilding { get; private set; }
	public bool IsSpell { get; set; }
	
	
	/// <summary>
	/// Instantiates a prefab and sets the parenting transform.
	/// </summary>
	/// <returns>The instantiated entry.</returns>
	/// <param name="parent">Target parent.</param>
	public GameObject InstantiateEntry(Transform parent)
	{
		if (IsBuilding)
			throw new Exception("SetupEntry is a building! " + Prefab);
	
		GameObject clone = GameObject.Instantiate(Prefab) as GameObject;
		clone.name = Prefab.name;
	
		// The cast requires the prefab's root transform to be a RectTransform, or it throws.
		RectTransform recTransform = (RectTransform)clone.transform;
		recTransform.SetParent(parent);
		// SetParent keeps the world transform by default, so the scale is reset to one afterwards.
		recTransform.localScale = Vector3.one;
		recTransform.anchoredPosition = OffsetPosition;
	
		return clone;
	}
	
	
	/// <summary>
	/// Instantiates a building and sets the parent transform + a building animator.
	/// </summary>
	/// <returns>The building.</returns>
	/// <param name="parent">Target parent.</param>
	public Building InstantiateBuilding(Transform parent)
	{
		if (IsBuilding == false)
			throw new Exception("SetupEntry is not a building! " + Prefab);
	
		// instantiate animator
		GameObject animatorClone = GameObject.Instantiate(BuildingAnimatorPrefab) as GameObject;
		
		RectTransform animatorTransform = (RectTransform)animatorClone.transform;
		animatorTransform.SetParent(parent);
		animatorTransform.localScale = Vector3.one;
		// The wrapper is positioned with localPosition, while the building inside it is anchored
		// at zero.
		animatorTransform.localPosition = OffsetPosition;
		animatorTransform.SetAsLastSibling();
	
		// instantiate parent
		GameObject buildingClone = GameObject.Instantiate(Prefab) as GameObject;
		// Unity appends "(Clone)" to instantiated names, and this strips it.
		var cleanName = buildingClone.name.Replace("(Clone)", string.Empty).Trim();
		buildingClone.name = cleanName;
	
		RectTransform cloneTransform = (RectTransform)buildingClone.transform;
		cloneTransform.SetParent(animatorTransform);
		cloneTransform.localScale = Vector3.one;
		cloneTransform.anchoredPosition = Vector2.zero;
		
		// For example, "building_Wall" gives "buildingAnimator_Wall".
		animatorClone.name = "buildingAnimator_" + cleanName.Replace("building_", string.Empty);
	
		// This returns null if the prefab has no Building component.
		return buildingClone.GetComponent<Building>();
	}
}
