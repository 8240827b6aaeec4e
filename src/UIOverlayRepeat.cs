/*
 * Yes/No overlay tied to the fight. OnEnable plays MoveIn, shows the crystal reward for the
 * previous level and raises OnChangingVisibility(true). Yes or No records the choice, plays
 * MoveOut and raises OnChangingVisibility(false). MovedOut then acts on the choice and hides the
 * overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOverlayRepeat : UIOverlay
{
    public Text RewardCount;

    bool performedAction;

    private enum Action
    {
        Default,
        Yes,
        No
    }

    private Action toPerform;

    public delegate void ChangingVisibility(bool visibile);
    public static event ChangingVisibility OnChangingVisibility;

    private void OnEnable()
    {
        GetComponent<Animator>().Play("MoveIn");

        if (RewardCount != null)
        {
            // The reward uses LevelCurrent - 1 with the same formula as UIOverlayWin.
            RewardCount.text = GameUtility.GetFormattedGameResource(DataCrystal.GetCrystalsForLevel(FightController.Instance.LevelCurrent - 1, ValueMediators.Player.GetBonusCrystals()));
        }

        if (OnChangingVisibility != null)
            OnChangingVisibility(true);
    }

    public override void Enable(bool enable)
    {
        base.Enable(enable);
        // Reset after base.Enable so the next Yes or No is accepted. While MoveOut plays,
        // performedAction blocks a second tap from either button.
        performedAction = false;
    }

    public void MovedIn()
    {
    }

    public void MovedOut()
    {
        // Yes skips the timer only while the fight is ending. Default does nothing beyond hiding
        // the overlay.
        if (toPerform == Action.Yes)
        {
            if (FightController.Instance.IsEnding)
                Actions.SkipTimer();
        }
        else if (toPerform == Action.No)
        {
            Actions.FightAbort();
        }

        Disable();
    }

    public void Yes()
    {
        if (!performedAction)
        {
            toPerform = Action.Yes;
            GetComponent<Animator>().Play("MoveOut");

            performedAction = true;

            if (OnChangingVisibility != null)
                OnChangingVisibility(false);
        }
    }

    public void No()
    {
        if (!performedAction)
        {
            toPerform = Action.No;
            GetComponent<Animator>().Play("MoveOut");

            performedAction = true;

            if (OnChangingVisibility != null)
                OnChangingVisibility(false);
        }
    }
}
