/*
 * Parameterless void delegate for tutorial guide events.
 */
namespace CraftClicker.Tutorial
{
    public delegate void TutorialGuideEvent();
}
