/*
 * Parameterless void delegate behind the portal ads Closed and RemoveAds events.
 */
namespace Alvario.Modules.PortalAds
{
	public delegate void PortalAdsButtonEvent();
}
