using UnityEngine;

/// <summary>
/// Turns its object slowly back to the yaw it started with.
/// </summary>
public class WindowAutoYaw : MonoBehaviour
{
	public float yawSpeed = 90f;

	private float mOriginYaw;

	void Start()
	{
		mOriginYaw = transform.localEulerAngles.y;
	}

	void Update()
	{
		Vector3 tAngles = transform.localEulerAngles;
		tAngles.y = Mathf.MoveTowards(tAngles.y, mOriginYaw, yawSpeed * Time.deltaTime);
		transform.localEulerAngles = tAngles;
	}
}
