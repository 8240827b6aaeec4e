using UnityEngine;

/// <summary>
/// Component on a placed prefab; PrefabInitializer only looks it up.
/// </summary>
public class PrefabItem : MonoBehaviour
{
}
