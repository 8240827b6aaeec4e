/*
 * Sits on the layout prefab's root and holds one panel instance for the current orientation. The
 * panel's buttons are wired to open the ad URL, ask for ad removal, or close. Close is blocked
 * from LockClose until the five-second countdown started by EnableCloseTimer reaches zero in
 * Update, and the img_Fill image shows the time left. SetOrientation must run before any method
 * that touches the panel or the loading image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Modules.PortalAds
{		internal class PortalAdsLayout : MonoBehaviour
	{
		/// <summary>
		/// Serves both as the countdown start and as the denominator of the fill fraction.
		/// </summary>
		private const float closeTimerMax = 5f;
		[SerializeField]
		private GameObject landscapePrefab;
		[SerializeField]
		private GameObject portraitPrefab;
		
		private PortalAdsModule module;
		private GameObject currentlyActive;

		private string url;
		private Orientations currentOrientation;
		private Sprite ad;
		private string removeAds;
		private float closeTimer;
		private bool isCloseLocked;
		private RectTransform loading;

		private void Update()
		{
			if (currentlyActive == null)
				return;
			// Rotates by a fixed angle per frame, so the spinner's speed follows the frame rate,
			// unlike the timer.
			if(loading != null)
				loading.Rotate(0, 0, -1.5f);
			if (closeTimer > 0)
			{
				// Counts down by the frame time, so close unlocks after five seconds at any frame rate.
				closeTimer -= Time.deltaTime;
				if (closeTimer <= 0)
				{
					closeTimer = 0;
					isCloseLocked = false;
				}
				// Shows the time left as a fraction. For example, 2.5 seconds left gives a fill of
				// 0.5.
				currentlyActive.transform.GetComponentInDescendantsByName<Image>("img_Fill").fillAmount = Mathf.Clamp01(closeTimer / closeTimerMax);
			}
		}
		internal void Open()
		{
			if (!gameObject.activeSelf)
				gameObject.SetActive(true);
		}
		/// <summary>
		/// Without a later EnableCloseTimer, close stays locked.
		/// </summary>
		internal void LockClose()
		{
			isCloseLocked = true;
			currentlyActive.transform.GetComponentInDescendantsByName<Image>("img_Fill").fillAmount = 1;
		}
		/// <summary>
		/// Each call resets the countdown to the full five seconds, so calling it twice restarts
		/// the wait.
		/// </summary>
		internal void EnableCloseTimer()
		{
			closeTimer = closeTimerMax;
			currentlyActive.transform.GetComponentInDescendantsByName<Image>("img_Fill").fillAmount = 1;
		}
		/// <summary>
		/// The first non-null module attached stays. A different one is ignored afterward, while
		/// null or the same module is accepted.
		/// </summary>
		internal void AttachModule(PortalAdsModule module)
		{
			if (this.module != module && this.module != null)
				return;
			this.module = module;
		}
		private void CheckModule()
		{
			if (module == null)
				throw new PortalAdsLayoutException("Associated module doesn't exist!");
		}
		internal void SetLoadingIndicatorEnabled(bool enabled)
		{
			// Needs loading, so SetOrientation must already have run.
			loading.gameObject.SetActive(enabled);
		}
		internal void SetAd(Texture2D tex)
		{
			// Searches the whole layout breadth-first and uses the first "btn_Ad" that has a
			// RawImage.
			this.GetComponentInDescendantsByName<RawImage>("btn_Ad").texture = tex;
		}
		internal void SetURL(string url)
		{
			this.url = url;
		}
		internal void SetRemoveAds(string removeAds)
		{
			this.GetComponentInDescendantsByName<Text>("txt_RemoveAds").text = removeAds;
		}
		internal void SetOperatingSystem(OperatingSystems os)
		{
			this.GetComponentInDescendant<PortalAdsStorePanel>().SetStore(os);
		}
		/// <summary>
		/// Builds a panel when there is none or the orientation changed, destroying the old one, so
		/// button listeners are only added to fresh instances.
		/// </summary>
		internal void SetOrientation(Orientations orientation)
		{
			if (orientation == currentOrientation && currentlyActive != null)
				return; //no change needed
			if (currentlyActive != null && orientation != currentOrientation)
				Destroy(currentlyActive.gameObject);
			currentOrientation = orientation;
			currentlyActive = Instantiate(currentOrientation == Orientations.Landscape ? landscapePrefab : portraitPrefab);
			currentlyActive.transform.SetParent(transform, false);
			currentlyActive.transform.localScale = Vector3.one;
			currentlyActive.SetActive(true);
			AddButtonListeningFor(currentlyActive.transform);
			// Must be looked up again because the previous panel's loading image went with it.
			loading = currentlyActive.transform.GetComponentInDescendantsByName<RectTransform>("img_Loading");
		}
		private void AddButtonListeningFor(Component c)
		{
			//remove all ads
			c.transform.GetComponentInDescendantsByName<Button>("btn_RemoveAds").onClick.AddListener(OnRemoveAds);
			//Open store
			c.transform.GetComponentInDescendantsByName<Button>("btn_Ad").onClick.AddListener(OnOpenStore);
			c.transform.GetComponentInDescendantsByName<Button>("btn_Store").onClick.AddListener(OnOpenStore);
			//Close
			c.transform.GetComponentInDescendantsByName<Button>("btn_Close").onClick.AddListener(OnClose);
		}
		
		private void OnOpenStore()
		{
			// With no URL set, for example after a failed request with no fallback, the ad and
			// store buttons do nothing.
			if (!string.IsNullOrEmpty(url))
				Application.OpenURL(url);
		}
		private void OnRemoveAds()
		{
			CheckModule();
			module.FireRemoveAds();
		}
		private void OnClose()
		{
			// Clicks are ignored during the countdown. Once it ends, Closed is raised before the
			// layout is hidden.
			if (isCloseLocked)
				return;
			CheckModule ();
			module.FireClosed ();
			this.gameObject.SetActive (false);
		}

		private class PortalAdsLayoutException : System.Exception
		{
			public PortalAdsLayoutException(string message) : base(message) { }
		}
	}
}
