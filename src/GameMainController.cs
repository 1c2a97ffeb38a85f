/*
 * Keeps one controller alive across loads that owns the scene roots, camera, screen mask and
 * background music, and starts the plugins in Start. WillSwitchNextScene records a target scene.
 * The SwitchScenes coroutine waits until no manager is held and a target is pending. It then fades
 * to black, cleans assets, instantiates that scene's manager prefab from Resources under the UI
 * root and hands it this controller, then fades back in and filters the gesture icons. Ids without
 * a manager prefab are logged and dropped.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;
using RenreRia.SceneManagement;
using UnityEngine;

/// <summary>
/// The game's own start in the main scene: it keeps the roots that every scene uses, starts the plugins,
/// and switches the scenes, each run by its scene manager loaded from Resources.
/// </summary>
[AddComponentMenu("Game/Global/Main Controller")]
public class GameMainController : MonoBehaviour, ITallenorSceneManagerController
{
	public enum SwitchSceneType
	{
		Fade,
		Direct,
	}

	/// <summary>
	/// Set in Awake, so it stays null until this component's Awake has run.
	/// </summary>
	private static GameMainController mSharedController;

	public GameSceneId firstSceneId = GameSceneId.Map;
	public Transform screenRootTrans;
	public Transform sceneRootTrans;
	public Transform sceneCharacterRootTrans;
	public Transform sceneCharacterTrans;
	public Transform sceneUIRootTrans;
	public Camera sceneMainCamera;
	public TallenorUIScreenMask mainScreenMask;
	public AudioSource bgMusicAudioSource;
	public float sceneFadeDuration = 0.3f;

	private Dictionary<GameSceneId, GameSceneData> mSceneDatas;
	private GameSceneManagerBase mCurSceneManager;
	private GameSceneId mCurSceneId;
	private GameSceneId mNextSceneId;
	/// <summary>
	/// Set by WillSwitchNextScene and cleared by SwitchScenes when it takes the request.
	/// </summary>
	private bool mHasNextScene;
	private bool mSceneSwitchTransitionFinished;

	public static GameMainController SharedController
	{
		get { return mSharedController; }
	}

	void Awake()
	{
		mSharedController = this;
		// Keeps this object and its child roots across Unity scene loads.
		DontDestroyOnLoad(gameObject);
		mSceneDatas = new Dictionary<GameSceneId, GameSceneData>();
		// Only these five ids have manager prefabs; SwitchScenes logs and drops a request for any
		// other id, such as Spa.
		foreach (GameSceneData tSceneData in new[]
		{
			new GameSceneData(GameSceneId.Map, "scene_manager_map"),
			new GameSceneData(GameSceneId.Role, "scene_manager_role"),
			new GameSceneData(GameSceneId.Makeup, "scene_manager_makeup"),
			new GameSceneData(GameSceneId.Dance, "scene_manager_dance"),
			new GameSceneData(GameSceneId.Wedding, "scene_manager_wedding"),
		})
		{
			mSceneDatas.Add(tSceneData.sceneId, tSceneData);
		}
		// Creates the screenshot folder up front; Directory.CreateDirectory does nothing when the
		// folder already exists.
		Directory.CreateDirectory(Path.GetDirectoryName(ScreenshotPath));
	}

	void Start()
	{
		GamePluginManager.ShareManager.Init();
		TallenorAdRewardController.SharedController.InitAdReward();
		TallenorDressController.SharedController.SetDressCharacter(sceneCharacterTrans, GameData.SharedData.CharacterRootBoneName);
		// Setting the current id before the first switch makes CurSceneId report the first scene
		// even while its manager is still loading.
		mCurSceneId = firstSceneId;
		WillSwitchNextScene(firstSceneId);
		StartCoroutine(SwitchScenes());
	}

	void Update()
	{
		// The back key is forwarded only while a scene manager is loaded.
		if (GamePluginManager.ShareManager.BackKeyIsTouched && mCurSceneManager != null)
		{
			mCurSceneManager.ProcessBackEvent();
		}
	}

	#region Roots
	public Transform ScreenRootTrans
	{
		get { return screenRootTrans; }
	}

	public Transform SceneRootTrans
	{
		get { return sceneRootTrans; }
	}

	public Transform SceneCharacterRootTrans
	{
		get { return sceneCharacterRootTrans; }
	}

	public Transform SceneCharacterTrans
	{
		get { return sceneCharacterTrans; }
	}

	public Transform SceneUIRootTrans
	{
		get { return sceneUIRootTrans; }
	}

	public Camera SceneMainCamera
	{
		get { return sceneMainCamera; }
	}

	public TallenorUIScreenMask MainScreenMask
	{
		get { return mainScreenMask; }
	}
	#endregion

	#region Scenes
	public GameSceneId CurSceneId
	{
		get { return mCurSceneId; }
	}

	public string CurSceneName
	{
		get
		{
			string tName;
			return GameData.SharedData.mSceneName.TryGetValue(mCurSceneId, out tName) ? tName : mCurSceneId.ToString();
		}
	}

	public bool SceneSwitchTransitionFinished
	{
		get { return mSceneSwitchTransitionFinished; }
	}

	/// <summary>
	/// The scene to open when the current one has ended.
	/// </summary>
	public void WillSwitchNextScene(GameSceneId pSceneId)
	{
		mNextSceneId = pSceneId;
		mHasNextScene = true;
		// Clearing the flag lets callers see the transition in progress until SwitchScenes sets it
		// again after the fade-in.
		mSceneSwitchTransitionFinished = false;
		Debug.Log("GameMainController: next scene " + pSceneId);
	}

	private IEnumerator SwitchScenes()
	{
		// The pet is dressed once its controller has made it.
		yield return null;
		GamePetController.ShareController.InitPetBoneData(GamePetController.ShareController.CurPetType);
		while (true)
		{
			// Waits while a manager is still held or no request is pending; a new scene opens only
			// after the current manager is gone.
			while (mCurSceneManager != null || !mHasNextScene)
			{
				yield return null;
			}
			mHasNextScene = false;
			GameSceneData tSceneData;
			// The pending flag is already cleared, so a request with an unknown id is dropped, not
			// retried.
			if (!mSceneDatas.TryGetValue(mNextSceneId, out tSceneData))
			{
				Debug.Log("GameMainController: the scene " + mNextSceneId + " is not part of this program.");
				continue;
			}
			// The swap and the asset cleanup happen behind the black mask, so they are not seen.
			yield return StartCoroutine(MainScreenMask.FadeMask(Color.black, sceneFadeDuration));
			RequestCleanAssets();
			mCurSceneId = tSceneData.sceneId;
			// The prefab is instantiated as a child of the UI root, and the manager is given its
			// id and this controller before the fade-in.
			GameObject tManagerObj = TallenorGlobalDefs.AddChild(sceneUIRootTrans.gameObject, Resources.Load(tSceneData.managerNameInResources) as GameObject);
			mCurSceneManager = tManagerObj.GetComponent<GameSceneManagerBase>();
			mCurSceneManager.SceneId = tSceneData.sceneId;
			mCurSceneManager.MainController = this;
			Debug.Log("GameMainController: open scene " + tSceneData.sceneId);
			yield return StartCoroutine(MainScreenMask.FadeMask(Color.clear, sceneFadeDuration));
			// The gesture icons show what the new scene takes.
			GameGesturePanel tGesturePanel = FindObjectOfType<GameGesturePanel>();
			// Keeps the gesture types whose bits are set in the scene's ValidGestureTypes.
			// Example: with the mask 1|4, types 1 and 4 are kept and type 2 is dropped.
			tGesturePanel.ResetShowedGestureTypes(System.Array.FindAll(tGesturePanel.gestureTypes, t => (mCurSceneManager.ValidGestureTypes & t) != 0));
			mSceneSwitchTransitionFinished = true;
		}
	}

	public void UpdateStoreProductItemPriceLabels()
	{
		if (mCurSceneManager != null)
		{
			mCurSceneManager.UpdateStoreProductItemPriceLabels();
		}
	}

	public void RequestCleanAssets()
	{
		TallenorGlobalDefs.CleanUnusedAssets();
	}

	public bool CopyDressStartPrepared { get; set; }

	public void GesturePromptGestureUsed(GameSceneId pSceneId, TallenorGestureType pGestureType)
	{
		GameGesturePanel tGesturePanel = FindObjectOfType<GameGesturePanel>();
		// Calls made for a scene other than the current one are ignored.
		if (tGesturePanel != null && pSceneId == mCurSceneId)
		{
			tGesturePanel.HideGestureIcon(pGestureType);
		}
	}

	public void ShowOrHideAppShelf(bool pShow)
	{
		if (pShow)
		{
			TallenorAdRewardController.SharedController.AppShelfShow();
		}
		else
		{
			TallenorAdRewardController.SharedController.AppShelfClose();
		}
	}
	#endregion

	#region Screen mask
	public bool ScreenPopupIsShowing { get; set; }

	public void ScreenFadeMask(Color pColor, float pDuration)
	{
		StartCoroutine(MainScreenMask.FadeMask(pColor, pDuration));
	}

	public void ShowScreenMask(bool pShow, float pDuration)
	{
		// While shown, the mask's collider is on and the screen fades to half-transparent black.
		MainScreenMask.ColliderEnabled = pShow;
		ScreenFadeMask(pShow ? new Color(0f, 0f, 0f, 0.5f) : Color.clear, pDuration);
	}
	#endregion

	#region Music
	public bool MusicIsOn
	{
		get { return TallenorGlobalDefs.Settings_MusicIsOn; }
		set
		{
			// The setting is stored through TallenorGlobalDefs, the music is resumed or paused to
			// match, and the loaded scene manager is told.
			TallenorGlobalDefs.Settings_MusicIsOn = value;
			if (value)
			{
				ResumeBgMusic();
			}
			else
			{
				PauseBgMusic();
			}
			if (mCurSceneManager != null)
			{
				mCurSceneManager.SwitchSceneSound(value);
			}
		}
	}

	public void PlayBgMusic(string pMusicResourceName, bool pLoop)
	{
		// With music off, the clip is set but not played; ResumeBgMusic plays it once music is
		// switched back on.
		bgMusicAudioSource.clip = Resources.Load(pMusicResourceName, typeof(AudioClip)) as AudioClip;
		bgMusicAudioSource.loop = pLoop;
		if (MusicIsOn)
		{
			bgMusicAudioSource.Play();
		}
	}

	public void PauseBgMusic()
	{
		bgMusicAudioSource.Pause();
	}

	public void ResumeBgMusic()
	{
		if (MusicIsOn && bgMusicAudioSource.clip != null)
		{
			bgMusicAudioSource.Play();
		}
	}
	#endregion

	/// <summary>
	/// Where screenshots are written: the device's screenshot folder.
	/// </summary>
	public string ScreenshotPath
	{
		get
		{
			string tDataPath = Application.persistentDataPath;
			// Keeps the part of persistentDataPath before "Android" and appends the screenshot
			// folder and file name. For example, /storage/emulated/0/Android/data/app/files gives
			// /storage/emulated/0/Pictures/Screenshots/screenshot.png.
			return Path.Combine(tDataPath.Substring(0, tDataPath.IndexOf("Android")), "Pictures", "Screenshots", "screenshot.png");
		}
	}
}
