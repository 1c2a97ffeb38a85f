/*
 * Keeps three Inspector-assigned scene objects and switches on whichever object a caller passes
 * in.
 */
using UnityEngine;

public class DanceShowPopelTalk : MonoBehaviour
{
    public GameObject mGoodTalk;
    public GameObject mAwesomeTalk;
    public GameObject mPerfectTalk;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Works on any object passed, not only the three fields, and never hides the others.
    /// </summary>
    public void setTalkActive(GameObject pObj)
    {
        pObj.SetActive(true);
    }
}
