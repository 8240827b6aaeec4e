using UnityEngine;

namespace CraftClicker.Upgrade
{
    /// <summary>
    /// Component on the Crystal building; plays its animation when a reset is collected.
    /// </summary>
    public class BuildingCrystal : MonoBehaviour
    {
        public void StartResetAnimation()
        {
            GetComponent<Animator>().SetTrigger("Reset");
        }
    }
}
