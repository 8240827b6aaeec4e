/*
 * Sets the image on the descendant named btn_Store to the store icon for a platform. The Image is
 * found once and kept, and icons are loaded from Resources once per platform into a static cache
 * shared by all panels.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Alvario.Modules.PortalAds
{		internal class PortalAdsStorePanel : MonoBehaviour
	{
		private Image graphic;
		public void SetStore(OperatingSystems system)
		{
			// Cached after the first lookup, so renaming or replacing btn_Store later is not
			// picked up.
			if (graphic == null)
				graphic = this.GetComponentInDescendantsByName<Image>("btn_Store");
			graphic.sprite = StoreIconLoader.Get(system);
		}
		private static class StoreIconLoader
		{
			private const string basePath = "Layout/";
			private readonly static Dictionary<OperatingSystems, string> paths = new Dictionary<OperatingSystems, string>()
			{
				{ OperatingSystems.Android, "PortalAds_StoreAndroid" },
				{ OperatingSystems.IOS, "PortalAds_StoreIOS" },
			};
			private static Dictionary<OperatingSystems, Sprite> icons = new Dictionary<OperatingSystems, Sprite>();
			/// <summary>
			/// For example, Android loads "Layout/PortalAds_StoreAndroid". A platform missing from
			/// paths, such as Windows, makes the indexer throw, and a failed load caches null
			/// without retrying.
			/// </summary>
			public static Sprite Get(OperatingSystems system)
			{
				if (icons.ContainsKey(system) == false)
				{
					Sprite icon = Resources.Load<Sprite>(basePath + paths[system]);
					icons.Add(system, icon);
				}
				return icons[system];
			}
		}
	}
}
