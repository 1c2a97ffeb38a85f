/*
 * Paints makeup onto the face through one shared controller. SetMakeupTarget binds four layer
 * canvases to the face's material, SetMakeupData loads a step and selects its layer,
 * UpdateBrushSize sets the radius, and ProcessMakeupUpdate maps a screen point onto the face and
 * stamps into the current canvas. Canvases are made on first request and kept, so a layer holds
 * its paint across steps until ResetCurrentStepType clears it. Nothing is painted until a target
 * and a step with a pattern are both set.
 */
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using UnityEngine;

/// <summary>
/// Paints makeup on the face: one canvas per layer, shown on the face's material, into which the brush stamps
/// the step's pattern where the canvas mask allows.
/// </summary>
public class GameMakeupController
{
	public class MakeupBrush
	{
		public int MaskWidth;
	}

	public class MakeupKitData
	{
		public MakeupBrush CurrentBrush = new MakeupBrush();
	}

	public const int CanvasSize = 64;
	private const string CanvasTexturePropertyPrefix = "_DetailTex";

	private static GameMakeupController mSharedController;

	/// <summary>
	/// Keyed by layer id and filled on demand by GetCanvas; nothing in this class removes entries.
	/// </summary>
	private readonly Dictionary<int, Texture2D> mCanvases = new Dictionary<int, Texture2D>();
	private readonly MakeupKitData mMakeupKit = new MakeupKitData();
	private Transform mTargetTrans;
	private int mCurrentLayerId;
	private MakeupStepData mStepData;
	private float mBrushSize;

	public static GameMakeupController SharedController
	{
		get
		{
			if (mSharedController == null)
			{
				mSharedController = new GameMakeupController();
			}
			return mSharedController;
		}
	}

	public MakeupKitData MakeupKit
	{
		get { return mMakeupKit; }
	}

	/// <summary>
	/// The canvas of a layer (1 to 4), shown on the face as "_DetailTex" and the layer id.
	/// </summary>
	public Texture2D GetCanvas(int pLayerId)
	{
		Texture2D tCanvas;
		if (!mCanvases.TryGetValue(pLayerId, out tCanvas))
		{
			tCanvas = new Texture2D(CanvasSize, CanvasSize);
			tCanvas.name = "makeup_canvas_" + pLayerId;
			mCanvases[pLayerId] = tCanvas;
		}
		return tCanvas;
	}

	public void SetMakeupTarget(Transform pFaceTrans)
	{
		mTargetTrans = pFaceTrans;
		// The face needs a SkinnedMeshRenderer below it; its material property gives the renderer
		// its own material instance.
		SkinnedMeshRenderer tRenderer = pFaceTrans.GetComponentInChildren<SkinnedMeshRenderer>();
		for (int tLayerId = 1; tLayerId <= 4; tLayerId++)
		{
			tRenderer.material.SetTexture(CanvasTexturePropertyPrefix + tLayerId, GetCanvas(tLayerId));
		}
	}

	public void SetCurrentCanvasLayerId(int pLayerId)
	{
		mCurrentLayerId = pLayerId;
	}

	public void SetMakeupData(MakeupStepData pStepData)
	{
		mStepData = pStepData;
		mCurrentLayerId = pStepData.layerId;
		mMakeupKit.CurrentBrush.MaskWidth = pStepData.brushMask != null ? pStepData.brushMask.width : 1;
	}

	/// <summary>
	/// The brush radius, in canvas pixels.
	/// </summary>
	public void UpdateBrushSize(float pBrushSize)
	{
		mBrushSize = pBrushSize;
	}

