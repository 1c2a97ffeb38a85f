/*
 * Spins its object around the world origin every frame and advances a WeaponTrail in small fixed
 * sub-steps, so the trail stays smooth at uneven frame rates. Start finds and starts the trail
 * when none is assigned. Update steps the trail in 0.003-second increments across the frame's
 * clamped time, then updates it for the current time.
 */
using UnityEngine;

public class GameObjectTrailController : MonoBehaviour
{
    public WeaponTrail targetWeaponTrail;

    /// <summary>
    /// Replaced on every Update by Time.deltaTime clamped to 0..0.066, so the inspector value does
    /// not survive the first frame.
    /// </summary>
    public  float mDeltaTime = 0.033f;

    public float roatateSpeed = 5;


    private Vector3 mRecordPos;
    private float mTempTime;
    // Use this for initialization
    void Start()
    {
        if (targetWeaponTrail == null)
        {
            targetWeaponTrail = transform.GetComponent<WeaponTrail>();
            targetWeaponTrail.SetTime(2.1f, 0.2f, 1);
            targetWeaponTrail.StartTrail(0.2f, 1);
        }
        mRecordPos = targetWeaponTrail.transform.position;

    }

    void Update()
    {

        // Turns roatateSpeed degrees per frame, not per second, about the downward axis through
        // the world origin.
        this.transform.RotateAround(Vector3.zero, Vector3.down, roatateSpeed);
        float deltaValue = Vector3.SqrMagnitude(targetWeaponTrail.transform.position - mRecordPos);
        mRecordPos = targetWeaponTrail.transform.position;
        mDeltaTime = Mathf.Clamp(Time.deltaTime, 0f, 0.066f);
       
        if (mDeltaTime > 0f)
        {
            //用这个是为了不断地插值，可以让运行流程完整
            while (mTempTime < mDeltaTime)
            {
                mTempTime += 0.003f;
                if (targetWeaponTrail.timeUse > 0)
                {
                   
                    targetWeaponTrail.Itterate(Time.time - mDeltaTime + mTempTime);

                }
                else
                {
                    targetWeaponTrail.ClearTrail();

                }
            }
            mTempTime -= mDeltaTime;
        }

        if (targetWeaponTrail.timeUse > 0)
        {
           
            targetWeaponTrail.UpdateTrail(Time.time, mDeltaTime);
        }
    }
}
