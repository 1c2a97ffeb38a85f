/*
 * Once, at Start, sets the playback speed of the Animation component's default clip to mSpeed.
 */
using UnityEngine;

public class ChangeAniSpeed : MonoBehaviour
{
    public float mSpeed = 1f;

    private void Start()
    {
        GetComponent<Animation>()[GetComponent<Animation>().clip.name].speed = mSpeed;
    }

    private void Update()
    {
    }
}
