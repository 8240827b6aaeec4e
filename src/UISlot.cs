using UnityEngine;

/// <summary>
/// A place an item can be dropped on; UIBonusItemSlot sets both flags from its mode.
/// </summary>
public class UISlot : MonoBehaviour
{
    public bool CanBeDroppedOn { get; set; }

    public bool IsActiveSlot { get; set; }
}
