/*
 * The public entry point. Constructing it creates the controller, which also instantiates the
 * layout, and sets the supported languages to English and German. Show opens an ad, and the
 * layout's buttons call FireClosed and FireRemoveAds, which raise the two events.
 */
using Alvario.Modules.Core;

using UnityEngine;

namespace Alvario.Modules.PortalAds
{	public class PortalAdsModule : IModule, IPortalAdsModule
	{
		private PortalAdsButtonEvent closed;
		private PortalAdsButtonEvent removeAds;

		private PortalAdsController controller;

		public PortalAdsModule(int gameId)
		{
			GameId = gameId;
			controller = new PortalAdsController(this);
			// SupportedLanguages is static in PortalAdsUtility, so the last module constructed, or
			// the last call to this method, decides it for all modules.
			SetSupportedLanguages("en", "de");
		}

		public event PortalAdsButtonEvent Closed
		{
			add
			{
				closed += value;
			}

			remove
			{
				closed -= value;
			}
		}
		public event PortalAdsButtonEvent RemoveAds
		{
			add
			{
				removeAds += value;
			}

			remove
			{
				removeAds -= value;
			}
		}

		public int GameId { get; private set; }
		public void Show()
		{
			controller.Open();
		}
		/// <summary>
		/// Codes should be lowercase, because GetLanguage compares lowercased codes against this
		/// list.
		/// </summary>
		public void SetSupportedLanguages(params string[] languages)
		{
			PortalAdsUtility.SupportedLanguages = languages;
		}
		public void Dispose()
		{
		}

		public void OnGameInitialized()
		{
		}

		public void OnRegister()
		{
		}

		internal void FireClosed()
		{
			// With no subscribers, the click only has the layout's own effect.
			if (closed != null)
				closed();
		}
		internal void FireRemoveAds()
		{
			if (removeAds != null)
				removeAds();
		}
	}
}
