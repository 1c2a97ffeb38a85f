/*
 * Switches the dressed doll to the current player's face and applies its skin colour and face
 * shape. A single instance is kept for the whole game. Other code sets ChanceFaceType to UpDate to
 * start a change. Update then asks the dress controller to prepare the new design items and waits
 * until they are loaded. Once they are ready, it applies the player's skin colour and morph
 * percentages to the face, body, eyelash and eye meshes it finds among the dressed items.
 * SetTypeMegaMorph and SetMegaMorph apply one preset row from GameData to a single feature at a
 * time.
 */
using UnityEngine;
using RenreRia.DressOrganization;
using System;

public class GameFaceController : MonoBehaviour
{
	/// <summary>
	/// Drives the Update state machine: assigning UpDate makes the next frame check whether the
	/// face type changed and reload it if so.
	/// </summary>
	public PlayStatus ChanceFaceType {
		get {
			return mPlayStatus;
		}
		set {
			mPlayStatus = value;
		}
	}

	private TallenorDressController mDressController;
	private GameData mData;
	/// <summary>
	/// Set by the first Awake and returned by SharedController; later instances never replace it.
	/// </summary>
	private static GameFaceController mSharedController;
	private PlayStatus mPlayStatus;
	/// <summary>
	/// The face type that was last applied; Update compares against it so that it only reloads
	/// items when the type actually changes.
	/// </summary>
	private GamePlayerTypes mFaceType;

	public enum PlayStatus
	{
		Idle,
		UpDate,
		WaitLoadAssets
	}

	public static GameFaceController SharedController {
		get {
			return mSharedController;
		}
	}

	/// <summary>
	/// The first instance becomes the shared one and survives scene loads; any later instance
	/// removes only this component.
	/// </summary>
	void Awake ()
	{
		if (mSharedController != null) {
			Destroy (this);
		} else {
			DontDestroyOnLoad (this);
			mSharedController = this;
		}
	}

