/*
 * Keeps one lazily built shared instance that reads and writes saved progress straight through
 * PlayerPrefs under fixed keys. Beside that it holds in-memory tables that Init fills once: scene
 * names, dress categories, makeup layers, player faces, grooms and store products. Scene access
 * combines bought flags with a UTC end time that accepted invitations push forward. HasNewMessage
 * turns an expired time into a queued notice, GetNextMessageType takes a queued message and
 * records it as the one showing, and InvitationAddRemainingTimes then acts on that showing
 * message. SaveRecord calls PlayerPrefs.Save to write the values out.
 */
using System;
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// The game's saved state (kept in PlayerPrefs) and its tables.
/// </summary>
public class GameData
{
	/// <summary>
	/// Created on the first read of SharedData and kept for the rest of the run.
	/// </summary>
	private static GameData mSharedData;

	public static GameData SharedData
	{
		get
		{
			if (mSharedData == null)
			{
				mSharedData = new GameData();
				// Init runs right after construction, so every table is filled before any caller
				// receives the instance.
				mSharedData.Init();
			}
			return mSharedData;
		}
	}

	#region Saved state
	/// <summary>
	/// Scene keys are this prefix plus the enum name, for example "SceneReleased_Spa".
	/// </summary>
	private const string PrefsKey_SceneReleased = "SceneReleased_";
	/// <summary>
	/// Holds the unlock end as a string of UTC DateTime ticks, because PlayerPrefs stores no long
	/// values.
	/// </summary>
	private const string PrefsKey_GroomDressUnlockEnd = "GroomDressUnlockEndTicks";
	/// <summary>
	/// Becomes true once HasNewMessage has queued the finished notice for the current end time, and
	/// is reset to false when an invitation sets a new end time.
	/// </summary>
	private const string PrefsKey_GroomDressUnlockReported = "GroomDressUnlockFinishedReported";
	private const string PrefsKey_InvitationTimes = "InvitationRemainingTimes";
	private const string PrefsKey_RecordDressColor = "RecordDressColor_";

	/// <summary>
	/// How long one accepted invitation opens the groom's dress scene.
	/// </summary>
	public static readonly TimeSpan InvitationUnlockTimespan = TimeSpan.FromHours(1);

	/// <summary>
	/// Bools are stored as ints 1 and 0; any nonzero value reads as true, and a missing key reads
	/// as pDefault.
	/// </summary>
	private static bool GetFlag(string pKey, bool pDefault)
	{
		return PlayerPrefs.GetInt(pKey, pDefault ? 1 : 0) != 0;
	}

	private static void SetFlag(string pKey, bool pValue)
	{
		PlayerPrefs.SetInt(pKey, pValue ? 1 : 0);
	}

	/// <summary>
	/// The isFrist flags and FirstFromCover default to true on a fresh install, so each reads true
	/// until something writes false.
	/// </summary>
	public bool isFristLockGroomScene
	{
		get { return GetFlag("isFristLockGroomScene", true); }
		set { SetFlag("isFristLockGroomScene", value); }
	}

	public bool isFristOpenInvitation
	{
		get { return GetFlag("isFristOpenInvitation", true); }
		set { SetFlag("isFristOpenInvitation", value); }
	}

	public bool isFristTouchBrid
	{
		get { return GetFlag("isFristTouchBrid", true); }
		set { SetFlag("isFristTouchBrid", value); }
	}

	public bool isFristShowTimeEndOpenMiniStore
	{
		get { return GetFlag("isFristShowTimeEndOpenMiniStore", true); }
		set { SetFlag("isFristShowTimeEndOpenMiniStore", value); }
	}

	public bool FirstFromCover
	{
		get { return GetFlag("FirstFromCover", true); }
		set { SetFlag("FirstFromCover", value); }
	}

	/// <summary>
	/// True until the map has shown its first-game tutorial.
	/// </summary>
	public bool isFristOpenGame
	{
		get { return GetFlag("isFristOpenGame", true); }
		set { SetFlag("isFristOpenGame", value); }
	}

	/// <summary>
	/// The player has chosen her bride's face.
	/// </summary>
	public bool IsSelectedBride
	{
		// Derived from the saved CurrentPlayerType, so it turns true once any face other than None
		// has been stored.
		get { return CurrentPlayerType != GamePlayerTypes.None; }
	}

