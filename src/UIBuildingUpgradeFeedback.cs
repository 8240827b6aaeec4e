/*
 * Shows a press-duration fill and an upgrade count such as x3 on a prefab instance made by Create.
 * Add raises the count and replays the Start animation, and FadeOut fires the Disable trigger
 * before OnFadeOutEnd destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingUpgradeFeedback : MonoBehaviour
{
    private static GameObject prefab;
    Image pressIndicator;
    Text count;
    Animator animator;

    int counter = 0;

    void Awake()
    {
        pressIndicator = this.GetComponentInDescendantsByName<Image>("img_Duration");
        count = this.GetComponentInDescendantsByName<Text>("txt_Upgrade");
        animator = GetComponent<Animator>();
        // Kept hidden until the counter is nonzero; Add(0) below writes x0 and plays Start without
        // showing it.
        this.GetComponentInDescendantsByName<Transform>("scaler").gameObject.SetActive(false);
        // The counter animates with the event trigger
        Add(0);
    }

    public void Add(int amount)
    {
        counter += amount;
        count.text = "x" + counter;

        // Once shown it stays shown, even if later amounts bring the counter back to 0.
        if (counter != 0)
        {
            this.GetComponentInDescendantsByName<Transform>("scaler").gameObject.SetActive(true);
        }

        animator.Play("Start");
    }

    public void SetDurationFill(float fill)
    {
        pressIndicator.fillAmount = fill;
    }

    public void FadeOut()
    {
        animator.SetTrigger("Disable");
    }

    public void OnFadeOutEnd()
    {
        Destroy(gameObject);
    }

    public static UIBuildingUpgradeFeedback Create()
    {
        // The prefab is loaded on the first call and kept in a static field, and the instance is
        // returned without a parent.
        if (prefab == null)
        {
            prefab = Resources.Load<GameObject>("Prefabs/UI/Effects/panel_BuildingUpgradeEffect");
        }

        GameObject go = GameObject.Instantiate(prefab);
        return go.GetComponent<UIBuildingUpgradeFeedback>();
    }
}
