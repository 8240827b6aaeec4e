/// <summary>
/// Abstract class for clickers that can be drivable
/// </summary>
public abstract class Clicker : IInitializable
{
    public delegate void ValueChangedEvent(double value);

    public delegate void ClickEvent();

    public ValueChangedEvent OnValueChanged;
    public ClickEvent OnPerformedClick;

    /// <summary>
    /// Indicates, whether the clicker is enabled to do clicks
    /// </summary>
    public bool IsClickingEnabled { get; private set; }

    /// <summary>
    /// Performs the next game tick
    /// </summary>
    /// <param name="deltaTime">Time progressed since last tick</param>
    public abstract void PerformTick(float deltaTime);

    /// <summary>
    /// Executes the clicking logic
    /// </summary>
    public abstract void PerformClick();

    public bool IsInitialized
    {
        get; set;
    }

    public bool IsInDrive
    {
        get; private set;
    }

    public abstract void Initialize();

    /// <summary>
    /// Constructor for classes extending Clicker
    /// </summary>
    protected Clicker()
    {

    }

    /// <summary>
    /// Enables the drive
    /// </summary>
    public virtual void EnableDrive()
    {
        // Guarded so repeated calls neither log again nor change state.
        if (!IsInDrive)
        {
            IsInDrive = true;

            UnityEngine.Debug.Log("Enabled drive: " + this);
        }
    }

    /// <summary>
    /// Disables the drive
    /// </summary>
    public virtual void DisableDrive()
    {
        if (IsInDrive)
        {
            IsInDrive = false;

            UnityEngine.Debug.Log("Disabled drive: " + this);
        }
    }

    /// <summary>
    /// Trigger the value changed event
    /// </summary>
    protected void Trigger(double value)
    {
        if (OnValueChanged != null)
            OnValueChanged(value);
    }

    /// <summary>
    /// Sets whether the clicker can be clicked
    /// </summary>
    public void SetClickingEnabled(bool enabled)
    {
        // Assigns only when the value actually changes.
        if (enabled != IsClickingEnabled)
            IsClickingEnabled = enabled;
    }

    /// <summary>
    /// Resets the drive back to its initial values
    /// </summary>
    public virtual void Reset()
    {

    }
}
