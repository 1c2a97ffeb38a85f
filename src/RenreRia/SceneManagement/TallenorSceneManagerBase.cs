/*
 * Drives a scene subclass through a fixed order of virtual hooks. Start launches a coroutine that
 * runs Init and the three set-up hooks, waits at least one frame and until
 * IsSceneReadyForInitialization, builds the background, content and UI whose flags the subclass
 * set, subscribes to FingerGestures and enters ScenePlay before PlayStart. Update calls PlayUpdate
 * only in ScenePlay. PlayEnd unsubscribes and starts a second coroutine that waits for
 * IsSceneReadyForExit, cleans the owned elements in reverse order and destroys the game object.
 * Gestures pass the valid-type flags, the overrule map and AllowSceneTouch before reaching the
 * subclass handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenreRia.GlobalCommon;
using UnityEngine;

namespace RenreRia.SceneManagement
{
	/// <summary>
	/// Values are single bits so a scene can own several element types at once, e.g. UI | Content =
	/// 3.
	/// </summary>
	[Flags]
	public enum SceneElementType
	{
		None = 0,
		UI = 1,
		Content = 2,
		Background = 4,
	}

	/// <summary>
	/// Moves None, SceneInit, ScenePlay, SceneEnd and back to None as the two coroutines run.
	/// </summary>
	public enum SceneStatus
	{
		None,
		SceneInit,
		ScenePlay,
		SceneEnd,
	}

	/// <summary>
	/// OnGestureEvent maps no gesture class to TwoFingerDrag, so that bit never selects a handler
	/// here.
	/// </summary>
	[Flags]
	public enum TallenorGestureType
	{
		None = 0,
		Tap = 1,
		Drag = 2,
		Pinch = 4,
		TwoFingerDrag = 8,
	}

	/// <summary>
	/// What a scene manager needs of the program that runs it.
	/// </summary>
	public interface ITallenorSceneManagerController
	{
		bool MusicIsOn { get; set; }
		Transform SceneUIRootTrans { get; }
		Camera SceneMainCamera { get; }
	}

	/// <summary>
	/// Runs a scene's whole life: Init, the wait until the scene is ready, the set-up of the owned elements,
	/// PlayStart, PlayUpdate every frame, and after PlayEnd the clean-up; the manager then removes itself.
	/// Gestures reach the scene while it plays and allows scene touches.
	/// </summary>
	public abstract class TallenorSceneManagerBase : MonoBehaviour
	{
		/// <summary>
		/// The scene's UI root, under the manager in the scene's prefab.
		/// </summary>
		public Transform uiRootTrans;

		protected ITallenorSceneManagerController mMainController;
		protected Transform mUiRootTrans;
		protected Camera mMainCamera;
		protected Transform mBackgroundRootTrans;
		protected Transform mContentRootTrans;
		protected float mBackgroundDistance;
		/// <summary>
		/// Cleared by Init; the subclass sets its bits in InitSceneElementTypes, and both
		/// coroutines read them to choose which Init and Clean hooks run.
		/// </summary>
		protected SceneElementType mOwnedSceneElementTypes;
		protected TallenorGestureType mValidGestureTypes;
		/// <summary>
		/// Each key names gestures that, while continuing, overrule the gestures in its array; e.g.
		/// key Pinch with value {Drag} drops every drag event during a pinch.
		/// </summary>
		protected Dictionary<TallenorGestureType, TallenorGestureType[]> mInferiorityGestureMaps;
		protected SceneStatus mSceneStatus = SceneStatus.None;

		/// <summary>
		/// Bits of continuous gestures between their Started and Ended phases, tracked for every
		/// gesture, including those the scene does not take.
		/// </summary>
		private TallenorGestureType mContinuingGestureTypes;

		/// <summary>
		/// The gestures that this scene takes.
		/// </summary>
		public TallenorGestureType ValidGestureTypes
		{
			get { return mValidGestureTypes; }
		}

		/// <summary>
		/// Caches the controller's camera; the camera is first read after the ready wait, so
		/// setting it before then lets the background sit in front of it.
		/// </summary>
		public virtual ITallenorSceneManagerController MainController
		{
			set
			{
				mMainController = value;
				mMainCamera = value != null ? value.SceneMainCamera : null;
			}
		}

		private void Start()
		{
			StartCoroutine(RunScene());
		}

		private void Update()
		{
			if (mSceneStatus == SceneStatus.ScenePlay)
			{
				PlayUpdate();
			}
		}

		private void OnDestroy()
		{
			// Covers a manager destroyed without PlayEnd; removing a handler that is not
			// subscribed does nothing.
			FingerGestures.OnGestureEvent -= OnGestureEvent;
			FingerGestures.OnFingerEvent -= OnFingerEvent;
		}

		private IEnumerator RunScene()
		{
			mSceneStatus = SceneStatus.SceneInit;
			// Init runs first and resets the element types, gesture types and map, so subclasses
			// must fill them in the three hooks that follow, not earlier.
			Init();
			InitSceneElementTypes();
			InitSceneGestureTypes();
			InitSceneGestureMaps();

			// A scene that loads a level in Init finds its objects from the next frame on.
			do
			{
				yield return null;
			} while (!IsSceneReadyForInitialization);

			// Paired with ResumeInitSceneInfos in EndScene, which runs after all clean-up.
			RecordInitSceneInfos();
			if ((mOwnedSceneElementTypes & SceneElementType.Background) != 0)
			{
				// Must precede InitBackground, which places the root at mBackgroundDistance.
				InitBackgroundDistance();
				InitBackground();
			}
			if ((mOwnedSceneElementTypes & SceneElementType.Content) != 0)
			{
				InitContent();
			}
			if ((mOwnedSceneElementTypes & SceneElementType.UI) != 0)
			{
				InitUI();
			}
			ProcessWhenSceneInited();

			// Subscribed only after all set-up, and the status is set before PlayStart so a
			// PlayStart that calls PlayEnd passes its ScenePlay check.
			FingerGestures.OnGestureEvent += OnGestureEvent;
			FingerGestures.OnFingerEvent += OnFingerEvent;
			mSceneStatus = SceneStatus.ScenePlay;
			PlayStart();
		}

		private IEnumerator EndScene()
		{
			// Unlike the start wait, this loop yields no frame when the scene is already ready.
			while (!IsSceneReadyForExit)
			{
				yield return null;
			}
			// Clean-up runs UI, content, background: the reverse of set-up.
			if ((mOwnedSceneElementTypes & SceneElementType.UI) != 0)
			{
				CleanUI();
			}
			if ((mOwnedSceneElementTypes & SceneElementType.Content) != 0)
			{
				CleanContent();
			}
			if ((mOwnedSceneElementTypes & SceneElementType.Background) != 0)
			{
				CleanBackground();
			}
			ResumeInitSceneInfos();
			Clean();
			mSceneStatus = SceneStatus.None;
			// Destroying the object also triggers OnDestroy, whose repeated unsubscribe is
			// harmless.
			Destroy(gameObject);
		}

		#region Life cycle
		/// <summary>
		/// Overrides should call base first, since it sets the root transforms and creates the
		/// gesture map that IsOverruled iterates.
		/// </summary>
		protected virtual void Init()
		{
			mUiRootTrans = uiRootTrans;
			mContentRootTrans = transform;
			mOwnedSceneElementTypes = SceneElementType.None;
			mValidGestureTypes = TallenorGestureType.None;
			mInferiorityGestureMaps = new Dictionary<TallenorGestureType, TallenorGestureType[]>();
		}

		protected virtual void Clean()
		{
			FingerGestures.OnGestureEvent -= OnGestureEvent;
			FingerGestures.OnFingerEvent -= OnFingerEvent;
		}

		/// <summary>
		/// The default lets set-up run on the first frame after Start.
		/// </summary>
		protected virtual bool IsSceneReadyForInitialization
		{
			get { return true; }
		}

		protected virtual bool IsSceneReadyForExit
		{
			get { return true; }
		}

		protected virtual void InitSceneElementTypes()
		{
		}

		protected virtual void InitSceneGestureTypes()
		{
		}

		protected virtual void InitSceneGestureMaps()
		{
		}

		protected virtual void RecordInitSceneInfos()
		{
		}

		protected virtual void ResumeInitSceneInfos()
		{
		}

		/// <summary>
		/// The background stands at this distance in front of the main camera.
		/// </summary>
		protected virtual void InitBackgroundDistance()
		{
			// A far clip plane of 1000 gives 500; with no camera the distance is 10.
			mBackgroundDistance = mMainCamera != null ? mMainCamera.farClipPlane * 0.5f : 10f;
		}

		protected virtual void InitBackground()
		{
			GameObject tRoot = new GameObject("Background Root");
			mBackgroundRootTrans = tRoot.transform;
			if (mMainCamera != null)
			{
				// With worldPositionStays false, the root keeps its local values, so it rides with
				// the camera at the distance along its forward axis.
				mBackgroundRootTrans.SetParent(mMainCamera.transform, false);
				tRoot.layer = mMainCamera.gameObject.layer;
			}
			// Without a camera the root has no parent, so this is the world position (0, 0,
			// distance).
			mBackgroundRootTrans.localPosition = Vector3.forward * mBackgroundDistance;
		}

		protected virtual void CleanBackground()
		{
			if (mBackgroundRootTrans != null)
			{
				Destroy(mBackgroundRootTrans.gameObject);
				mBackgroundRootTrans = null;
			}
		}

		protected virtual void InitContent()
		{
		}

		protected virtual void CleanContent()
		{
		}

		protected virtual void InitUI()
		{
		}

		protected virtual void CleanUI()
		{
		}

		protected virtual void ProcessWhenSceneInited()
		{
		}

		protected virtual void PlayStart()
		{
		}

		protected virtual void PlayUpdate()
		{
		}

		/// <summary>
		/// Ends the scene: the clean-up runs once the scene is ready for exit.
		/// </summary>
		protected virtual void PlayEnd()
		{
			// A second call, or a call before play starts, is ignored.
			if (mSceneStatus != SceneStatus.ScenePlay)
			{
				return;
			}
			mSceneStatus = SceneStatus.SceneEnd;
			// Handlers go at once, so no gesture reaches a scene that is waiting to exit.
			FingerGestures.OnGestureEvent -= OnGestureEvent;
			FingerGestures.OnFingerEvent -= OnFingerEvent;
			StartCoroutine(EndScene());
		}

		/// <summary>
		/// Returns true when the back key was used by the scene.
		/// </summary>
		public virtual bool ProcessBackEvent()
		{
			return false;
		}

		public virtual void SwitchSceneSound(bool pEnabled)
		{
		}
		#endregion

		#region Background
		/// <summary>
		/// A texture filling the screen at the background distance, made from pPrefab when given.
		/// </summary>
		protected UITexture GenerateBackgroundUiTexture(Vector3 pScale, int pDepth, GameObject pPrefab, string pTextureResName)
		{
			// Needs the root made by InitBackground, so only a scene that owns Background can call
			// this.
			GameObject tBackground = TallenorGlobalDefs.AddChild(mBackgroundRootTrans.gameObject, "Background", pPrefab);
			UITexture tUiTexture = tBackground.GetComponent<UITexture>();
			if (tUiTexture == null)
			{
				tUiTexture = tBackground.AddComponent<UITexture>();
			}
			tUiTexture.depth = pDepth;
			if (mMainCamera != null)
			{
				Vector3 tLowerLeft = mMainCamera.ViewportToWorldPoint(new Vector3(0f, 0f, mBackgroundDistance));
				Vector3 tUpperRight = mMainCamera.ViewportToWorldPoint(new Vector3(1f, 1f, mBackgroundDistance));
				// The view's world diagonal times screen width over screen pixel diagonal gives
				// the visible world width; e.g. a 1920x1080 screen (diagonal 2202.9) and world
				// diagonal 22.03 give 19.2, rounded to 19.
				tUiTexture.width = Mathf.RoundToInt((tUpperRight - tLowerLeft).magnitude * Screen.width / Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height));
				// Uses the rounded width: 19 × 1080 / 1920 = 10.69, rounded to 11.
				tUiTexture.height = Mathf.RoundToInt(tUiTexture.width * (float)Screen.height / Screen.width);
			}
			tBackground.transform.localScale = pScale;
			Texture tTexture = TallenorPlatformSpecialSettings.LoadResourceMatchDevice<Texture>(pTextureResName);
			// A missing resource leaves the sized widget with no texture.
			if (tTexture != null)
			{
				tUiTexture.mainTexture = tTexture;
				TallenorGlobalDefs.NormalizeUITextureUVRect(tUiTexture, true);
			}
			return tUiTexture;
		}
		#endregion

		#region Gestures
		protected virtual bool AllowSceneTouch
		{
			get { return mSceneStatus == SceneStatus.ScenePlay; }
		}

		protected virtual bool ProcessScenePress(FingerDownEvent pDownEvent)
		{
			return false;
		}

		protected virtual bool ProcessSceneTapAfterBase(TapGesture pTapGesture)
		{
			return false;
		}

		protected virtual bool ProcessSceneDragAfterBase(DragGesture pDragGesture)
		{
			return false;
		}

		protected virtual bool ProcessScenePinchAfterBase(PinchGesture pPinchGesture)
		{
			return false;
		}

		private void OnFingerEvent(FingerEvent pEvent)
		{
			if (pEvent is FingerDownEvent && AllowSceneTouch)
			{
				ProcessScenePress((FingerDownEvent)pEvent);
			}
		}

		private void OnGestureEvent(Gesture pGesture)
		{
			// Tap is checked first and Drag before Pinch; any other gesture gets None, which
			// matches no valid bit and returns below.
			TallenorGestureType tType = pGesture is TapGesture ? TallenorGestureType.Tap
				: pGesture is DragGesture ? TallenorGestureType.Drag
				: pGesture is PinchGesture ? TallenorGestureType.Pinch
				: TallenorGestureType.None;
			ContinuousGesture tContinuous = pGesture as ContinuousGesture;
			if (tContinuous != null)
			{
				// The Updated phase leaves the bits unchanged.
				if (tContinuous.Phase == ContinuousGesturePhase.Started)
				{
					mContinuingGestureTypes |= tType;
				}
				else if (tContinuous.Phase == ContinuousGesturePhase.Ended)
				{
					mContinuingGestureTypes &= ~tType;
				}
			}
			// Tracking runs before this filter so a gesture the scene ignores can still overrule
			// others; e.g. with Pinch started and the map {Pinch: [Drag]}, a drag update returns
			// here.
			if ((mValidGestureTypes & tType) == 0 || IsOverruled(tType) || !AllowSceneTouch)
			{
				return;
			}
			switch (tType)
			{
				case TallenorGestureType.Tap:
					ProcessSceneTapAfterBase((TapGesture)pGesture);
					break;
				case TallenorGestureType.Drag:
					ProcessSceneDragAfterBase((DragGesture)pGesture);
					break;
				case TallenorGestureType.Pinch:
					ProcessScenePinchAfterBase((PinchGesture)pGesture);
					break;
			}
		}

		/// <summary>
		/// A gesture is ignored while a gesture that overrules it goes on.
		/// </summary>
		private bool IsOverruled(TallenorGestureType pType)
		{
			foreach (KeyValuePair<TallenorGestureType, TallenorGestureType[]> tPair in mInferiorityGestureMaps)
			{
				// A key holding several bits overrules when any one of them is continuing.
				if ((mContinuingGestureTypes & tPair.Key) != 0 && Array.IndexOf(tPair.Value, pType) >= 0)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
