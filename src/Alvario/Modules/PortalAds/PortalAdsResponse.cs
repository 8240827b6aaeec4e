/*
 * The portal's JSON reply. JsonUtility fills the serialized fields whose names match the JSON
 * keys, and the properties expose them, with link_img as ImageURL and link_url as the click URL.
 */
using System;
using UnityEngine;

namespace Alvario.Modules.PortalAds
{
	[Serializable]
	internal class PortalAdsResponse
	{
		[SerializeField]
		private string os;
		[SerializeField]
		private string lang;
		[SerializeField]
		private string orientation;
		[SerializeField]
		private int pure_game;
		[SerializeField]
		private string link_img;
		[SerializeField]
		private string link_url;
		[SerializeField]
		private bool error;
		[SerializeField]
		private string error_msg;

		private string remove_ads_msg;

		public PortalAdsResponse(string json)
		{
			// FromJsonOverwrite sets only the fields whose keys are present. Missing keys leave
			// the defaults: null strings, 0 and false.
			JsonUtility.FromJsonOverwrite(json, this);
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
		public string ImageURL
		{
			get { return link_img; }
		}
		public string URL
		{
			get { return link_url; }
		}
		public bool IsError
		{
			get { return error; }
		}
		public string ErrorMessage
		{
			get { return error_msg; }
		}
		public string RemoveAds
		{
			// Always English, whatever language the request or reply used.
			get
			{
				return "Remove Ads!";
			}
		}

		public override string ToString()
		{
			// Produces indented JSON of the serialized fields.
			return JsonUtility.ToJson(this, true);
		}
	}
}
