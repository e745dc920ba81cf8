using System;
using UnityEngine;

namespace DalbeNix.MayoManager
{
	public class CrossPromo : MonoBehaviour
	{
		public static void CheckGdprCountry()
		{
			
		}
		
		public static void GetGdprValue()
		{

		}
		
		public static void ShowGdpr()
		{

		}
		
		public static void ShowInterstitial(Action onInterstitialClosed = null)
		{

		}
		
		public static void ShowSquare(RectTransform rectTransform)
		{

		}

		public static void HideSquare()
		{
	
		}
	}
}
