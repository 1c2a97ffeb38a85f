/*
 * Builds a group of up to five dress color buttons for one icon, using two JSON files read from
 * streaming assets at startup. One file is a per-icon config whose colorLock string lists color
 * keys with lock flags; the other maps each color key to a sprite name and an RGBA color. One
 * instance lives across scenes and is reached through ShareController. Callers set the icon with
 * SetTargetData or CurIconName, then call Create with a parent transform. Create replaces any
 * earlier buttons, fills each new GameDressColorButton and scales the parent in, while
 * HideColorBtn scales it out. Create also subscribes once to the store event so that a successful
 * purchase sets isLocked on every current button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System.IO;
using RenreRia.GlobalCommon;
public class GameIconColorButtonController : MonoBehaviour
{
    // The shared controller.
    static GameIconColorButtonController gameIconColorBtnController;
    private static string colorMappingName = "color_mapping.json";
    /// <summary>
    /// Both JSON roots stay null until PrepareJsonFile has read their files, and Create refuses to
    /// build buttons while either is null.
    /// </summary>
    JsonData colorMapping;
    private static string colorBtnConfigName = "dress_color_config.json";
    JsonData colorBtnConfig;

    private static string colorConfigKey = "colorLock";
    private static string colorMapingKeyTexture = "texture";
    private static string colorMapingKeyColor = "color";

    /// <summary>
    /// Holds the GameObject of each created button's GameDressColorButton component. Create
    /// destroys these and nulls the entries but does not remove them, so the loops that read this
    /// list skip null entries.
    /// </summary>
    private List<GameObject> IconColorBtns;
    /// <summary>
    /// Local positions under the parent, indexed by the button's place in the colorLock list.
    /// </summary>
    Vector3[] colorButtonPos;

    public static GameIconColorButtonController ShareController {
        get {
            return gameIconColorBtnController;
        }
    }


    private bool targetIsPerson{get;set;}

    IconColorBtnsDataModel mCurColorBtnDatas;
    Transform mColorButtonParent;

    public GameObject unLockDressEffectPrefab;


    public GameObject IconColorBtnPerfab;
    RenreRia.DressOrganization.TallenorDressIconCategoryItemData targetItemData;

    string mCurIconName;
    public string CurIconName {
        get {
            return mCurIconName;
        }
        set {
            mCurIconName = value;
        }
    }

    /// <summary>
    /// True once Create has added OnStoreFinishedEvent to the store event. This keeps Create from
    /// subscribing twice and tells OnDestroy whether there is anything to remove.
    /// </summary>
    bool mIsTracked;

    public System.Action OnColorButtonClicked;

    void Awake ()
    {
        // Ensure that only one controller's instance is existent.
        if(gameIconColorBtnController != null ) {
            // Only this component is destroyed, not its GameObject, and the later copy never
            // subscribes to the store.
            Destroy(this);
            return;
        }
        gameIconColorBtnController = this;
        // Keeps the loaded JSON and the store subscription across scene loads.
        DontDestroyOnLoad(gameObject);

        IconColorBtns = new List<GameObject>();
        colorButtonPos = new[]{
										new Vector3 (12,174,0),
										new Vector3(-4,87,0),
										new Vector3(-10,0,0),
										new Vector3(-1,-85,0),
										new Vector3(15,-172,0)
        };
        // Runs asynchronously, so a Create call made before both files are read logs a warning and
        // does nothing.
        StartCoroutine(PrepareJsonFile());
    }

    void OnDestroy() {
        // The store event is only subscribed in Create, so an instance that never ran Create has
        // nothing to unsubscribe.
        if(mIsTracked) {
            GameStoreController storeController = GameStoreController.SharedController;
            storeController.onStoreEvent -= OnStoreFinishedEvent;
        }
    }

    //-------------------------ShowAnHide-------------------------
    public void ShowColorBtn() {
        if(mColorButtonParent == null) {
            return;
        }
        // Starts near zero scale so the ease-out-back tween grows the buttons to full size in 0.3
        // seconds, with a slight overshoot.
        mColorButtonParent.localScale = Vector3.one * 0.001f;
        iTween.ScaleTo(mColorButtonParent.gameObject, iTween.Hash("scale",Vector3.one,"time",0.3f,"easetype",iTween.EaseType.easeOutBack));
    }

    public void HideColorBtn(Transform pColorButtonParent = null) {
        // A non-null argument replaces the remembered parent, so the buttons can be hidden before
        // Create has ever set one.
        if(pColorButtonParent != null) {
            mColorButtonParent = pColorButtonParent;
        }
        if(mColorButtonParent == null) {
            return;
        }
        iTween.ScaleTo(mColorButtonParent.gameObject, iTween.Hash("scale",Vector3.one * 0.001f,"time",0.3f,"easetype",iTween.EaseType.easeInBack));
        Distory();
    }
    //-------------------------ShowAnHide-------------------------

    /// <summary>
    ///     Create the color buttons.
    /// </summary>
    /// <param name="pBtnsParentTrans">
    ///     Parent transition,which will be added and 
    ///     located to the parent position.
    /// </param>
    /// <param name="pFoceUnLock"> when pFoceUnLock is true, locked buttons will be force unlocked</param>
    public void Create(Transform pBtnsParentTrans,bool pFoceUnLock = false) {
        // Subscribes before the data checks, so even a Create call that returns early leaves the
        // store listener in place.
        if(!mIsTracked) {
            mIsTracked = true;
            GameStoreController storeController = GameStoreController.SharedController;
            storeController.onStoreEvent += OnStoreFinishedEvent;
        }

        if(colorMapping == null) {
            Debug.LogWarning("colorMapping is null");
            return;
        }
        if(colorBtnConfig == null) {
            Debug.LogWarning("colorBtnConfig is null");
            return;
        }

        if(pBtnsParentTrans == null) {
            Debug.LogWarning("pBtnsParentTrans is null");
            return;
        }

        // SetTargetData or the CurIconName setter must run first, because this name is the
        // top-level key into dress_color_config.json.
        if(string.IsNullOrEmpty(mCurIconName)) {
            Debug.LogWarning("mCurIconName is null ");
            return;
        }
        if(IconColorBtns != null && IconColorBtns.Count > 0) {
            for(int i = 0;i < IconColorBtns.Count; i++) {
                Destroy(IconColorBtns[i]);
                IconColorBtns[i] = null;
            }
        }

        // Looks the icon up by its name, for example "hat01" reads the "hat01" object and then its
        // colorLock value.
        JsonData tColorBtnConfig = GetDesigncolorBtnConfig(mCurIconName);
        if(tColorBtnConfig == null) {
            Debug.LogWarning(mCurIconName + " can't found in " + colorBtnConfigName);
            return;
        }
        if(!tColorBtnConfig.Contains(colorConfigKey)) {
            Debug.LogWarning(colorConfigKey + " can't found in " + colorBtnConfigName);
            return;
        }

        mColorButtonParent = pBtnsParentTrans;
        // Prepare data ready to show.
        JsonData tColorKeys = tColorBtnConfig[colorConfigKey];
        // colorLock is a string of groups separated by ';', each group in the form key_flag. For
        // example, "default_false;red_true" yields two buttons.
        string[] tColorGroup = tColorKeys.ToString().Split(';');
        Debug.LogWarning(tColorGroup.Length + " -- " + tColorKeys.ToString());
        // The index also selects a slot in colorButtonPos, which has five entries, so colorLock
        // may list at most five groups.
        for(int i = 0;i < tColorGroup.Length; i++) {
            // Index 1 must exist, so every group needs an underscore after its key.
            string[] tColorKeyInfo = tColorGroup[i].Split('_');
            string tColorKey = tColorKeyInfo[0];
            string tLockIsFalse = tColorKeyInfo[1];
            JsonData tColorItemMapping = GetDesignColorMapping(tColorKey);
            if(tColorItemMapping == null) {
                Debug.LogWarning(tColorKey + " can't found in " + colorMappingName);
                // Returning here leaves any buttons already added in this loop under the parent,
                // and ShowColorBtn is not reached.
                return;
            }
            if(!tColorItemMapping.Contains(colorMapingKeyTexture)) {
                Debug.LogWarning(colorMapingKeyTexture + " can't found in " + colorMappingName);
                return;
            }
            if(!tColorItemMapping.Contains(colorMapingKeyColor)) {
                Debug.LogWarning(colorMapingKeyColor + " can't found in " + colorMappingName);
                return;
            }

            string texture = tColorItemMapping[colorMapingKeyTexture].ToString();
            string color = tColorItemMapping[colorMapingKeyColor].ToString();
            string[] colorRGB = color.Split(',');
            // The mapping stores "r,g,b,a" as 0–255 values, which are scaled to 0–1. For example,
            // "255,128,0,255" becomes (1, 0.502, 0, 1). Fewer than four numbers throws.
            Color colorFormat = new Color(float.Parse(colorRGB[0]) / 255.0f,float.Parse(colorRGB[1]) / 255.0f,float.Parse(colorRGB[2]) / 255.0f,float.Parse(colorRGB[3]) / 255.0f);
            // The child is named after the icon and color key, for example "hat01_red".
            GameObject current = TallenorGlobalDefs.AddChild(pBtnsParentTrans.gameObject,mCurIconName + "_" + tColorKey,IconColorBtnPerfab);
            // The button component may sit on a nested child of the prefab, and the list keeps
            // that child rather than the prefab root.
            GameDressColorButton nowBtn = current.GetComponentInChildren<GameDressColorButton>();

            IconColorBtns.Add(nowBtn.gameObject);

            // Adjust the local position.
            nowBtn.transform.localPosition = colorButtonPos[i];

            // UI sprite name.
            nowBtn.target.spriteName = texture;
            // The normal and selected sprites are the same texture, so the button shows selection
            // by other means than a sprite change.
            nowBtn.contentData.normalSprite = texture;
            nowBtn.contentData.selectedSprite = texture;
            nowBtn.target.MakePixelPerfect();

            // Each button receives the item data and person flag that SetTargetData stored.
            nowBtn.ItemData = targetItemData;
            nowBtn.isPersonOrPet = targetIsPerson;
            nowBtn.mainColor = colorFormat;
            nowBtn.mainColorName = tColorKey;

            // The key "default" is compared case-insensitively and marks its button as initially
            // selected.
            if(tColorKey.ToLower() == "default") {
                nowBtn.Selected = true;
            }
            // Decide UI is locked or not.
            if(tLockIsFalse == "true") {
                // A "true" flag marks the button locked, and a forced Create also sets FoceUnLock
                // on it. Any other flag value only sets FoceUnLock.
                if(pFoceUnLock) {
                    nowBtn.FoceUnLock = true;
                }
                nowBtn.isLocked = true;
            } else {
                nowBtn.FoceUnLock = true;
            }
        }

        TallenorAdRewardController.SharedController.RefreshAdsEvent();

        // Plays the scale-in tween on the parent that was just filled.
        ShowColorBtn();
    }


    /// <summary>
    /// Must be called before Create, because Create reads the icon name and passes the item data
    /// and person flag to every button.
    /// </summary>
    public void SetTargetData(RenreRia.DressOrganization.TallenorDressIconCategoryItemData pTargetData,string pIconName,bool pIsPerson) {
        targetItemData = pTargetData;
        mCurIconName = pIconName;
        targetIsPerson = pIsPerson;
    }

    void Distory() {
    }

    //*********************************Prepare any data**************************************
    void ColorMappingResolve() {
        string fileName = Path.Combine(Application.streamingAssetsPath, colorMappingName);
        if(!File.Exists(fileName)) {
            Debug.LogError("Can't find :" + fileName);
            return;
        }
        StreamReader reader = new StreamReader(fileName);
        colorMapping = JsonMapper.ToObject(reader.ReadToEnd());
    }

    void ColorBtnConfigResolve() {
        string fileName = Path.Combine(Application.streamingAssetsPath, colorBtnConfigName);
        if(!File.Exists(fileName)) {
            Debug.LogError("Can't find :" + fileName);
            return;
        }
        StreamReader reader = new StreamReader(fileName);
        colorBtnConfig = JsonMapper.ToObject(reader.ReadToEnd());
    }

    /// <summary>
    /// Looks up a top-level key in the mapping and returns null when it is absent. Callers must
    /// already have checked that colorMapping is loaded.
    /// </summary>
    JsonData GetDesignColorMapping(string pColorName) {
        if(colorMapping.Contains(pColorName)) {
            return colorMapping[pColorName];
        }
        return null;
    }

    JsonData GetDesigncolorBtnConfig(string pIconName) {
        if(colorBtnConfig.Contains(pIconName)) {
            return colorBtnConfig[pIconName];
        }
        return null;
    }

    void OnStoreFinishedEvent(GameStoreController.EventState pState) {
        // Other store states are ignored. After a purchase, every surviving button gets isLocked
        // set to true.
        if(pState == GameStoreController.EventState.BuySuccessful) {
            if(IconColorBtns != null && IconColorBtns.Count > 0) {
                for(int i = 0;i < IconColorBtns.Count; i++) {
                    if(IconColorBtns[i] == null) {
                        continue;
                    }
                    GameDressColorButton tTempButton = IconColorBtns[i].GetComponent<GameDressColorButton>();
                    if(tTempButton != null) {
                        tTempButton.isLocked = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the same isLocked update as a successful purchase, on request.
    /// </summary>
    public void UpdateButtonsStatus() {
        if(IconColorBtns != null && IconColorBtns.Count > 0) {
            for(int i = 0;i < IconColorBtns.Count; i++) {
                if(IconColorBtns[i] == null) {
                    continue;
                }
                GameDressColorButton tTempButton = IconColorBtns[i].GetComponent<GameDressColorButton>();
                if(tTempButton != null) {
                    tTempButton.isLocked = true;
                }
            }
        }
    }

    /// <summary>
    /// Reads the mapping first and then the config, one after the other. Create can only succeed
    /// after both assignments are done.
    /// </summary>
    IEnumerator PrepareJsonFile() {
        string url = Path.Combine(Application.streamingAssetsPath,colorMappingName);
        // A streaming assets path that is a URL, as inside an Android package, can't be opened
        // with File, so WWW fetches it and the coroutine yields until it finishes.
        if(url.Contains("jar:file") || url.Contains("://")) {
            // Use WWW class to read related data as Android streamingfile is compressed.
            using(WWW www = new WWW(url))
            {
                yield return www;

                // On a fetch error the field stays null and only a warning is logged.
                if(!string.IsNullOrEmpty(www.error)) {
                    Debug.LogWarning("ColorMappingResolve " + www.error);
                } else {
                    colorMapping = JsonMapper.ToObject(www.text);
                }
            }
        } else if(File.Exists(url)) {
            // For a plain file path, the file is read synchronously; if it doesn't exist,
            // colorMapping stays null with no log.
            StreamReader reader = new StreamReader(url);
            colorMapping = JsonMapper.ToObject(reader.ReadToEnd());
            reader.Close();
        }

        // Resolve color button config.
        url = Path.Combine(Application.streamingAssetsPath,colorBtnConfigName);
        if(url.Contains("jar:file") || url.Contains("://")) {
            // Use WWW class to read related data as Android streamingfile is compressed.
            using(WWW www = new WWW(url))
            {
                yield return www;

                if(!string.IsNullOrEmpty(www.error)) {
                    Debug.LogWarning("ColorMappingResolve " + www.error);
                } else {
                    colorBtnConfig = JsonMapper.ToObject(www.text);
                }
            }
        } else if(File.Exists(url)) {
            StreamReader reader = new StreamReader(url);
            colorBtnConfig = JsonMapper.ToObject(reader.ReadToEnd());
            reader.Close();
        }
    }

    /// <summary>
    /// Forwards a color button click to whoever subscribed to OnColorButtonClicked, and does
    /// nothing if there are no subscribers.
    /// </summary>
    public void ProcessColorButtonClick() {
        if(OnColorButtonClicked != null) {
            OnColorButtonClicked();
        }
    }
}