	/// <summary>
	/// These auto-properties are not saved, so they start false on every launch.
	/// </summary>
	public bool isGodOpen { get; set; }
	public bool FirstFromDance { get; set; }
	public bool IsFirstEndFromDance { get; set; }
	public bool IsEndFromDance { get; set; }
	public bool FromHome { get; set; }
	public bool FromMakeup { get; set; }
	/// <summary>
	/// Written only through DanceSceneResult.
	/// </summary>
	public bool DanceResult { get; private set; }

	public int SessionNumber
	{
		get { return PlayerPrefs.GetInt("SessionNumber", 0); }
		set { PlayerPrefs.SetInt("SessionNumber", value); }
	}

	/// <summary>
	/// Seconds played in this session.
	/// </summary>
	public int GameDuration
	{
		// Whole seconds since the app started, taken from Unity's real-time clock, which
		// Time.timeScale does not scale.
		get { return (int)Time.realtimeSinceStartup; }
	}

	public float mInterstitialsFinishedTime;

	public void DanceSceneResult(bool pResult)
	{
		DanceResult = pResult;
	}

	public void SaveRecord()
	{
		// Writes every pending PlayerPrefs change to storage.
		PlayerPrefs.Save();
	}
	#endregion

	#region Scenes
	/// <summary>
	/// Filled in Init; GameMainController.CurSceneName reads it and falls back to the enum name
	/// when an id is missing.
	/// </summary>
	public Dictionary<GameSceneId, string> mSceneName;

	/// <summary>
	/// Scenes that must be bought, or for the groom's dress scene, opened by an invitation for a while. The dance
	/// comes with the groom's dress scene, and the first dance is free.
	/// </summary>
	private static readonly GameSceneId[] LockableScenes = { GameSceneId.Spa, GameSceneId.Photo, GameSceneId.GroomDress, GameSceneId.Dress01 };

	/// <summary>
	/// Only checks the bought flag; Dance is judged by GroomDress's flag. Scenes outside
	/// LockableScenes pass at once: Map gives true, while Spa is true only after
	/// ReleaseSceneAllowEnter has stored 1 under "SceneReleased_Spa".
	/// </summary>
	public bool IsSceneReleasedAllowEnter(GameSceneId pSceneId)
	{
		if (pSceneId == GameSceneId.Dance)
		{
			pSceneId = GameSceneId.GroomDress;
		}
		return Array.IndexOf(LockableScenes, pSceneId) < 0 || GetFlag(PrefsKey_SceneReleased + pSceneId, false);
	}

	/// <summary>
	/// Adds the invitation window on top of the bought flag. Example: GroomDress is not bought and
	/// the end time is 20 minutes ahead, so the result is true. Dance is open while
	/// isFristOpenInvitation is still true; otherwise it follows GroomDress through the recursive
	/// call.
	/// </summary>
	public bool IsSceneAllowEnter(GameSceneId pSceneId)
	{
		if (pSceneId == GameSceneId.Dance)
		{
			return isFristOpenInvitation || IsSceneAllowEnter(GameSceneId.GroomDress);
		}
		return IsSceneReleasedAllowEnter(pSceneId) || (pSceneId == GameSceneId.GroomDress && UnlockRemainingTimespan.TotalSeconds > 0d);
	}

	/// <summary>
	/// Writes one flag per scene, so passing false locks those scenes again.
	/// </summary>
	public void ReleaseSceneAllowEnter(GameSceneId[] pSceneIds, bool pReleased)
	{
		foreach (GameSceneId tSceneId in pSceneIds)
		{
			SetFlag(PrefsKey_SceneReleased + tSceneId, pReleased);
		}
	}

	/// <summary>
	/// What is left of the time that invitations opened the groom's dress scene for.
	/// </summary>
	public TimeSpan UnlockRemainingTimespan
	{
		get
		{
			long tEndTicks;
			// A missing key gives "0", which is tick 0, far in the past, so the result is zero;
			// text that fails to parse also gives zero.
			if (!long.TryParse(PlayerPrefs.GetString(PrefsKey_GroomDressUnlockEnd, "0"), out tEndTicks))
			{
				return TimeSpan.Zero;
			}
			// The stored ticks are read as UTC and compared with UtcNow, so time-zone changes do
			// not move the end. The clamp makes an expired time read as zero rather than negative.
			TimeSpan tRemaining = new DateTime(tEndTicks, DateTimeKind.Utc) - DateTime.UtcNow;
			return tRemaining > TimeSpan.Zero ? tRemaining : TimeSpan.Zero;
		}
	}
	#endregion

