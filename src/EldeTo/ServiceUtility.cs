/*
 * Static helpers that open external pages and apps through Application.OpenURL and ask Android
 * whether a package is installed. Store and developer links are built per DravodoreStore value; a
 * store without a matching case leaves the URL null and nothing is opened.
 */
using System;
using UnityEngine;

namespace EldeTo
{
	// helper class for calling native service
	public class ServiceUtility
	{
		public static bool IsAppInstalled(string appId)
		{
			Debug.Log("Check IsAppInstalled: "+appId);
			AndroidJavaObject launchActivity = null;
			try
			{
				AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
				launchActivity = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", appId);
			}
			catch(Exception e)
			{
				Debug.Log("IsAppInstalled failed for reason: "+e.Message);
			}
			// Installed means Android returned a launch intent for the package; any exception,
			// such as running off Android, leaves launchActivity null and gives false.
			return launchActivity!=null;
		}

		public static bool CanOpenUrl(string url)
		{
			return false;
		}

		public static void LaunchApp(string appId)
		{
		}

		public static void OpenYoutube(string videoId)
		{
			Application.OpenURL("http://youtube.com/watch?v="+videoId);
		}

		public static void OpenGooglePlus(string pageId)
		{
			Application.OpenURL("https://plus.google.com/"+pageId);
		}
		
		public static void OpenFacebookPage(string pageId)
		{
			// Both URLs go to OpenURL one after the other, the app scheme first and then the web
			// page.
			Application.OpenURL("fb://profile/"+pageId);
			Application.OpenURL("https://www.facebook.com/"+pageId);
		}
		
		public static void OpenTwitterPage(string userId)
		{
			Application.OpenURL("twitter://user?id="+userId);
			Application.OpenURL("https://www.twitter.com/"+userId);
		}

		public static void OpenDeveloperPage(DravodoreStore store)
		{
			// Only the Apple store is handled, with the app's own identifier as the developer id;
			// other stores open nothing.
			if (store == DravodoreStore.AppleStore)
				OpenDeveloperPage(store, Application.identifier);			
		}

		public static void OpenDeveloperPage(DravodoreStore store, string devId)
		{
			string url = null;
			switch (store) {
			case DravodoreStore.AppleStore:
				url = "itms-apps://itunes.apple.com/artist/id"+devId+"?uo=4";
				break;
			case DravodoreStore.GooglePlay:
				url = "market://search?q=pub:"+devId; 
				url = "http://play.google.com/store/search?q=pub:"+devId; 
				break;
			case DravodoreStore.Amazon:
				url = "amzn://apps/android?s="+devId;
                break;
			}
			if (!string.IsNullOrEmpty(url)) {
				Application.OpenURL(url);
			}
		}

		public static void OpenStore(DravodoreStore store, string appId)
		{
			string url = null;
			switch (store) {
			case DravodoreStore.AppleStore:
				url = "http://itunes.apple.com/app/id"+appId+"?mt=8";
				break;
			case DravodoreStore.GooglePlay:
				url = "http://play.google.com/store/apps/details?id="+appId;
				break;
			case DravodoreStore.Amazon:
				url = "amzn://apps/android?p="+appId;
                break;
			}
			if (!string.IsNullOrEmpty(url)) {
				Application.OpenURL(url);
			}
		}
		
		public static void MailTo(string email)
		{
			try{
				// Exceptions from OpenURL are logged instead of reaching the caller.
				Application.OpenURL("mailto:"+email);
			} catch(Exception e){
				Debug.Log("MailTo failed for reason: "+e.Message);
			}
			
		}

	}
}
