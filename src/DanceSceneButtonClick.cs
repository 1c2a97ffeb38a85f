/*
 * Scores a single tap on a dance button from the current x scale of its "ClickEffects" child and
 * sends that score through the base class's sendScore event. It then plays a rating effect and
 * destroys itself after one second. SetButtonPosition places the button, and for a button that
 * cannot be clicked it shrinks the collider and shows the "miss" sprite. Init hooks the press
 * handler. onButtonShowEnd sends a score of 0 when the button's display ends without a tap.
 * isClicked stops a button from being scored both by a tap and by the end of its display.
 */
using UnityEngine;
using System.Collections;

public class DanceSceneButtonClick : DanceSceneButton
{
    private bool isClicked = false;
 
    public GameObject mScorePerfect;
    public GameObject mScoreGood;
    public GameObject mScoreCool;
    public GameObject mScoreMiss;

	// Use this for initialization
	void Start ()
    {
       
	}
	
	// Update is called once per frame
	void Update ()
    {
	    
	}

    public void Init()
    {
        UIEventListener.Get(gameObject).onPress = OnButtonPress ;
    }

    /// <summary>
    /// Uses the button data for x and y in local space and keeps the current z. A non-clickable
    /// button gets a zero-size collider so it takes no presses, and its only score is the 0 sent
    /// from onButtonShowEnd.
    /// </summary>
    public void SetButtonPosition(RenreRia.EmbeddedAdvertising.TallenorDanceOneButtonClickData pButtonData, bool canClick)
    {
        Vector3 tVec3 = new Vector3(pButtonData.ButtonPosX, pButtonData.ButtonPosY, transform.localPosition.z);
        transform.localPosition = tVec3;

        mIsCanClick = canClick;
        if( !mIsCanClick )
        {
            gameObject.GetComponent<BoxCollider>().size = new Vector3(0f, 0f, 0f);
            UISprite tSprite = GetComponent<UISprite>();
            tSprite.spriteName = "miss";
        }
    }

    private void onButtonShowEnd()
    {
        if( !mIsCanClick )
        {
            mOnceScore = 0;
            sendOnceScore(mOnceScore);
            Destroy(this.gameObject);
        }
        else
        {
            // ShowClickEffects sets isClicked as soon as a tap is scored, so an already tapped
            // button sends no second score here. Otherwise a 0 score is sent, presses are blocked
            // and the miss effect plays.
            if (!isClicked)
            {
                isClicked = true;               
                mOnceScore = 0;
                sendOnceScore(mOnceScore);

                gameObject.GetComponent<BoxCollider>().size = new Vector3(0f, 0f, 0f);

                StartCoroutine(ShowMissEffect());
            }
        }
    }


    IEnumerator ShowMissEffect()
    {
        UISprite[] tSprites = transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite tSprite in tSprites)
        {
            tSprite.spriteName = string.Empty;
        }

        mScoreMiss.SetActive(true);
        mScoreMiss.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");

        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }

    /// <summary>
    /// 按下事件
    /// </summary>
    /// <param name="pObj">按下的obj对象</param>
    /// <param name="pPressed">按下或者鼠标离开的bool</param>
    private void OnButtonPress(GameObject pObj, bool pPressed)
    {
        if (!mIsCanClick)
        {
            return;
        }

        if (pObj != gameObject || !pPressed)
        {
            return;
        }

        if (isClicked)
        {
            return;
        }

        // A zero-size collider stops further presses while the effect plays.
        gameObject.GetComponent<BoxCollider>().size = new Vector3(0f, 0f, 0f);

        GameObject tClickObj =  transform.Find("ClickEffects").gameObject;

        // The branches are ordered so the middle of the scale range scores highest. For example,
        // 1.2 gives 10, 0.8 gives 30, 0.5 gives 50, 0.25 gives 30 and 0.1 gives 10, and only a
        // negative scale gives 0. A scale of exactly 0.3 fails the > 0.3 test and scores 30.
        if(tClickObj.transform.localScale.x >= 1f)
        {
            mOnceScore = 10;

        }else if(tClickObj.transform.localScale.x >= 0.7f)
        {
            mOnceScore = 30;

        }else if(tClickObj.transform.localScale.x > 0.3f)
        {
            mOnceScore = 50;

        }else if(tClickObj.transform.localScale.x >= 0.2f)
        {
            mOnceScore = 30;

        }else if(tClickObj.transform.localScale.x >= 0f)
        {
            mOnceScore = 10;

        }else
        {
            mOnceScore = 0;
        }

        sendOnceScore(mOnceScore);

        StartCoroutine(ShowClickEffects());
        
    }

    IEnumerator ShowClickEffects()
    {
        isClicked = true;

        UISprite[] tSprites = transform.GetComponentsInChildren<UISprite>();
        foreach (UISprite tSprite in tSprites)
        {
            tSprite.spriteName = string.Empty;
        }

        if (mOnceScore == 50)
        {
            mScorePerfect.SetActive(true);
            mScorePerfect.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
        }
        else if (mOnceScore == 30)
        {
            mScoreCool.SetActive(true);
            mScoreCool.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");          
        }
        else if (mOnceScore == 10)
        {
            mScoreGood.SetActive(true);
            mScoreGood.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
        }
        else
        {
            mScoreMiss.SetActive(true);
            mScoreMiss.GetComponent<Animation>().Play("Dance_UI_Cool_Effect");
        }
        

        ParticleSystem[] tParticles =  transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem tPart in tParticles)
        {
            tPart.Play();
        }

        // Waits one second so the rating effect and particles can play before the object is
        // destroyed.
        yield return new WaitForSeconds(1f);

        isClicked = false;
        Destroy(gameObject);
    }
}
