/*
 * Internal delegate passing a tutorial step with one of its requirements.
 */
namespace CraftClicker.Tutorial
{
    internal delegate void TutorialRequirementEvent(TutorialStep step, TutorialRequirement requirement);
}
