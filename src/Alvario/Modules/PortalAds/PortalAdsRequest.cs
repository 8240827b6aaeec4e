/*
 * Holds the ad query parameters and formats them into the portal URL. The platform and orientation
 * are stored as lowercased enum names.
 */
using System;
using UnityEngine;

namespace Alvario.Modules.PortalAds
{
	[Serializable]
	internal class PortalAdsRequest
	{
		private const string url = "https://ads.portal.example/ads?os={0}&lang={1}&orientation={2}&pure_game={3}";

		[SerializeField]
		private string os;
		[SerializeField]
		private string lang;
		[SerializeField]
		private string orientation;
		[SerializeField]
		private int pure_game;

		internal PortalAdsRequest(OperatingSystems os, string lang, Orientations orientation, int pure_game)
		{
			// For example, Android becomes "android" and Landscape becomes "landscape".
			this.os = os.ToString().ToLower();
			this.lang = lang;
			this.orientation = orientation.ToString().ToLower();
			this.pure_game = pure_game;
		}
		public string OperatingSystem
		{
			get { return os; }
		}
		public string Language
		{
			get { return lang; }
		}
		public string Orientation
		{
			get { return orientation; }
		}
		public int GameId
		{
			get { return pure_game; }
		}

		public string ToURL()
		{
			// For example, android, "de", portrait and 42 fill the query as
			// os=android&lang=de&orientation=portrait&pure_game=42.
			return string.Format(url, os, lang, orientation, pure_game);
		}
	}
}
