/*
 * Boss-victory overlay that shows a dropped item. Enable pauses the fight and subscribes Tick.
 * Tick spins the item shine and moves the particle emitter with it. Three seconds after
 * StartTimer, Tick plays Disable and resumes the fight. Disable hides the overlay. If a temporary
 * item is pending, it hands off to a stack-item popup; otherwise it finishes the way the base
 * overlay does.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOverlayWinBoss : UIOverlay {

    private const float time = 3f;

    private float timer;
    private bool timerStarted;
    
    public Image ItemIcon;
    public Animator Animator;
    public Transform ItemShine;
    public Material ParticleMaterial;

    public override void Enable(bool enable)
    {
        base.Enable(enable);

        timer = 0.0f;
        timerStarted = false;

        FightController.Instance.Pause();

        GameController.Instance.OnGameTick += Tick;
    }

    public void SetItemIcon(CraftClicker.Bonus.BonusItemData data)
    {
        ItemIcon.sprite = data.Icon;
    }

    public override void Disable()
    {
        // The popup branch skips base.Disable and leaves Tick subscribed, so OnAnimationEnd is not
        // raised there. The popup receives this overlay in its Setup.
        gameObject.SetActive(false);   

        if (SBonusItemDataContainer.Instance.Temporary != null)
        {
            UIPopupStackItem popupItem = (UIPopupStackItem)MenuController.Instance.ShowPopup(Popups.StackItem);
            popupItem.Setup(this, SBonusItemDataContainer.Instance.Temporary);
        }
        else
        {
            base.Disable();

            GameController.Instance.OnGameTick -= Tick;

            //Skip the timer but NOT the repeat UI
            Actions.SkipTimer();
        }
    }

    public void Close()
    {
        Disable();
        UISparcles.Instance.Clear();
    }

    private void Tick(float deltaTime)
    {
        ItemShine.Rotate(Vector3.back * deltaTime * 64);

        if (timerStarted)
            timer += deltaTime;
        if (timerStarted && timer >= time)
        {
            // Cleared so that Disable and Resume run once for each StartTimer.
            timerStarted = false;

            Animator.Play("Disable");
            FightController.Instance.Resume();

        }

        float ratioWidth = ItemShine.position.x / Screen.width;
        float ratioHeight = ItemShine.position.y / Screen.height;

        // Maps the shine's screen position to -1..1 on each axis: the screen centre gives (0,0)
        // and the bottom-left corner gives (-1,-1).
        ParticleMaterial.SetVector("EmitterPosition", new Vector2(ratioWidth, ratioHeight) * 2 - Vector2.one);
    }

    public void StartTimer()
    {
        timerStarted = true;
    }

    public override void InitializeCustom()
    {
        base.InitializeCustom();
    }
}