	#region Store
	/// <summary>
	/// Filled by AddStoreProduct calls in Init, in call order.
	/// </summary>
	private List<TallenorStoreProductItemData> mStoreProductDatas;

	public List<TallenorStoreProductItemData> StoreProductDatas
	{
		get { return mStoreProductDatas; }
	}

	/// <summary>
	/// Grants the contents of the product with this store id.
	/// </summary>
	public void PurchaseStoreProduct(string pBundleId)
	{
		// The loop does not stop at the first match, so every product with this BundleId is
		// handled.
		foreach (TallenorStoreProductItemData tProduct in mStoreProductDatas)
		{
			if (tProduct.BundleId == pBundleId)
			{
				tProduct.ObtainContents(!tProduct.IsContentsObtained);
				Debug.Log("GameData: purchased " + pBundleId);
			}
		}
	}

	/// <summary>
	/// Returns false at the first product whose contents are not yet obtained; an empty list would
	/// give true.
	/// </summary>
	public bool IsAllContentsObtained()
	{
		foreach (TallenorStoreProductItemData tProduct in mStoreProductDatas)
		{
			if (!tProduct.IsContentsObtained)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Each purchase flag below defaults to false, and its method only ever writes true.
	/// </summary>
	public bool AdsIsRemoved
	{
		get { return GetFlag("AdsIsRemoved", false); }
	}

	public void RemoveAds()
	{
		SetFlag("AdsIsRemoved", true);
	}

	public bool PetsIsUnlock
	{
		get { return GetFlag("PetsIsUnlock", false); }
	}

	public void UnlockPets()
	{
		SetFlag("PetsIsUnlock", true);
	}

	public bool ColorButtonLockRemoved
	{
		get { return GetFlag("ColorButtonLockRemoved", false); }
	}

	public void RemoveColorButtonLock()
	{
		SetFlag("ColorButtonLockRemoved", true);
	}

	public bool InvitationTimesLimitationIsReleased
	{
		get { return GetFlag("InvitationTimesLimitationIsReleased", false); }
	}

	public void InvitationReleaseRemainingTimesLimitation()
	{
		SetFlag("InvitationTimesLimitationIsReleased", true);
	}
	#endregion

	#region Messages and invitations
	/// <summary>
	/// Pending popups are held in memory only, so anything queued is lost at quit. The finished
	/// notice is guarded separately by its saved reported flag.
	/// </summary>
	private readonly List<GameNewsMessage> mMessages = new List<GameNewsMessage>();
	/// <summary>
	/// The type last taken by GetNextMessageType; InvitationAddRemainingTimes reads it and resets
	/// it to None.
	/// </summary>
	private PopupMessageTypes mShowingMessageType = PopupMessageTypes.None;
	/// <summary>
	/// Set when an invitation extends the time during this session; HasNewMessage clears it when it
	/// queues the finished notice.
	/// </summary>
	private bool mUnlockWasRunning;

	public bool IdleTimeout { get; set; }
	public float IdleTimeoutTime
	{
		// A fixed 180 seconds.
		get { return 180f; }
	}

	/// <summary>
	/// Invitations accepted so far.
	/// </summary>
	public int InvitationRemainingTimes
	{
		// The saved running total that InvitationAddRemainingTimes adds to; it is 0 before the
		// first invitation.
		get { return PlayerPrefs.GetInt(PrefsKey_InvitationTimes, 0); }
	}

	/// <summary>
	/// Counts the invitations given and opens the groom's dress scene for a while for each. Only an
	/// invitation grants its time; the finished notice and the reminder grant none.
	/// </summary>
	public void InvitationAddRemainingTimes(int pTimes)
	{
		// The first invitation clears isFristOpenInvitation before the guard below, so this
		// happens even when pTimes is zero.
		if (mShowingMessageType == PopupMessageTypes.msg_FirstInvitation)
		{
			isFristOpenInvitation = false;
		}
		bool tIsInvitation = mShowingMessageType == PopupMessageTypes.msg_FirstInvitation || mShowingMessageType == PopupMessageTypes.msg_NewInviation;
		// Resetting here means a second call after the same popup grants nothing.
		mShowingMessageType = PopupMessageTypes.None;
		if (pTimes <= 0 || !tIsInvitation)
		{
			return;
		}
		PlayerPrefs.SetInt(PrefsKey_InvitationTimes, InvitationRemainingTimes + pTimes);
		// Counting starts from the later of now and the current end. With 25 minutes left and
		// pTimes 2, the new end is now plus 25 minutes plus 2 hours; with no time left, the count
		// starts from now.
		DateTime tStart = DateTime.UtcNow + UnlockRemainingTimespan;
		PlayerPrefs.SetString(PrefsKey_GroomDressUnlockEnd, (tStart + TimeSpan.FromTicks(InvitationUnlockTimespan.Ticks * pTimes)).Ticks.ToString());
		// Clearing the reported flag lets the new end time produce its own finished notice when it
		// runs out.
		SetFlag(PrefsKey_GroomDressUnlockReported, false);
		mUnlockWasRunning = true;
	}

	/// <summary>
	/// A type already in the queue is skipped, so each type is queued at most once and keeps the
	/// priority it was first queued with.
	/// </summary>
	private void AddMessage(PopupMessageTypes pType, PopupMessagePriority pPriority)
	{
		foreach (GameNewsMessage tQueued in mMessages)
		{
			if (tQueued.msgType == pType)
			{
				return;
			}
		}
		GameNewsMessage tMessage = new GameNewsMessage();
		tMessage.msgType = pType;
		tMessage.msgPriority = pPriority;
		mMessages.Add(tMessage);
	}

	/// <summary>
	/// Whether a message waits for the bird; an invitation time that has just run out becomes one.
	/// </summary>
	public bool HasNewMessage()
	{
		// The notice is queued only if an end time was set (this session or in saved data), was
		// not yet reported, has run out, and GroomDress was not bought. The saved reported flag
		// limits each end time to a single notice.
		if ((mUnlockWasRunning || PlayerPrefs.HasKey(PrefsKey_GroomDressUnlockEnd)) && !GetFlag(PrefsKey_GroomDressUnlockReported, false)
			&& UnlockRemainingTimespan.TotalSeconds <= 0d && !IsSceneReleasedAllowEnter(GameSceneId.GroomDress))
		{
			mUnlockWasRunning = false;
			SetFlag(PrefsKey_GroomDressUnlockReported, true);
			AddMessage(PopupMessageTypes.msg_FinishedInviation, PopupMessagePriority.Default);
		}
		return mMessages.Count > 0;
	}

	/// <summary>
	/// Takes the most urgent waiting message.
	/// </summary>
	public PopupMessageTypes GetNextMessageType()
	{
		// An empty queue returns None and leaves the showing type unchanged.
		if (mMessages.Count == 0)
		{
			return PopupMessageTypes.None;
		}
		// Only a strictly higher priority replaces the candidate, so ties go to the earliest
		// queued. Example: a queue of NewInviation (Default), FirstInvitationRemaind (High) and
		// FinishedInviation (Default) yields FirstInvitationRemaind.
		GameNewsMessage tNext = mMessages[0];
		foreach (GameNewsMessage tMessage in mMessages)
		{
			if (tMessage.msgPriority > tNext.msgPriority)
			{
				tNext = tMessage;
			}
		}
		// The message leaves the queue and becomes the showing type, which
		// InvitationAddRemainingTimes reads later.
		mMessages.Remove(tNext);
		mShowingMessageType = tNext.msgType;
		return tNext.msgType;
	}

	/// <summary>
	/// True while the first invitation is showing or is still queued.
	/// </summary>
	public bool FirstInvitation
	{
		get
		{
			if (mShowingMessageType == PopupMessageTypes.msg_FirstInvitation)
			{
				return true;
			}
			foreach (GameNewsMessage tMessage in mMessages)
			{
				if (tMessage.msgType == PopupMessageTypes.msg_FirstInvitation)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Reads the saved reported flag, so it stays true after the expiry notice until a new
	/// invitation clears it.
	/// </summary>
	public bool FinishedInviation
	{
		get { return GetFlag(PrefsKey_GroomDressUnlockReported, false); }
	}

	/// <summary>
	/// Write-only: setting false does nothing. The type is chosen by isFristOpenInvitation at queue
	/// time. The same setter also sets nextDailyPresentMessageIsShowed, which nothing in this class
	/// resets.
	/// </summary>
	public bool NewInviation
	{
		set
		{
			if (value)
			{
				AddMessage(isFristOpenInvitation ? PopupMessageTypes.msg_FirstInvitation : PopupMessageTypes.msg_NewInviation, PopupMessagePriority.Default);
				nextDailyPresentMessageIsShowed = true;
			}
		}
	}

	/// <summary>
	/// Queued at High priority, so GetNextMessageType takes it ahead of any Default message.
	/// </summary>
	public bool FirstInvitationRemaind
	{
		set
		{
			if (value)
			{
				AddMessage(PopupMessageTypes.msg_FirstInvitationRemaind, PopupMessagePriority.High);
			}
		}
	}

	public bool nextDailyPresentMessageIsShowed { get; private set; }

	/// <summary>
	/// Created empty in Init and not saved; entries are added by other code.
	/// </summary>
	public List<GameSceneId> RateusSceneList { get; private set; }

	/// <summary>
	/// The player has been to three scenes.
	/// </summary>
	public bool isEnterThreeScene
	{
		get { return RateusSceneList.Count >= 3; }
	}

	public bool canShowRateus
	{
		get { return isEnterThreeScene && !GetFlag("RateusShowed", false); }
	}

	/// <summary>
	/// Saving RateusShowed keeps canShowRateus false in later sessions; emptying the list also
	/// resets isEnterThreeScene for this run.
	/// </summary>
	public void ClearRateusLimitData()
	{
		SetFlag("RateusShowed", true);
		RateusSceneList.Clear();
	}
	#endregion

	#region Dress tables
	/// <summary>
	/// GameMainController.Start passes this bone name to TallenorDressController.
	/// </summary>
	public readonly string CharacterRootBoneName = "doll Root";

	/// <summary>
	/// The steps of the makeup scene and of the role scene; each step shows the scene's categories.
	/// </summary>
	public readonly GameDressMainCategory[] DressCategoryStepOrders = { GameDressMainCategory.Makeup };
	public readonly GameDressMainCategory[] RoleCategoryStepOrders = { GameDressMainCategory.Role };

	/// <summary>
	/// Maps each main category to its sub categories and their lowercase names; built in Init.
	/// </summary>
	private Dictionary<GameDressMainCategory, Dictionary<GameDressSubCategory, string>> mDressUISubCategoryInfos;
	private Dictionary<GameDressSubCategory, string> mCategoryNames;

	public Dictionary<GameDressSubCategory, string> DressUISubCategoryInfos(GameDressMainCategory pMainCategory)
	{
		// Throws KeyNotFoundException for a main category with no entry. Init adds every enum
		// value, so all three exist.
		return mDressUISubCategoryInfos[pMainCategory];
	}

	public IEnumerable<string> DressStepCategoryNames(GameDressMainCategory pMainCategory)
	{
		// Yields the names Init registered for that main category; Dressup holds only "crown".
		return mDressUISubCategoryInfos[pMainCategory].Values;
	}

	public string GetCategoryName(GameDressSubCategory pSubCategory)
	{
		string tName;
		// Returns null for a missing key. Init fills every enum value, so null comes only from
		// values outside the enum.
		return mCategoryNames.TryGetValue(pSubCategory, out tName) ? tName : null;
	}

	/// <summary>
	/// Maps painted category names to layer ids; lipstick and lip_gloss share layer 1.
	/// </summary>
	public Dictionary<string, int> MakeupLayerIdDictionary { get; private set; }

	/// <summary>
	/// Painted categories are drawn with the makeup tool; the others are worn.
	/// </summary>
	public bool DressUICategoryAllowMakeup(string pCategory)
	{
		// For example, "cheek" gives true and "eyebrow" gives false.
		return MakeupLayerIdDictionary.ContainsKey(pCategory);
	}

	public bool DressUICategoryAllowCleaned(string pCategory)
	{
		return pCategory == "eyebrow" || pCategory == "painting";
	}

	/// <summary>
	/// Case-sensitive; any other name, such as "eyebrow", gives None.
	/// </summary>
	public MakeupStepType GetMakeupType(string pCategory)
	{
		switch (pCategory)
		{
			case "lipstick":
				return MakeupStepType.LipStick;
			case "lip_gloss":
				return MakeupStepType.LipGloss;
			case "eyeshadow":
				return MakeupStepType.EyeShadow;
			case "eyeliner":
				return MakeupStepType.EyeLine;
			case "cheek":
				return MakeupStepType.Rouge;
		}
		return MakeupStepType.None;
	}

	public readonly string[] makeupHideCategorys = { "hair" };
	public readonly string[] danceHideCategorys = { "cape" };

	public Dictionary<string, bool> makeupMakeOptionResult { get; set; }
	public Dictionary<string, bool> makeupDressOptionResult { get; set; }
	public Dictionary<string, string> lastMakeupPainting { get; set; }

	/// <summary>
	/// Crowns that are free only once unlocked: true once unlocked.
	/// </summary>
	public Dictionary<string, bool> CrownLockData { get; private set; }

	public void AddRecordDressColor(string pCategory, string pColorName)
	{
		// Saved per category under the "RecordDressColor_" prefix; GetTargetCategoryRecordColor
		// returns an empty string when nothing was recorded.
		PlayerPrefs.SetString(PrefsKey_RecordDressColor + pCategory, pColorName);
	}

	public string GetTargetCategoryRecordColor(string pCategory)
	{
		return PlayerPrefs.GetString(PrefsKey_RecordDressColor + pCategory, string.Empty);
	}

	public string GetDressColorSliderPalette(string pCategory)
	{
		// Init names Hair "hair", so only "hair" gets the hair palette.
		return pCategory == GetCategoryName(GameDressSubCategory.Hair) ? "palette_hair" : "palette_dress";
	}
	#endregion

	#region Players and grooms
	private Dictionary<GamePlayerTypes, GamePlayerDataModel> mPlayerDatas;
	private Dictionary<GroomDreesType, GroomData> mGroomDatas;

	public GamePlayerTypes CurrentPlayerType
	{
		// Stored as the enum's int; the default None makes IsSelectedBride false on a fresh
		// install.
		get { return (GamePlayerTypes)PlayerPrefs.GetInt("CurrentPlayerType", (int)GamePlayerTypes.None); }
		set { PlayerPrefs.SetInt("CurrentPlayerType", (int)value); }
	}

	public GamePlayerDataModel CurrentPlayerDatas(GamePlayerTypes pPlayerType)
	{
		GamePlayerDataModel tData;
		// Returns Face1's data for None or any other type missing from the table.
		return mPlayerDatas.TryGetValue(pPlayerType, out tData) ? tData : mPlayerDatas[GamePlayerTypes.Face1];
	}

	public GroomDreesType CurrentGroomDress
	{
		get { return (GroomDreesType)PlayerPrefs.GetInt("CurrentGroomDress", (int)GroomDreesType.Default); }
		set { PlayerPrefs.SetInt("CurrentGroomDress", (int)value); }
	}

	public Dictionary<GroomDreesType, GroomData> GetGroomDatas()
	{
		return mGroomDatas;
	}

	/// <summary>
	/// A colour written as "r,g,b" with values from 0 to 255.
	/// </summary>
	public Color ChangeColorToColor(string pColor)
	{
		string[] tParts = pColor.Split(',');
		// Only the first three parts are read and alpha is 1. Example: "255,226,208" gives about
		// (1, 0.886, 0.816).
		return new Color(float.Parse(tParts[0]) / 255f, float.Parse(tParts[1]) / 255f, float.Parse(tParts[2]) / 255f);
	}

	private static readonly string[] RoleSkinColors = { "255,226,208", "248,208,182", "230,184,150", "196,145,110", "150,105,75", "255,236,226" };

	public Color GetRoleSkinColor(int pIndex)
	{
		// The index is clamped into the table: -3 becomes 0 and 9 becomes 5.
		return ChangeColorToColor(RoleSkinColors[Mathf.Clamp(pIndex, 0, RoleSkinColors.Length - 1)]);
	}

	/// <summary>
	/// The two morph percents of a face-feature preset.
	/// </summary>
	public float[,] GetRoleValue(RoleItemTypes pType, int pIndex)
	{
		// The index is clamped to 0..5 and multiplied by 20, giving a 1×2 array. Index 2 gives
		// {40, 60}, and index 7 gives {100, 0}.
		float tStep = Mathf.Clamp(pIndex, 0, 5) * 20f;
		return new float[,] { { tStep, 100f - tStep } };
	}
	#endregion

	#region Music and animations
	public string BgMusicResourceName(GameBgMusicType pMusicType)
	{
		// Builds a Resources path; for example, Dance_Music gives "Music/Dance_Music", which
		// PlayBgMusic can load.
		return "Music/" + pMusicType;
	}

	public readonly TallenorRoleIdleAnimData mCharacterLookUp = new TallenorRoleIdleAnimData("role_lookup");
	public readonly TallenorRoleIdleAnimData mCharacterBow = new TallenorRoleIdleAnimData("role_bow");
	public readonly TallenorRoleIdleAnimData mCharacterReLookUp = new TallenorRoleIdleAnimData("role_relookup");
	public readonly TallenorRoleIdleAnimData mCharacterReBow = new TallenorRoleIdleAnimData("role_rebow");
	public readonly TallenorRoleIdleAnimData mCharacterFaceSee = new TallenorRoleIdleAnimData("makeup_facesee");
	public readonly TallenorRoleIdleAnimData[] mCharacterDanceEntanceAnimDatas = { new TallenorRoleIdleAnimData("entrance_01") };
	public readonly TallenorRoleIdleAnimData[] mCharacterDanceEntanceCycleAnimDatas = { new TallenorRoleIdleAnimData("entrance_cycle") };

	public readonly TallenorRoleIdleAnimPlayerData CharacterRoleAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("role_idle"));
	public readonly TallenorRoleIdleAnimPlayerData CharacterMakeupPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("makeup_idle"));
	public readonly TallenorRoleIdleAnimPlayerData CharacterSpaEyeAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("makeup_eye"));
	public readonly TallenorRoleIdleAnimPlayerData CharacterDancePoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("dance_idle"));
	public readonly TallenorRoleIdleAnimPlayerData PonyDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("pet_idle"));
	public readonly TallenorRoleIdleAnimPlayerData PuppyStandDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("pet_idle"));
	public readonly TallenorRoleIdleAnimPlayerData PuppySeatDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("pet_seat"));
	public readonly TallenorRoleIdleAnimPlayerData KittyStandDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("pet_idle"));
	public readonly TallenorRoleIdleAnimPlayerData KittySeatDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("pet_seat"));
	public readonly TallenorRoleIdleAnimPlayerData BunnyDressPoseAnimPlayerData = new TallenorRoleIdleAnimPlayerData(new TallenorRoleIdleAnimData("pet_idle"));
	#endregion

	/// <summary>
	/// Category names must be built before the per-main-category maps, because those maps copy from
	/// mCategoryNames.
	/// </summary>
	private void Init()
	{
		mSceneName = new Dictionary<GameSceneId, string>
		{
			{ GameSceneId.Main, "Cover" },
			{ GameSceneId.Map, "Map" },
			{ GameSceneId.Role, "Role" },
			{ GameSceneId.Makeup, "Makeup" },
			{ GameSceneId.Spa, "Spa" },
			{ GameSceneId.Dress, "Dress" },
			{ GameSceneId.Dress01, "Boutique" },
			{ GameSceneId.Photo, "Photo" },
			{ GameSceneId.GroomDress, "GroomDress" },
			{ GameSceneId.Wedding, "Coronation" },
			{ GameSceneId.Dance, "Dance" },
			{ GameSceneId.PetHouse, "PetHouse" },
			{ GameSceneId.PlayerChoose, "PlayerChoose" },
		};
		RateusSceneList = new List<GameSceneId>();

		mCategoryNames = new Dictionary<GameDressSubCategory, string>();
		foreach (GameDressSubCategory tSubCategory in Enum.GetValues(typeof(GameDressSubCategory)))
		{
			// Each name is the enum name in lower case: RoleFace becomes "roleface", and lip_gloss
			// stays "lip_gloss".
			mCategoryNames[tSubCategory] = tSubCategory.ToString().ToLowerInvariant();
		}
		mDressUISubCategoryInfos = new Dictionary<GameDressMainCategory, Dictionary<GameDressSubCategory, string>>();
		foreach (GameDressMainCategory tMainCategory in Enum.GetValues(typeof(GameDressMainCategory)))
		{
			// Each main category gets an empty map first, so the assignments below can index into
			// it.
			mDressUISubCategoryInfos[tMainCategory] = new Dictionary<GameDressSubCategory, string>();
		}
		foreach (GameDressSubCategory tSubCategory in new[] { GameDressSubCategory.RoleFace, GameDressSubCategory.RoleEye, GameDressSubCategory.RoleNose,
			GameDressSubCategory.RoleMouth, GameDressSubCategory.RoleChain, GameDressSubCategory.RoleSkin, GameDressSubCategory.RoleDress })
		{
			mDressUISubCategoryInfos[GameDressMainCategory.Role][tSubCategory] = mCategoryNames[tSubCategory];
		}
		foreach (GameDressSubCategory tSubCategory in new[] { GameDressSubCategory.eyebrow, GameDressSubCategory.eyelash, GameDressSubCategory.eyecolor,
			GameDressSubCategory.eyeshadow, GameDressSubCategory.eyeliner, GameDressSubCategory.cheek, GameDressSubCategory.lipstick,
			GameDressSubCategory.lip_gloss, GameDressSubCategory.painting })
		{
			mDressUISubCategoryInfos[GameDressMainCategory.Makeup][tSubCategory] = mCategoryNames[tSubCategory];
		}
		mDressUISubCategoryInfos[GameDressMainCategory.Dressup][GameDressSubCategory.Crown] = mCategoryNames[GameDressSubCategory.Crown];

		MakeupLayerIdDictionary = new Dictionary<string, int>
		{
			{ "lipstick", 1 },
			{ "lip_gloss", 1 },
			{ "cheek", 2 },
			{ "eyeshadow", 3 },
			{ "eyeliner", 4 },
		};
		// Both crowns start locked. This table is not saved, so it resets on each launch.
		CrownLockData = new Dictionary<string, bool>
		{
			{ "crown_003", false },
			{ "crown_004", false },
		};

		mPlayerDatas = new Dictionary<GamePlayerTypes, GamePlayerDataModel>();
		string[] tPlayerNames = { "Anna", "Betty", "Cindy", "Diana", "Emily", "Jenny" };
		// Builds one face per index. For i = 2 that gives skin RoleSkinColors[2], face "face_003"
		// and 40 in all five morph fields, stored under Face3. The key Face1 + i relies on Face1
		// to Face6 being consecutive enum values.
		for (int i = 0; i < tPlayerNames.Length; i++)
		{
			GamePlayerDataModel tData = new GamePlayerDataModel();
			tData.playerName = tPlayerNames[i];
			tData.skinColor = RoleSkinColors[i];
			tData.designDresses = new Dictionary<string, string> { { "face", "face_00" + (i + 1) } };
			tData.lianda = tData.yanshang = tData.bizishang = tData.zuibahou = tData.xiabachang = i * 20f;
			mPlayerDatas[GamePlayerTypes.Face1 + i] = tData;
		}

		mGroomDatas = new Dictionary<GroomDreesType, GroomData>
		{
			{ GroomDreesType.Default, new GroomData("Groom/groom_001", new Color(1f, 0.88f, 0.8f)) },
			{ GroomDreesType.Groom1, new GroomData("Groom/groom_002", new Color(0.97f, 0.82f, 0.71f)) },
			{ GroomDreesType.Groom2, new GroomData("Groom/groom_003", new Color(0.77f, 0.57f, 0.43f)) },
		};

		mStoreProductDatas = new List<TallenorStoreProductItemData>();
		// Each product id is built with the game's bundle id and "_" as a prefix.
		string tPrefix = TallenorGlobalDefs.Game_BundleID + "_";
		// The full version bundles every unlock that the single products below sell separately,
		// plus the color-button and invitation limits.
		AddStoreProduct(tPrefix, "fullversion", "Unlock All",
			new GameStoreProductItemContentSceneLimitationData(GameSceneId.Spa, GameSceneId.Photo, GameSceneId.GroomDress, GameSceneId.Dress01),
			new GameStoreProductItemContentDressModelPackData("dress_vip"),
			new GameStoreProductItemContentRemoveAdsData(),
			new GameStoreProductItemContentPetsData(),
			new GameStoreProductItemContentColorButtonLimitData(),
			new GameStoreProductItemContentInvitationLimitationData());
		AddStoreProduct(tPrefix, "icespa", "Ice Spa", new GameStoreProductItemContentSceneLimitationData(GameSceneId.Spa));
		AddStoreProduct(tPrefix, "photo_studio", "Photo Studio", new GameStoreProductItemContentSceneLimitationData(GameSceneId.Photo));
		AddStoreProduct(tPrefix, "coronation", "Coronation", new GameStoreProductItemContentSceneLimitationData(GameSceneId.GroomDress));
		AddStoreProduct(tPrefix, "makeup", "Dresses", new GameStoreProductItemContentDressModelPackData("dress_vip"));
		AddStoreProduct(tPrefix, "noads", "No Ads", new GameStoreProductItemContentRemoveAdsData());
		AddStoreProduct(tPrefix, "allpets", "All Pets", new GameStoreProductItemContentPetsData());
	}

	private void AddStoreProduct(string pPrefix, string pBundleId, string pTitle, params TallenorStoreProductItemContentBaseData[] pContents)
	{
		// Wraps the contents as one product and appends it, so StoreProductDatas follows the order
		// of the calls in Init.
		GameStoreProductItemData tProduct = new GameStoreProductItemData(pPrefix, pBundleId, pTitle, null, null, pContents, pTitle);
		mStoreProductDatas.Add(tProduct);
	}
}
