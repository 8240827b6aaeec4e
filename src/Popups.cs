/// <summary>
/// Five popup kinds; Pay is zero and so the default value.
/// </summary>
public enum Popups
{
	Pay,
	Reset,
	StackItem,
	ReceiveResources,
	Confirm
}
