/*
 * Static helpers that read the platform, screen orientation and system language, plus
 * breadth-first searches for components under a transform. The language is mapped to a two-letter
 * code and kept only if it is in SupportedLanguages. Every search clears and reuses one static
 * queue and the current and currentsChild fields, so one search must not start while another is
 * running.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Alvario.Modules.PortalAds
{		internal static class PortalAdsUtility
	{
		/// <summary>
		/// Several languages share a code, such as the three Chinese entries, and Unknown maps to
		/// English. A language not listed here makes GetLanguage's lookup throw.
		/// </summary>
		private readonly static Dictionary<SystemLanguage, string> languages = new Dictionary<SystemLanguage, string>()
		{
			{ SystemLanguage.Afrikaans, "AF" },
			{ SystemLanguage.Arabic, "AR" },
			{ SystemLanguage.Basque, "EU" },
			{ SystemLanguage.Belarusian, "BY" },
			{ SystemLanguage.Bulgarian, "BG" },
			{ SystemLanguage.Catalan, "CA" },
			{ SystemLanguage.Chinese, "ZH" },
			{ SystemLanguage.Czech, "CS" },
			{ SystemLanguage.Danish, "DA" },
			{ SystemLanguage.Dutch, "NL" },
			{ SystemLanguage.English, "EN" },
			{ SystemLanguage.Estonian, "ET" },
			{ SystemLanguage.Faroese, "FO" },
			{ SystemLanguage.Finnish, "FI" },
			{ SystemLanguage.French, "FR" },
			{ SystemLanguage.German, "DE" },
			{ SystemLanguage.Greek, "EL" },
			{ SystemLanguage.Hebrew, "IW" },
			{ SystemLanguage.Hungarian, "HU" },
			{ SystemLanguage.Icelandic, "IS" },
			{ SystemLanguage.Indonesian, "IN" },
			{ SystemLanguage.Italian, "IT" },
			{ SystemLanguage.Japanese, "JA" },
			{ SystemLanguage.Korean, "KO" },
			{ SystemLanguage.Latvian, "LV" },
			{ SystemLanguage.Lithuanian, "LT" },
			{ SystemLanguage.Norwegian, "NO" },
			{ SystemLanguage.Polish, "PL" },
			{ SystemLanguage.Portuguese, "PT" },
			{ SystemLanguage.Romanian, "RO" },
			{ SystemLanguage.Russian, "RU" },
			{ SystemLanguage.SerboCroatian, "HR" },
			{ SystemLanguage.Slovak, "SK" },
			{ SystemLanguage.Slovenian, "SL" },
			{ SystemLanguage.Spanish, "ES" },
			{ SystemLanguage.Swedish, "SV" },
			{ SystemLanguage.Thai, "TH" },
			{ SystemLanguage.Turkish, "TR" },
			{ SystemLanguage.Ukrainian, "UK" },
			{ SystemLanguage.Unknown, "EN" },
			{ SystemLanguage.Vietnamese, "VI" },
			{ SystemLanguage.ChineseSimplified, "ZH" },
			{ SystemLanguage.ChineseTraditional, "ZH" },
		};

		private readonly static Queue<Transform> toInspect = new Queue<Transform>();
		private static Transform current, currentsChild;

		internal static string[] SupportedLanguages { get; set; }
		public static OperatingSystems GetOperatingSystem()
		{
			// Any device that does not report Handheld throws before the platform is checked.
			if ((SystemInfo.deviceType != DeviceType.Handheld))
				throw new PortalAdsUtilityException("Unsupported device type!");
			switch (Application.platform)
			{
				// OSXPlayer and tvOS are also treated as IOS.
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.OSXPlayer:
				case RuntimePlatform.tvOS:
					return OperatingSystems.IOS;
				case RuntimePlatform.Android:
					return OperatingSystems.Android;
				case RuntimePlatform.WindowsEditor:
				case RuntimePlatform.WSAPlayerX86:
				case RuntimePlatform.WSAPlayerX64:
				case RuntimePlatform.WSAPlayerARM:
				case RuntimePlatform.WP8Player:
					return OperatingSystems.Windows;
				default:
					throw new PortalAdsUtilityException("Unknown Platform = " + Application.platform + "!");
			}
		}
		public static Orientations GetOrientation()
		{
			// Any value other than the four handled cases throws.
			switch (Screen.orientation)
			{
				case ScreenOrientation.LandscapeLeft:
				case ScreenOrientation.LandscapeRight:
					return Orientations.Landscape;
				case ScreenOrientation.Portrait:
				case ScreenOrientation.PortraitUpsideDown:
					return Orientations.Portrait;
				default:
					throw new PortalAdsUtilityException("Unkown orientation = " + Screen.orientation + "!");
			}
		}
		public static string GetLanguage()
		{
			// For example, German gives "DE" and then "de". It is returned if listed in
			// SupportedLanguages, and otherwise "en" is used. SupportedLanguages must be set
			// first, which the module constructor does.
			string systemLanguageCode = languages[Application.systemLanguage].ToLower();
			if (SupportedLanguages.Contains(systemLanguageCode))
				return systemLanguageCode;
			return "en";
		}

		/// <summary>
		/// Breadth-first over descendants, excluding root itself.
		/// </summary>
		public static T[] GetComponentsInDescendants<T>(this Component root) where T : Component
		{
			toInspect.Clear();
			toInspect.Enqueue(root.transform);
			List<T> components = new List<T>();
			while (toInspect.Count > 0)
			{
				current = toInspect.Dequeue();
				// Children are visited level by level in index order, and each matching component
				// of a child is appended.
				for (int i = 0; i < current.childCount; i++)
				{
					currentsChild = current.GetChild(i);
					toInspect.Enqueue(currentsChild);
					if (currentsChild.GetComponents<T>() != null)
						components.AddRange(currentsChild.GetComponents<T>());
				}
			}
			return components.ToArray();
		}
		/// <summary>
		/// Returns the component on the shallowest matching descendant, so a direct child wins over
		/// a grandchild. Returns default(T) if none has one.
		/// </summary>
		public static T GetComponentInDescendant<T>(this Component root)
		{
			toInspect.Clear();
			toInspect.Enqueue(root.transform);
			while (toInspect.Count > 0)
			{
				current = toInspect.Dequeue();
				for (int i = 0; i < current.childCount; i++)
				{
					currentsChild = current.GetChild(i);
					toInspect.Enqueue(currentsChild);
					if (currentsChild.GetComponent<T>() != null)
						return currentsChild.GetComponent<T>();
				}
			}
			return default(T);
		}
		public static T GetComponentInDescendantsByName<T>(this Component root, string name) where T : Component
		{
			toInspect.Clear();
			toInspect.Enqueue(root.transform);
			while (toInspect.Count > 0)
			{
				current = toInspect.Dequeue();
				for (int i = 0; i < current.childCount; i++)
				{
					currentsChild = current.GetChild(i);
					toInspect.Enqueue(currentsChild);
					// Needs an exact name match. A node with the name but without T is passed
					// over, and the search continues deeper.
					if (currentsChild.name.Equals(name))
					{
						T component = currentsChild.GetComponent<T>();
						if (component != null)
							return component;
					}
				}
			}
			return null;
		}

		private class PortalAdsUtilityException : System.Exception
		{
			/// <summary>
			/// Appends the device type and operating system string to every message.
			/// </summary>
			public PortalAdsUtilityException(string msg) : base(msg + " " + GetInfo()) { }
			private static string GetInfo()
			{
				return "DeviceType = " + SystemInfo.deviceType + ", OperatingSystem = " + SystemInfo.operatingSystem;
			}
		}
	}
}
