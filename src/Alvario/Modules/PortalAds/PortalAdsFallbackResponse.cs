/*
 * Describes one bundled ad. The constructor builds its image resource path and remove-ads text
 * from the language, orientation and index, and the texture is loaded from Resources the first
 * time Image is read.
 */
using UnityEngine;

namespace Alvario.Modules.PortalAds
{	internal class PortalAdsFallbackResponse
	{
		private string imageName;
		private Texture2D image;
		public PortalAdsFallbackResponse(string lang, Orientations orientation, int index, string storeURL)
		{
			// For example, "en", Portrait and 1 give "Fallback/PortalAds_en_Portrait_1".
			imageName = "Fallback/PortalAds_" + lang + "_" + orientation + "_" + index;
			URL = storeURL;
			Language = lang;
			Orientation = orientation;
			// Only "de" gets German text, and every other language gets English.
			RemoveAds = lang == "de" ? "Werbung entfernen!" : "Remove Ads!";
		}

		public Texture2D Image
		{
			get
			{
				// A missing resource leaves image null, so each later read tries the load again.
				if (image == null)
					image = Resources.Load<Texture2D>(imageName);
				return image;
			}
		}
		public string URL { get; private set; }
		public string Language { get; private set; }
		public Orientations Orientation { get; private set; }
		public string RemoveAds { get; private set; }
	}
}
