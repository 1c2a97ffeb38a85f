// Stand-in for WeaponTrail (the Unity sword-trail effect): it keeps the trail's time settings and the time it
// was last advanced to; nothing is drawn.
using UnityEngine;

public class WeaponTrail : MonoBehaviour
{
    float mTrailTime;
    public float timeUse { get; private set; }
    public float LastTime { get; private set; }

    public void SetTime(float trailTime, float timeToTweenTo, float tweenSpeed) { mTrailTime = trailTime; timeUse = trailTime; }
    public void StartTrail(float timeToTweenTo, float fadeInTime) { timeUse = mTrailTime > 0 ? mTrailTime : timeToTweenTo; }
    public void Itterate(float itterateTime) { LastTime = itterateTime; }
    public void UpdateTrail(float currentTime, float deltaTime) { LastTime = currentTime; }
    public void ClearTrail() { LastTime = 0; }
}
