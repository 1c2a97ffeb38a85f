using System;
using System.Collections;
using UnityEngine;

namespace RenreRia.GlobalCommon
{
	public enum TallenorPlatform
	{
		AppStore,
		GooglePlay,
		Amazon,
	}

	/// <summary>
	/// Settings and loaders that differ per store and per device.
	/// </summary>
	public static class TallenorPlatformSpecialSettings
	{
		public const string LocalPathProtocalHeader = "file://";

		public static TallenorPlatform Platform
		{
			get { return TallenorPlatform.GooglePlay; }
		}

		public static bool IsHighResolutionDevice
		{
			get { return Mathf.Max(Screen.width, Screen.height) >= 1920; }
		}

		public static bool IsLowResolutionDevice
		{
			get { return Mathf.Max(Screen.width, Screen.height) < 960; }
		}

		public static bool IsLowEndDevice
		{
			get { return IsLowResolutionDevice; }
		}

		/// <summary>
		/// This build carries all its resources in the package, so there is no expansion file to fetch.
		/// </summary>
		public static IEnumerator DownloadExpansion(Action<bool> pEndAction)
		{
			yield return null;
			if (pEndAction != null)
			{
				pEndAction(true);
			}
		}

		/// <summary>
		/// Loads the "_hd" or "_ld" variant of a resource on such devices, and the resource itself otherwise.
		/// </summary>
		public static T LoadResourceMatchDevice<T>(string pResourceName) where T : UnityEngine.Object
		{
			if (string.IsNullOrEmpty(pResourceName))
			{
				return null;
			}
			T tResource = null;
			if (IsHighResolutionDevice)
			{
				tResource = Resources.Load(pResourceName + "_hd", typeof(T)) as T;
			}
			else if (IsLowResolutionDevice)
			{
				tResource = Resources.Load(pResourceName + "_ld", typeof(T)) as T;
			}
			if (tResource == null)
			{
				tResource = Resources.Load(pResourceName, typeof(T)) as T;
			}
			return tResource;
		}

		public static void OpenUrl(string pUrl, bool pForceOutside)
		{
			Application.OpenURL(pUrl);
		}
	}
}
