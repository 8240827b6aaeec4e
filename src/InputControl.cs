/// <summary>
/// Base for input sources. Subclasses implement CheckInput, which PerformGameTick runs only while
/// IsListening, and PerformBulletTick runs always with deltaTime divided by BulletTimeScale.
/// Enabling an instance makes it the static Current.
/// </summary>
public abstract class InputControl
{
    private bool enabled;

    public static InputControl Current { get; private set; }

    public float ClickThreshold = 0.2f;

    public bool IsListening { get; set; }

    public bool Enabled
    {
        get
        {
            return enabled;
        }

        protected set
        {
            enabled = value;
            if (enabled)
            {
                Current = this;
            }
        }
    }

    public void PerformGameTick(float deltaTime)
    {
        if (IsListening)
        {
            CheckInput(deltaTime);
        }
    }

    public void PerformBulletTick(float deltaTime)
    {
        CheckInput(deltaTime / GameController.Instance.BulletTimeScale);
    }

    protected abstract void CheckInput(float deltaTime);
}
