/*
 * Plays this object's particle burst again and again at random intervals and plays its sound only
 * when game music is on; the volume starts at zero and fades in.
 */
using UnityEngine;

public class GameFireWorkRandomTool : MonoBehaviour
{
	public AudioClip fireWorkAudio;
	public bool openEffect = true;
	public Vector2 timeVec = Vector2.one;
	private float mDuration;

	// Use this for initialization
	void Start ()
	{
		if (null == GetComponent<AudioSource> ()) {
			gameObject.AddComponent<AudioSource> ();
		}
		GetComponent<AudioSource> ().clip = fireWorkAudio;
		// The first burst comes 2 to 5 seconds after Start; after that, each gap is drawn between
		// timeVec.x and timeVec.y, so the default (1, 1) gives one burst every second.
		mDuration = Time.time + Random.Range (2.0f, 5.0f);
		GetComponent<AudioSource> ().volume = 0.0f;
		TurnOnAudio ();
	}

	// Update is called once per frame
	void Update ()
	{
		if (!openEffect) {
			return;
		}
		if (mDuration < Time.time) {
			mDuration = Time.time + Random.Range (timeVec.x, timeVec.y);
			GetComponent<ParticleSystem> ().Play ();
			if (null != GameMainController.SharedController && GameMainController.SharedController.MusicIsOn) {
				GetComponent<AudioSource> ().Play ();
			}
		}
	}

	public void TurnOffAudio ()
	{
		iTween.AudioTo (this.gameObject, iTween.Hash ("volume", 0, "time", 10f));
	}

	public void TurnOnAudio ()
	{
		iTween.AudioTo (this.gameObject, iTween.Hash ("volume", 0.5, "time", 13f));
	}
}
