/// <summary>
/// Eleven easing curve families; Linear is zero, the default value.
/// </summary>
public enum EasingTypes
{
	Linear,
	Sine,
	Quadratic,
	Cubic,
	Quart,
	Quint,
	Exponential,
	Circular,
	Back,
	Elastic,
	Bounce
}
