/// <summary>
/// Abstract base for effects that initialize, then activate and deactivate, with a processing flag
/// set by subclasses.
/// </summary>
public abstract class FXController : IInitializable
{
	public abstract void ActivateFX();
	public abstract void DeactivateFX();
	public abstract void Initialize();
	
	public bool IsProcessing { get; protected set; }
	
	public bool IsInitialized { get; set; }
	
	protected bool initialized;
}
