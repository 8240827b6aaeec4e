/// <summary>
/// Something that is set up by repeated Initialize calls until it reports IsInitialized.
/// </summary>
public interface IInitializable
{
	bool IsInitialized { get; set; }

	void Initialize();
}
