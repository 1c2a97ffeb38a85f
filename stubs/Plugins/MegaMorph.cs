// Stand-in for MegaFiers' MegaMorph (the Unity mesh-morph plugin): it holds a percent per morph channel and
// deforms nothing.
using System.Collections.Generic;
using UnityEngine;

public class MegaMorph : MonoBehaviour
{
    readonly Dictionary<int, float> mPercents = new Dictionary<int, float>();
    public void SetPercent(int channel, float percent) => mPercents[channel] = percent;
    public float GetPercent(int channel) => mPercents.TryGetValue(channel, out float p) ? p : 0;
}
