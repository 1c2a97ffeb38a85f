using UnityEngine;
using RenreRia.GlobalCommon;



[AddComponentMenu("Game/Common/Scene Content Auto-Evade")]
/*
 * 遮蔽區域自動閃避系統
 * 由於每隻客製機種的解析度不盡相同，此方案可以輔助各種解析度設定時，不會影響到各鑲嵌區塊限制區域
 */
public class GameSceneContentAutoEvade : MonoBehaviour {

	/// <summary>
	/// The Root of Content Who you want to evade it.
	/// </summary>
	public Transform evadedRootTrans;
	/// <summary>
	/// The horizontal evaded.
	/// </summary>
	public bool evadedHorizontally;
	/// <summary>
	/// The vertical evaded.
	/// </summary>
	public bool evadedVertically;

	/// <summary>
	/// The evaded root origin position.
	/// </summary>
	private Vector3 mEvadedRootOriginPos;

	/// <summary>
	/// The evaded root origin viewport point.
	/// </summary>
	private Vector3 mEvadedRootOriginViewportPoint;
	/// <summary>
	/// The evaded root in camera.
	/// </summary>
	private Camera mEvadedRootInCamera;
	/// <summary>
	/// The evaded offset.
	/// </summary>
	public Vector2 evadedOffset = Vector2.zero;
	/// <summary>
	/// The last offset.
	/// </summary>
	private Vector2 mLastOffset = Vector2.zero;

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start() {
		// If it doesn't have assigned the EvadedRootTrans, just assigns itself to EvadedRootTrans.
		if (evadedRootTrans == null) {
			// Assigning through the property rather than the field also captures the origin
			// position, camera and viewport point that Update depends on.
			EvadedRootTrans = transform;
		} else {
			// A root assigned in the inspector goes through the property too.
			EvadedRootTrans = evadedRootTrans;
		}
	}

	/// <summary>
	/// Gets or sets the evaded root trans.
	/// </summary>
	/// <value>The evaded root trans.</value>
	public Transform EvadedRootTrans {
		set {
			evadedRootTrans = value;

			if (evadedRootTrans != null) {
				mEvadedRootOriginPos = evadedRootTrans.position;
				mEvadedRootInCamera = NGUITools.FindCameraForLayer (evadedRootTrans.gameObject.layer);
				// The origin viewport point is captured once, so every later offset is measured
				// from the starting position and not from the last moved one.
				mEvadedRootOriginViewportPoint = mEvadedRootInCamera.WorldToViewportPoint (mEvadedRootOriginPos);
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update() {
		// If it doesn't have assigned the EvadedRootTrans, just returns.
		if (evadedRootTrans == null) {
			return;
		}

		// If the Offset doesn't be changed, just returns.
		if (evadedOffset == mLastOffset) {
			// Only a changed offset triggers a move, so the content repositions only when
			// evadedOffset is edited.
			return;
		}

		// The offset is in viewport units, so 0.1 on x shifts the content by a tenth of the
		// camera's width whatever the screen resolution.
		Vector3 lNewViewportPoint = mEvadedRootOriginViewportPoint + (Vector3)evadedOffset;
		Vector3 lNewWorldPos = TallenorGlobalDefs.GetWorldPosFromViewport (mEvadedRootInCamera, (Vector2)lNewViewportPoint, mEvadedRootOriginPos.z);

		if (evadedHorizontally) {
			// If the evadedOffset.x is not equal to 0, it means the x does be changed.
			if (evadedOffset.x != 0.0f) {
				// Do nothing.
			} else {
				// A zero offset on an enabled axis snaps back to the origin, undoing any earlier
				// shift on that axis.
				lNewWorldPos.x = mEvadedRootOriginPos.x;
			}
		} else {
			// A disabled axis keeps the transform's current coordinate, so other code may still
			// move it freely along that axis.
			lNewWorldPos.x = evadedRootTrans.position.x;
		}

		if (evadedVertically) {
			// If the evadedOffset.y is not equal to 0, it means the y does be changed.
			if (evadedOffset.y != 0.0f) {
				// Do nothing.
			} else {
				lNewWorldPos.y = mEvadedRootOriginPos.y;
			}
		} else {
			lNewWorldPos.y = evadedRootTrans.position.y;
		}

		evadedRootTrans.position = lNewWorldPos;

		// Recorded only after the move, so the next frame with the same offset returns early.
		mLastOffset = evadedOffset;
	}
	
}
