/*
 * Immutable description of a sound: a resource name, a delay defaulting to zero and an optional
 * clip type, all set only by a constructor.
 */
using UnityEngine;

public class GameSceneSimpleAudioData {

    public GameSceneSimpleAudioData(string pTargetAudioName, float pTargetAudioDelay=0.0f) {
        targetAudioName = pTargetAudioName;
        targetAudioDelay = pTargetAudioDelay;
    }

    public GameSceneSimpleAudioData(GameAudioClipType pTargetAudioType, string pTargetAudioName, float pTargetAudioDelay = 0.0f) {
        targetAudioType = pTargetAudioType;
        targetAudioName = pTargetAudioName;
        targetAudioDelay = pTargetAudioDelay;
    }

    private string targetAudioName;
    public string TargetAudioName {
        get { return targetAudioName; }
    }

    private float targetAudioDelay;
    public float TargetAudioDelay {
        get { return targetAudioDelay; }
    }

    /// <summary>
    /// Left at the enum's default when the two-argument constructor is used.
    /// </summary>
    GameAudioClipType targetAudioType;
    public GameAudioClipType TargetAudioType {
        get { return targetAudioType; }
    }
}
