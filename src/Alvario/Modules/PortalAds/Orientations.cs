/*
 * Two screen orientations; Landscape is zero, the default value.
 */
namespace Alvario.Modules.PortalAds
{
	public enum Orientations
	{
		Landscape,
		Portrait
	}
}
