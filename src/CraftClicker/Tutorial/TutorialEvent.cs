/*
 * Delegate for handlers that receive the tutorial step concerned.
 */
namespace CraftClicker.Tutorial
{
    public delegate void TutorialEvent(TutorialStep step);
}