	// Use this for initialization
	void Start ()
	{
		mDressController = TallenorDressController.SharedController;
		mData = GameData.SharedData;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update ()
	{
		// Idle does nothing, UpDate decides whether a reload is needed, and WaitLoadAssets polls
		// every frame until the prepared items are ready.
		switch (mPlayStatus) {
		case PlayStatus.UpDate:
			mDressController = TallenorDressController.SharedController;
			mData = GameData.SharedData;
			// 穿到目标娃娃的style items(装备)
			GamePlayerTypes curPlayerType = mData.CurrentPlayerType;
			// A player type of None is treated as Face1, so some face is always dressed.
			if (curPlayerType == GamePlayerTypes.None) {
				curPlayerType = GamePlayerTypes.Face1;
			}
			// For example, if Face1 is already applied and the current type is still Face1, the
			// status goes straight to Idle and nothing is re-dressed or re-morphed.
			if (mFaceType != curPlayerType) {
				mFaceType = curPlayerType;
				mDressController.PrepareDesignStyleItems (mData.CurrentPlayerDatas (curPlayerType).designDresses);
				mPlayStatus = PlayStatus.WaitLoadAssets;
			} else {
				mPlayStatus = PlayStatus.Idle;
			}
			break;
		case PlayStatus.WaitLoadAssets:
			// The morph step must wait for UpdateStyleItems, because SetDesignMegaMorph finds its
			// meshes among the renderers that are currently dressed.
			if (mDressController.AllWillAddedStyleItemsIsReady) {
				mDressController.UpdateStyleItems (false, false, true);
				this.SetDesignMegaMorph (mData.CurrentPlayerDatas (mFaceType));
				mPlayStatus = PlayStatus.Idle;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Returns the first dressed renderer whose style item category matches categoryName, ignoring
	/// case, so "face" matches "Face"; it returns null for an empty name or when nothing matches.
	/// </summary>
	SkinnedMeshRenderer FindCurDressedStyleMeshRenderer (string categoryName)
	{
		if (string.IsNullOrEmpty (categoryName)) {
			return null;
		}
		foreach (var styleItemRendererInfo in mDressController.mDressedSytleItemLinkedRenderers) {
			SkinnedMeshRenderer renderer = styleItemRendererInfo.Value;
			if (renderer != null) {
				TallenorDressStyleCategoryItemData styleItemData = mDressController.GetDressStyleCategoryItemData (renderer.gameObject);
				if (styleItemData != null && styleItemData.StyleItemInfo.category.Equals (categoryName, StringComparison.OrdinalIgnoreCase)) {
					return renderer;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Needs dressed body, face, eyelash and eyecolor items, or, when pTrans is given, the matching
	/// named children under pTrans, because each renderer is used directly. It gives the body and
	/// the face the same skin colour and sets all face, eyelash and eye morph channels from the
	/// player model.
	/// </summary>
	public void SetDesignMegaMorph (GamePlayerDataModel pSelectFaceModes, Transform pTrans = null)
	{
		mDressController = TallenorDressController.SharedController;
		mData = GameData.SharedData;
		// 渲染body
		SkinnedMeshRenderer bodyRender = FindCurDressedStyleMeshRenderer ("body");
		// When pTrans is given, a named child of that transform replaces the renderer found among
		// the dressed items; the same rule holds for the face, eyelash and eye below.
		if (null != pTrans) {
			bodyRender = pTrans.Find ("character_body").GetComponentInChildren<SkinnedMeshRenderer> ();
		}
		Color userColor = bodyRender.material.color;
		bodyRender.material.SetColor ("_RimColor", new Color (0.15f, 0.08f, 0.08f));
		// 渲染脸
		SkinnedMeshRenderer faceRender = FindCurDressedStyleMeshRenderer ("face");
		if (null != pTrans) {
			faceRender = pTrans.Find ("character_face").GetComponentInChildren<SkinnedMeshRenderer> ();
		}
		// 自定义shader
		// Shader lookup order: Shader.Find first, then Resources, and as a last resort the body's
		// current shader.
		Shader customShader = Shader.Find ("CUSTOM_Surface_Rim_Wrapped_Light_Detail_Layer3");
		if (customShader != null) {
			faceRender.material.shader = customShader;
		} else {
			customShader = Resources.Load<Shader> ("CUSTOM_Surface_Rim_Wrapped_Light_Detail_Layer3");
			Debug.LogWarning ("Face shader is " + (customShader != null));
			if (customShader != null) {
				faceRender.material.shader = customShader;
				faceRender.material.SetColor ("_RimColor", new Color (0.15f, 0.08f, 0.08f));
				Debug.LogWarning ("Shader found. Using it!");
			} else {
				faceRender.material.shader = bodyRender.material.shader;
				Debug.LogWarning ("Could not find shader, Shader borrowed!");
			}
		}
		Color faceColor = faceRender.material.color;
		MegaMorph mainMorph = faceRender.gameObject.GetComponent<MegaMorph> ();

		// 渲染睫毛
		SkinnedMeshRenderer eyelashRender = FindCurDressedStyleMeshRenderer ("eyelash");
		if (null != pTrans) {
			eyelashRender = pTrans.Find ("eyelash_01_eyelash").GetComponentInChildren<SkinnedMeshRenderer> ();
		}
		MegaMorph eyelashRenderMorph = eyelashRender.gameObject.GetComponent<MegaMorph> ();

		// 渲染眼睛
		SkinnedMeshRenderer eyeRender = FindCurDressedStyleMeshRenderer ("eyecolor");
		if (null != pTrans) {
			eyeRender = pTrans.Find ("eyecolor_01_eyecolor").GetComponentInChildren<SkinnedMeshRenderer> ();
		}
		MegaMorph eyeMorph = eyeRender.gameObject.GetComponent<MegaMorph> ();
		/****我是分割线****/
		// 渲染body皮肤颜色
		bodyRender.material.color = mData.ChangeColorToColor (pSelectFaceModes.skinColor);
		// 渲染面部皮肤颜色
		faceRender.material.color = mData.ChangeColorToColor (pSelectFaceModes.skinColor);
		// 渲染面部morph
		mainMorph.SetPercent (0, pSelectFaceModes.lianda);
		// Face channels 0 to 17 each take one model field in the order listed, and the channel
		// numbers match the ones SetMegaMorph writes for each feature.
		mainMorph.SetPercent (1, pSelectFaceModes.lianxiao);
		mainMorph.SetPercent (2, pSelectFaceModes.yanshang);
		mainMorph.SetPercent (3, pSelectFaceModes.yanxia);
		mainMorph.SetPercent (4, pSelectFaceModes.yankuan);
		mainMorph.SetPercent (5, pSelectFaceModes.yanzhai);
		mainMorph.SetPercent (6, pSelectFaceModes.bizishang);
		mainMorph.SetPercent (7, pSelectFaceModes.bizixia);
		mainMorph.SetPercent (8, pSelectFaceModes.bizikuan);
		mainMorph.SetPercent (9, pSelectFaceModes.bizizhai);
		mainMorph.SetPercent (10, pSelectFaceModes.bizigao);
		mainMorph.SetPercent (11, pSelectFaceModes.bizidi);
		mainMorph.SetPercent (12, pSelectFaceModes.zuibahou);
		mainMorph.SetPercent (13, pSelectFaceModes.zuibabao);
		mainMorph.SetPercent (14, pSelectFaceModes.zuibakuan);
		mainMorph.SetPercent (15, pSelectFaceModes.zuibazhai);
		mainMorph.SetPercent (16, pSelectFaceModes.xiabachang);
		mainMorph.SetPercent (17, pSelectFaceModes.xiabaduan);
		// 渲染睫毛morph
		eyelashRenderMorph.SetPercent (0, pSelectFaceModes.yanshang);
		// The eyelash and eye meshes get the same four eye fields that go to face channels 2 to 5,
		// so both meshes follow the shape of the eye area.
		eyelashRenderMorph.SetPercent (1, pSelectFaceModes.yanxia);
		eyelashRenderMorph.SetPercent (2, pSelectFaceModes.yankuan);
		eyelashRenderMorph.SetPercent (3, pSelectFaceModes.yanzhai);
		// 渲染眼睛morph
		eyeMorph.SetPercent (0, pSelectFaceModes.yanshang);
		eyeMorph.SetPercent (1, pSelectFaceModes.yanxia);
		eyeMorph.SetPercent (2, pSelectFaceModes.yankuan);
		eyeMorph.SetPercent (3, pSelectFaceModes.yanzhai);
	}

	/// <summary>
	/// Expands a feature group into its item types and applies the same preset index to each; for
	/// example, BiZi makes three SetMegaMorph calls.
	/// </summary>
	public void SetTypeMegaMorph (RoleTypes pTypes, int pIndex)
	{
		switch (pTypes) {
		case RoleTypes.Lian:
			this.SetMegaMorph (RoleItemTypes.LianDaXiao, pIndex);
			break;
		case RoleTypes.Yan:
			this.SetMegaMorph (RoleItemTypes.YanKuanZhai, pIndex);
			this.SetMegaMorph (RoleItemTypes.YanShangXia, pIndex);
			break;
		case RoleTypes.BiZi:
			this.SetMegaMorph (RoleItemTypes.BiZiGaoDi, pIndex);
			this.SetMegaMorph (RoleItemTypes.BiZiKuanZhai, pIndex);
			this.SetMegaMorph (RoleItemTypes.BiZiShangXia, pIndex);
			break;
		case RoleTypes.Zui:
			this.SetMegaMorph (RoleItemTypes.ZuiHouBao, pIndex);
			this.SetMegaMorph (RoleItemTypes.ZuiKuanZhai, pIndex);
			break;
		case RoleTypes.XiaBa:
			this.SetMegaMorph (RoleItemTypes.XiaBaChangDuan, pIndex);
			break;
		default:
			Debug.LogError ("undifined");
			break;
		}
	}

	/// <summary>
	/// Reads a preset from GameData and writes its two values into the matching pair of morph
	/// channels, so a single feature changes without touching the others.
	/// </summary>
	public void SetMegaMorph (RoleItemTypes pTypes, int pIndex)
	{
		mDressController = TallenorDressController.SharedController;
		mData = GameData.SharedData;
		// Only value[0, 0] and value[0, 1] are read; each case sends them to two adjacent
		// channels.
		float[,] value = mData.GetRoleValue (pTypes, pIndex);
		SkinnedMeshRenderer faceRender = FindCurDressedStyleMeshRenderer ("face");
		MegaMorph mainMorph = faceRender.gameObject.GetComponent<MegaMorph> ();
		SkinnedMeshRenderer eyelashRender = FindCurDressedStyleMeshRenderer ("eyelash");
		MegaMorph eyelashRenderMorph = eyelashRender.gameObject.GetComponent<MegaMorph> ();
		SkinnedMeshRenderer eyeRender = FindCurDressedStyleMeshRenderer ("eyecolor");
		MegaMorph eyeMorph = eyeRender.gameObject.GetComponent<MegaMorph> ();
		switch (pTypes) {
		// Column 0 goes to channel 1 and column 1 to channel 0, in line with SetDesignMegaMorph,
		// where lianxiao is on channel 1 and lianda on channel 0.
		case RoleItemTypes.LianDaXiao:
			mainMorph.SetPercent (1, value [0, 0]);
			mainMorph.SetPercent (0, value [0, 1]);
			break;
		// Eye presets also write eyelash and eye channels 0 to 3, keeping them in step with face
		// channels 2 to 5.
		case RoleItemTypes.YanShangXia:
			mainMorph.SetPercent (2, value [0, 0]);
			mainMorph.SetPercent (3, value [0, 1]);
			eyelashRenderMorph.SetPercent (0, value [0, 0]);
			eyelashRenderMorph.SetPercent (1, value [0, 1]);
			eyeMorph.SetPercent (0, value [0, 0]);
			eyeMorph.SetPercent (1, value [0, 1]);
			break;
		case RoleItemTypes.YanKuanZhai:
			mainMorph.SetPercent (4, value [0, 0]);
			mainMorph.SetPercent (5, value [0, 1]);
			eyelashRenderMorph.SetPercent (2, value [0, 0]);
			eyelashRenderMorph.SetPercent (3, value [0, 1]);
			eyeMorph.SetPercent (2, value [0, 0]);
			eyeMorph.SetPercent (3, value [0, 1]);
			break;
		case RoleItemTypes.BiZiShangXia:
			mainMorph.SetPercent (6, value [0, 0]);
			mainMorph.SetPercent (7, value [0, 1]);
			break;
		case RoleItemTypes.BiZiKuanZhai:
			mainMorph.SetPercent (8, value [0, 0]);
			mainMorph.SetPercent (9, value [0, 1]);
			break;
		case RoleItemTypes.BiZiGaoDi:
			mainMorph.SetPercent (10, value [0, 0]);
			mainMorph.SetPercent (11, value [0, 1]);
			break;
		case RoleItemTypes.ZuiHouBao:
			mainMorph.SetPercent (12, value [0, 0]);
			mainMorph.SetPercent (13, value [0, 1]);
			break;
		case RoleItemTypes.ZuiKuanZhai:
			mainMorph.SetPercent (14, value [0, 0]);
			mainMorph.SetPercent (15, value [0, 1]);
			break;
		case RoleItemTypes.XiaBaChangDuan:
			mainMorph.SetPercent (16, value [0, 0]);
			mainMorph.SetPercent (17, value [0, 1]);
			break;
		default:
			Debug.LogError ("undifined");
			break;
		}
	}
}
