using UnityEngine;

/// <summary>
/// Keeps a shadow under the bone it follows at a fixed height.
/// </summary>
public class GameShadowTool : MonoBehaviour
{
	public Transform targetTrans;
	public float targetPosY;

	void LateUpdate()
	{
		if (targetTrans == null)
		{
			return;
		}
		Vector3 tPos = targetTrans.position;
		tPos.y = targetPosY;
		transform.position = tPos;
	}
}
