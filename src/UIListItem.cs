/*
 * Abstract list entry tied to one upgrade command and one building, which subclasses fill in
 * through Command and AttachedBuilding. While the object is enabled it listens for game currency
 * changes through RefreshValues, so disabled entries are not redrawn.
 */
using UnityEngine;

public abstract class UIListItem : UIItem
{
    // -------------------------------------------------
    // Properties
    // -------------------------------------------------
    public Data.UpgradeTypes Command { get; protected set; }

    public Building AttachedBuilding { get; protected set; }

    public bool IsLast
    {
        get
        {
            // True only when both ropes are hidden; the setter hides or shows both together, which
            // the getter then reads back.
            return !(this.LeftRope.activeSelf || this.RightRope.activeSelf);
        }

        set
        {
            this.LeftRope.SetActive(!value);
            this.RightRope.SetActive(!value);
        }
    }

    public UIScreen Parent { get; set; }

    // -------------------------------------------------
    // Variables
    // -------------------------------------------------
    public GameObject LeftRope;

    public GameObject RightRope;

	public GameObject ShadowOverlay;

    // -------------------------------------------------
    // Enable / Disable
    // -------------------------------------------------
    protected virtual void OnEnable()
    {
        // Paired with the removal in OnDisable so a disabled entry stops receiving currency
        // events.
        GameResources.OnValueChanged += RefreshValues;
    }

    protected virtual void OnDisable()
    {
        GameResources.OnValueChanged -= RefreshValues;
    }

    // -------------------------------------------------
    // Methods
    // -------------------------------------------------
	public abstract void PerformClick();

    public abstract void Refresh();

    public abstract void Refresh(Data d);

    protected abstract void RefreshValues(double value, GameCurrencies currency);
}
