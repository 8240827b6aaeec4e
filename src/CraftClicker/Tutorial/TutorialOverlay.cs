using UnityEngine;
namespace CraftClicker.Tutorial
{
    /// <summary>
    /// Marks the object under a requirement's parent panel that tutorial hands are moved under.
    /// </summary>
    public class TutorialOverlay : MonoBehaviour
    {
    }
}
