/*
 * Contract for a portal ads module with a game id, Show, and Closed and RemoveAds events.
 */
using Alvario.Modules.Core;

namespace Alvario.Modules.PortalAds
{
	public interface IPortalAdsModule : IModule
	{
		event PortalAdsButtonEvent Closed;
		event PortalAdsButtonEvent RemoveAds;

		int GameId { get; }
		void Show();
	}
}
