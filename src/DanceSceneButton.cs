using UnityEngine;
using System;

public class DanceSceneButton : MonoBehaviour
{
    protected int mOnceScore = 0;

    /// <summary>
    /// Receives the tap score and whether the button could be tapped.
    /// </summary>
    public static event Action<int, bool> sendScore;

    protected bool  mIsCanClick;
	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	    
	}

    protected void sendOnceScore(int pOnceScore)
    {
        if(sendScore != null)
        {
            sendScore(pOnceScore, mIsCanClick);
        }
    }
}
