using System;
using System.Collections;
using System.IO;
using LitJson;
using UnityEngine;

namespace RenreRia.EmbeddedAdvertising
{
	/// <summary>
	/// A button to tap once, at a position in the dance's button area.
	/// </summary>
	public class TallenorDanceOneButtonClickData
	{
		public float ButtonPosX;
		public float ButtonPosY;
	}

	/// <summary>
	/// Two buttons to tap together.
	/// </summary>
	public class TallenorDanceTwoButtonClickData
	{
		public float ButtonPosX;
		public float ButtonPosY;
		public float SecondButtonPosX;
		public float SecondButtonPosY;
	}

	/// <summary>
	/// The buttons that show at one time of the dance, in seconds from its start.
	/// </summary>
	public class TallenorDanceButtonAppData
	{
		public float ShowTime;
		public TallenorDanceOneButtonClickData[] oneButtonClickDatas;
		public TallenorDanceTwoButtonClickData[] twoButtonClickDatas;
	}

	/// <summary>
	/// A dance's timeline of buttons.
	/// </summary>
	public class TallenorDanceButtonIndexData
	{
		public TallenorDanceButtonAppData[] AppDatas;
	}

	/// <summary>
	/// Reads a dance's timeline from its JSON file.
	/// </summary>
	public class TallenorDanceDataManager
	{
		/// <summary>
		/// Hands the timeline to pFinished, or null when the file can not be read.
		/// </summary>
		public IEnumerator DownloadDanceData(string pFilePath, Action<TallenorDanceButtonIndexData> pFinished)
		{
			string tUrl = pFilePath.Contains("://") ? pFilePath : "file://" + pFilePath;
			TallenorDanceButtonIndexData tIndexData = null;
			using (WWW tWWW = new WWW(tUrl))
			{
				yield return tWWW;
				if (string.IsNullOrEmpty(tWWW.error))
				{
					tIndexData = JsonMapper.ToObject<TallenorDanceButtonIndexData>(tWWW.text);
				}
				else
				{
					Debug.LogWarning("TallenorDanceDataManager: " + tWWW.error);
				}
			}
			if (pFinished != null)
			{
				pFinished(tIndexData);
			}
		}
	}
}
