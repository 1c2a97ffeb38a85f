/*
 * Immutable pair of an animation name and an optional audio name, both set only by the
 * constructor; the audio name defaults to an empty string.
 */
using UnityEngine;

public class GameSceneSimpleAnimData {

    public GameSceneSimpleAnimData(string pTargetAnimName, string pTargetAudionName = "") {
        targetAnimName = pTargetAnimName;
        targetAudioName = pTargetAudionName;
    }
    
    private string targetAnimName;
    public string TargetAnimName {
        get { return targetAnimName; }
    }

    private string targetAudioName;
    public string TargetAudionName {
        get { return targetAudioName; }
    }

}