	/// <summary>
	/// Paints at a screen point, when it falls on the face.
	/// </summary>
	public void ProcessMakeupUpdate(Vector3 pScreenPos)
	{
		if (mStepData == null || mTargetTrans == null || mStepData.patternMask == null)
		{
			return;
		}
		Camera tCamera = GameMainController.SharedController.SceneMainCamera;
		// The face counts as a screen square centred on its origin, twice as wide as the distance
		// to a point half its x scale toward the camera's right, at least 1 pixel. With centre x
		// 400 and edge x 500 the side is 200, so a tap at x 450 gives u 0.75.
		Vector3 tCenter = tCamera.WorldToScreenPoint(mTargetTrans.position);
		Vector3 tEdge = tCamera.WorldToScreenPoint(mTargetTrans.position + tCamera.transform.right * mTargetTrans.lossyScale.x * 0.5f);
		float tSize = Mathf.Max(1f, Mathf.Abs(tEdge.x - tCenter.x) * 2f);
		float tU = (pScreenPos.x - tCenter.x) / tSize + 0.5f;
		float tV = (pScreenPos.y - tCenter.y) / tSize + 0.5f;
		if (tU < 0f || tU > 1f || tV < 0f || tV > 1f)
		{
			return;
		}
		Texture2D tCanvas = GetCanvas(mCurrentLayerId);
		// Truncation maps u 0.75 to column (int)(0.75 * 63) = 47.
		int tCenterX = (int)(tU * (CanvasSize - 1)), tCenterY = (int)(tV * (CanvasSize - 1));
		int tRadius = Mathf.Max(1, Mathf.RoundToInt(mBrushSize));
		for (int y = tCenterY - tRadius; y <= tCenterY + tRadius; y++)
		{
			for (int x = tCenterX - tRadius; x <= tCenterX + tRadius; x++)
			{
				if (x < 0 || y < 0 || x >= CanvasSize || y >= CanvasSize)
				{
					continue;
				}
				// The brush mask spans the stamp's square from 0 to 1 and the canvas mask spans
				// the whole canvas; a missing mask samples white and so does not limit the stamp.
				float tAlpha = Sample(mStepData.brushMask, (x - tCenterX + tRadius) / (2f * tRadius), (y - tCenterY + tRadius) / (2f * tRadius)).a
					* Sample(mStepData.canvasMask, x / (float)CanvasSize, y / (float)CanvasSize).a;
				if (tAlpha <= 0f)
				{
					continue;
				}
				// CanvasArea stretches the pattern over the canvas; any other mode tiles it pixel
				// for pixel.
				Color tPattern = mStepData.patternFillMode == TallenorMakeupPattern.FillMode.CanvasArea
					? Sample(mStepData.patternMask, x / (float)CanvasSize, y / (float)CanvasSize)
					: mStepData.patternMask.GetPixel(x % mStepData.patternMask.width, y % mStepData.patternMask.height);
				Color tOld = tCanvas.GetPixel(x, y);
				// Alpha is raised and then lerped, so a stamp never lowers a pixel's alpha: from
				// alpha 0, pattern alpha 1 and stamp 0.5 give 0.5, lerped to 0.25.
				tPattern.a = Mathf.Max(tOld.a, tAlpha * tPattern.a);
				tCanvas.SetPixel(x, y, Color.Lerp(tOld, tPattern, tAlpha));
			}
		}
		tCanvas.Apply();
	}

	private static Color Sample(Texture2D pTexture, float pU, float pV)
	{
		if (pTexture == null)
		{
			return Color.white;
		}
		// Coordinates are clamped to the edges and truncated to the nearest lower pixel.
		return pTexture.GetPixel((int)(Mathf.Clamp01(pU) * (pTexture.width - 1)), (int)(Mathf.Clamp01(pV) * (pTexture.height - 1)));
	}

	/// <summary>
	/// Erases the current layer; its step stays loaded, so the same tool paints again.
	/// </summary>
	public void ResetCurrentStepType()
	{
		Texture2D tCanvas = GetCanvas(mCurrentLayerId);
		// A new array holds all-zero colours, leaving the layer transparent.
		tCanvas.SetPixels(new Color[CanvasSize * CanvasSize]);
		tCanvas.Apply();
	}

	public void ClearMakeupData()
	{
		// Only the step is dropped; canvases and their paint stay.
		mStepData = null;
	}

	public void CleanAssets()
	{
		mStepData = null;
	}
}
