/// <summary>
/// Mouse button numbers as Input.GetMouseButton takes them.
/// </summary>
public enum CLICK_MOUSE
{
	LEFT = 0
}
