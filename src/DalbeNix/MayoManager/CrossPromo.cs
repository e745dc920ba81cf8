/*
 * Static pass-throughs to the SDK's cross-promotion calls: GDPR country check, value read and
 * prompt, interstitials, and a square placement.
 */
using System;
using UnityEngine;

namespace DalbeNix.MayoManager
{
	public class CrossPromo : MonoBehaviour
	{
		public static void CheckGdprCountry()
		{
			Ketchapp.MayoSDK.CrossPromo.CheckGdprCountry();
		}
		
		public static void GetGdprValue()
		{
			Ketchapp.MayoSDK.CrossPromo.GetGdprValue();
		}
		
		public static void ShowGdpr()
		{
			Ketchapp.MayoSDK.CrossPromo.ShowGdpr();
		}
		
		/// <summary>
		/// The optional close callback is passed on unchanged, null included.
		/// </summary>
		public static void ShowInterstitial(Action onInterstitialClosed = null)
		{
			Ketchapp.MayoSDK.CrossPromo.ShowInterstitial(onInterstitialClosed);
		}
		
		public static void ShowSquare(RectTransform rectTransform)
		{
			Ketchapp.MayoSDK.CrossPromo.ShowSquare(rectTransform);
		}

		public static void HideSquare()
		{
			Ketchapp.MayoSDK.CrossPromo.HideSquare();
		}
	}
}
