/*
 * Runs a bird-and-mail animation pair through a small state machine. Start registers one shared
 * instance and pins the parent object near the top-right of the mail camera's view. PlayInAnim
 * flies the bird and mail in and loops a standing pose. PlayOutAnim zooms the mail to screen
 * centre while PlayOutEnd plays the bird's exit. BirdStatus gates the coroutines: Outing allows
 * entry, Standing allows exit, and Playing blocks both.
 */
using UnityEngine;
using System.Collections;

public class GameMailController : MonoBehaviour
{
	private static GameMailController gameMailController;
	public static GameMailController ShareController
	{
		get
		{
			return gameMailController;
		}
	}
	
	public Camera mailCamera;
	public GameObject parentObj;
	
	public Animation birdAnim;
	public Animation mailAnim;
	
	public Animation tree;
	public Transform mailParent;
	
	public enum BirdStatus
	{
		None,
		Playing,
		Standing,
		Outing,		
	}
	
	/// <summary>
	/// Starts at Outing so the first PlayInAnim call is accepted.
	/// </summary>
	private BirdStatus mBirdStatus = BirdStatus.Outing;
	public BirdStatus PlayStatus
	{
		get
		{
			return mBirdStatus;
		}
	}
	
	
	void Start ()
	{
		if (gameMailController != null)
		{
			// A duplicate removes only its own component and leaves the first instance registered.
			Destroy(this);
			return;
		}
		
		gameMailController = this;
		
		Vector3 tPos;
		
		tPos = mailCamera.ViewportToScreenPoint(new Vector3(0.9f, 0.85f, 0));
		// The parent's z is used as the depth for projecting back to world space, then restored so
		// the object keeps its depth.
		tPos.z = parentObj.transform.position.z;
		tPos = mailCamera.ScreenToWorldPoint(tPos);
		
		tPos.z = parentObj.transform.position.z;
		parentObj.transform.position = tPos;
		parentObj.transform.localScale = Vector3.one * 150;
		
		birdAnim.gameObject.SetActive(false);
		mailAnim.gameObject.SetActive(false);
	}
	
	public IEnumerator PlayInAnim()
	{
		if (mBirdStatus != BirdStatus.Outing)
		{
			yield break;
		}
		
		mBirdStatus = BirdStatus.Playing;
		
		mailParent.localPosition = Vector3.zero;
		mailParent.localScale = Vector3.one;
		
		if (!mailAnim.gameObject.activeSelf)
		{
			mailAnim.gameObject.SetActive(true);
		}
		
		if (!birdAnim.gameObject.activeSelf)
		{
			birdAnim.gameObject.SetActive(true);
		}
		
		// The collider stays off until the entry clip has finished.
		birdAnim.GetComponentInChildren<CapsuleCollider>().enabled = false;
		
		
		birdAnim.Play("map_in");
		mailAnim.Play("map_in");
		
		yield return new WaitForSeconds(birdAnim["map_in"].length);
		
		if (GameMainController.SharedController.MusicIsOn)
		{
			birdAnim.gameObject.GetComponent<AudioSource>().Play();
		}
		
		birdAnim.GetComponentInChildren<CapsuleCollider>().enabled = true;
		
		birdAnim["map_stand"].wrapMode = WrapMode.Loop;
		birdAnim.Play("map_stand");
		
		mailAnim["map_stand"].wrapMode = WrapMode.Loop;
		mailAnim.Play("map_stand");
		
		mBirdStatus = BirdStatus.Standing;
	}
	
	public IEnumerator PlayOutAnim()
	{
		Debug.LogWarning("mBirdStatus 1 : " + mBirdStatus);

		if (mBirdStatus != BirdStatus.Standing)
		{
			yield break;
		}
		
		Debug.LogWarning("mBirdStatus 2 : " + mBirdStatus);
		
		mBirdStatus = BirdStatus.Playing;
		
		GameMainController.SharedController.MainScreenMask.ColliderEnabled = true;
		
		birdAnim.GetComponentInChildren<CapsuleCollider>().enabled = false;
		
		Vector3 tMailParentOriginPos = mailParent.transform.position;
		Vector3 tMailOriginPos = mailAnim.transform.position;
		
		Vector3 tMailEndPos = mailCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 0));
		tMailEndPos.z = mailAnim.transform.position.z;
		
		// The parent-to-mail offset is scaled by the same 10 as the ScaleTo below, so the mail
		// lands on tMailEndPos. For example, mail 0.2 right of the parent leaves the parent 2 left
		// of centre.
		Vector3 tMailParentEndPos = (tMailParentOriginPos - tMailOriginPos) * 10 + tMailEndPos;
		
		float tMailOpenTime = birdAnim["map_out"].length;
		
		mailAnim.Stop();
		
		iTween.MoveTo(mailParent.gameObject, tMailParentEndPos, tMailOpenTime / 3);
		iTween.ScaleTo(mailParent.gameObject, mailParent.localScale * 10, tMailOpenTime / 2);
		mailAnim.Play("map_open");
		
		StartCoroutine(PlayOutEnd());
		
		// Returns early while PlayOutEnd keeps running, and the status stays Playing until
		// PlayOutEnd ends.
		yield return new WaitForSeconds(tMailOpenTime / 3);
	}
	
	IEnumerator PlayOutEnd()
	{
		yield return new WaitForSeconds(1);
		
		birdAnim.Play("map_out");
		
		// The mail hides one second before map_out finishes, and a clip shorter than 1 s gives a
		// non-positive wait.
		yield return new WaitForSeconds(birdAnim["map_out"].length - 1);
		
		mailAnim.gameObject.SetActive(false);
		
		mBirdStatus = BirdStatus.Outing;
	}
	
}
