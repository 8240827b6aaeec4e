/*
 * Shows one portal ad per Open call. Open prepares the layout, builds a request from the device's
 * platform, language and orientation plus the module's game id, and runs SendRequest as a
 * coroutine on the layout. A good reply sets the link and either reuses a texture cached by image
 * URL or starts SendImageRequest. A failed or timed-out reply shows a random bundled fallback from
 * PickRandom. Both paths end by starting the layout's close countdown. Two flags keep Open from
 * starting again while either coroutine runs, and the fallback list and texture cache are static,
 * so all controllers share them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Alvario.Debug;

using UnityEngine;

namespace Alvario.Modules.PortalAds
{		internal class PortalAdsController
	{
		/// <summary>
		/// Filled on first use by InitializeFallbacks. It stays empty on platforms without fallback
		/// entries.
		/// </summary>
		private readonly static List<PortalAdsFallbackResponse> fallbacks = new List<PortalAdsFallbackResponse>();
		/// <summary>
		/// Holds downloaded ad textures keyed by image URL. Only OnRecievedImage adds to it and
		/// nothing removes entries, so a second request for the same image URL skips the download.
		/// </summary>
		private readonly static Dictionary<string, Texture2D> requestResults = new Dictionary<string, Texture2D>();

		private IPortalAdsModule module;
		/// <summary>
		/// Set for the whole of SendRequest and checked by Open.
		/// </summary>
		private bool isSendingRequest;
		/// <summary>
		/// Set from the start of an image download until OnRecievedImage, which the cached-image
		/// path also calls.
		/// </summary>
		private bool isSendingImageRequest;

		private PortalAdsRequest request;
		private PortalAdsResponse response;
		private Coroutine currentRoutine;
		
		public PortalAdsController(IPortalAdsModule module)
		{
			this.module = module;
			// The layout is created at construction, so the layout prefab must exist in Resources
			// by then, or PortalAdsLayoutFactory throws.
			Layout = PortalAdsLayoutFactory.Create();
			Layout.AttachModule(module as PortalAdsModule);
		}
		/// <summary>
		/// Builds three fallbacks per orientation per language, so 2 orientations give 12 entries
		/// on Android or iOS; on Windows nothing is added and PickRandom finds no fallback.
		/// </summary>
		private static void InitializeFallbacks()
		{
			// Acts as a run-once guard. Where nothing was added, the loop runs again on every
			// PickRandom and still adds nothing.
			if (fallbacks.Count > 0)
				return;
			string[] languages = { "de", "en" };
			foreach (Orientations orientation in System.Enum.GetValues(typeof(Orientations)))
				foreach (string lang in languages)
				{
					// GetOperatingSystem throws on non-handheld devices, so in that case the
					// fallback path fails here rather than returning null.
					if (PortalAdsUtility.GetOperatingSystem() == OperatingSystems.Android)
					{
						// The index becomes part of the image resource name, so indexes 0 to 2
						// must match the bundled textures.
						fallbacks.Add(new PortalAdsFallbackResponse(lang, orientation, 0, "https://PUBLISHER_ID.measurementapi.com/serve?action=click&publisher_id=PUBLISHER_ID&site_id=SITE_ID_ANDROID_0&my_publisher=CAMPAIGN_ANDROID_0"));
						fallbacks.Add(new PortalAdsFallbackResponse(lang, orientation, 1, "https://PUBLISHER_ID.measurementapi.com/serve?action=click&publisher_id=PUBLISHER_ID&site_id=SITE_ID_ANDROID_1&my_publisher=CAMPAIGN_ANDROID_1"));
						fallbacks.Add(new PortalAdsFallbackResponse(lang, orientation, 2, "https://PUBLISHER_ID.measurementapi.com/serve?action=click&publisher_id=PUBLISHER_ID&site_id=SITE_ID_ANDROID_2&my_publisher=CAMPAIGN_ANDROID_2"));
					}
					else if (PortalAdsUtility.GetOperatingSystem() == OperatingSystems.IOS)
					{
						fallbacks.Add(new PortalAdsFallbackResponse(lang, orientation, 0, "https://PUBLISHER_ID.measurementapi.com/serve?action=click&publisher_id=PUBLISHER_ID&site_id=SITE_ID_IOS_0&destination_id=DESTINATION_ID_IOS_0&my_publisher=CAMPAIGN_IOS_0"));
						fallbacks.Add(new PortalAdsFallbackResponse(lang, orientation, 1, "https://PUBLISHER_ID.measurementapi.com/serve?action=click&publisher_id=PUBLISHER_ID&site_id=SITE_ID_IOS_1&my_publisher=CAMPAIGN_IOS_1"));
						fallbacks.Add(new PortalAdsFallbackResponse(lang, orientation, 2, "https://PUBLISHER_ID.measurementapi.com/serve?action=click&publisher_id=PUBLISHER_ID&site_id=SITE_ID_IOS_2&my_publisher=CAMPAIGN_IOS_2"));
					}
				}
		}

		public PortalAdsLayout Layout { get; private set; }
		/// <summary>
		/// A call made while a request or image download is in flight does nothing.
		/// </summary>
		public void Open()
		{
			if (isSendingRequest || isSendingImageRequest)
				return;
			Layout.Open();
			// SetOrientation creates the orientation panel, so it must come before
			// SetLoadingIndicatorEnabled and LockClose, which use the panel's loading image and
			// fill image.
			Layout.SetOrientation(PortalAdsUtility.GetOrientation());
			Layout.SetLoadingIndicatorEnabled(true);
			// Close stays locked from here until a later EnableCloseTimer countdown runs out.
			Layout.LockClose();
			request = new PortalAdsRequest(PortalAdsUtility.GetOperatingSystem(), PortalAdsUtility.GetLanguage(), PortalAdsUtility.GetOrientation(), module.GameId);
			currentRoutine = Layout.StartCoroutine(SendRequest());
			isSendingRequest = true;
		}
		private IEnumerator SendRequest()
		{
			// Polls once per frame with a 5-second budget measured in frame time. At 60 fps that
			// is about 300 frames before timing out.
			WWW www = new WWW(request.ToURL());
			float timer = 5f;
			while (!www.isDone && timer >= 0)
			{
				timer -= Time.deltaTime;
				yield return null;
			}
			// A negative timer means the loop ended by timeout rather than completion, so a slow
			// reply counts as a failure even if it has no error.
			if (string.IsNullOrEmpty(www.error) && timer >= 0)
			{
				response = new PortalAdsResponse(www.text);
				Layout.SetURL(response.URL);
				Layout.SetRemoveAds(response.RemoveAds);
				if (requestResults.ContainsKey(response.ImageURL))
				{
					// A cached texture is applied at once, which also hides the loading indicator
					// and clears the image flag.
					OnRecievedImage(requestResults[response.ImageURL]);
				}
				else
				{
					currentRoutine = Layout.StartCoroutine(SendImageRequest());
				}
				// Starts the countdown now. OnRecievedImage restarts it at the full five seconds
				// when the image arrives.
				Layout.EnableCloseTimer();
			}
			else
			{
				Debug.LogWarning("Unable to connect to portal!\n" + www.error);
				PortalAdsFallbackResponse fallback = PickRandom();
				// With no fallback, the previous URL and ad image on the layout are left as they
				// were.
				if (fallback != null)
				{
					Layout.SetURL(fallback.URL);
					Layout.SetAd(fallback.Image);
					Layout.SetRemoveAds(fallback.RemoveAds);
				}
				Layout.SetLoadingIndicatorEnabled(false);
				Layout.EnableCloseTimer();
			}
			www.Dispose();
			// The orientation is read again, so a device rotated during the request gets the
			// matching panel.
			Layout.SetOperatingSystem(PortalAdsUtility.GetOperatingSystem());
			Layout.SetOrientation(PortalAdsUtility.GetOrientation());
			isSendingRequest = false;
		}
		/// <summary>
		/// Uses the same 5-second per-frame timeout as SendRequest. Here a timeout or error is only
		/// logged, and whatever texture the WWW holds is still passed on.
		/// </summary>
		private IEnumerator SendImageRequest()
		{
			isSendingImageRequest = true;

			WWW www = new WWW(response.ImageURL);
			float timer = 5f;
			while (!www.isDone && timer >= 0)
			{
				timer -= Time.deltaTime;
				yield return null;
			}
			if (timer < 0)
				Debug.LogWarning("Reached timeout!");
			if (!string.IsNullOrEmpty(www.error))
				Debug.LogWarning("Unable to load image!\n" + www.error);
			OnRecievedImage(www.texture);
			www.Dispose();
		}
		/// <summary>
		/// Sets and caches only a non-null texture, keeping the first texture stored per URL. It
		/// always restarts the close timer, clears the image flag and hides the loading indicator.
		/// </summary>
		private void OnRecievedImage(Texture2D tex)
		{
			if (tex != null)
			{
				Layout.SetAd(tex);
				if(!requestResults.ContainsKey(response.ImageURL))
					requestResults[response.ImageURL] = tex;
			}
			Layout.EnableCloseTimer();
			isSendingImageRequest = false;
			Layout.SetLoadingIndicatorEnabled(false);
		}
		
		private PortalAdsFallbackResponse PickRandom()
		{
			InitializeFallbacks();
			Orientations orientation = PortalAdsUtility.GetOrientation();
			// Fallbacks exist only for "de" and "en", so any other request language takes the
			// English ones; with none for this platform there is no fallback.
			var results = fallbacks.Where(f => f.Language == request.Language && f.Orientation == orientation).ToArray();
			if (results.Length == 0)
				results = fallbacks.Where(f => f.Language == "en" && f.Orientation == orientation).ToArray();
			// Random.Range with int bounds excludes the upper bound. With 3 matches, for example,
			// the index is 0, 1 or 2.
			return results.Length > 0 ? results[Random.Range(0, results.Length)] : null;
		}
		private class PortalAdsControllerException : System.Exception
		{
			public PortalAdsControllerException(string message) : base(message) { }
		}
		private static class PortalAdsLayoutFactory
		{
			/// <summary>
			/// Loaded once and kept in a static field. Later Create calls only instantiate it.
			/// </summary>
			private const string resourcePath = "PortalAdsLayout";
			private static GameObject prefab;
			public static PortalAdsLayout Create()
			{
				if(prefab == null)
				{
					prefab = Resources.Load<GameObject>(resourcePath);
					if (prefab == null)
						throw new PortalAdsControllerException("Unable to load PortalAdsLayout!");
				}
				GameObject instance = GameObject.Instantiate<GameObject>(prefab);
				// Giving the copy the prefab's name drops the "(Clone)" suffix Unity adds on
				// instantiation.
				instance.name = prefab.name;
				// Returns null if the prefab has no PortalAdsLayout on its root.
				return instance.GetComponent<PortalAdsLayout>();
			}
		}
	}
}
