using UnityEngine;
namespace CraftClicker.Tutorial
{
    /// <summary>
    /// Handles the generation of the correct tutorial text.
    /// </summary>
    public class TutorialText : MonoBehaviour
    {
        /// <summary>
        /// Language key is "tut_" plus the step's current page key.
        /// </summary>
        public void SetText(TutorialStep step)
        {
            GetComponentInChildren<Language>().SetIdentifier("tut_" + step.Text);
        }
    }
}
