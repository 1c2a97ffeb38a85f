/*
 * Keeps one pet alive across scene loads. The first instance to wake becomes the shared one and
 * survives loads, and any later instance removes only its own component. The controller owns a
 * root object under the scene content root. It swaps the pet model inside that root by loading a
 * per-type prefab from Resources and sizes a capsule collider for each type. It then dresses the
 * pet in a coroutine that waits for the dress controller before starting idle animations and
 * placing the shadow. Tables built in InitBasicData supply each pet type's resource path, basic
 * dress items, promotion name, store page URL and sprite name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;

public class GamePetController : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake and read through ShareController.
    /// </summary>
    private static GamePetController gamePetController;
    private TallenorPetDressController mPetDressController = null;
    private CapsuleCollider mRootCollider = null; //只为移动判断做碰撞体
    private Transform mCurPetTrans;  //基础 Transform
    private AudioSource mCurAudioSource;

    private Dictionary<PetType, string> dicPetResourcePath;
    private Dictionary<PetType, Dictionary<string, string>> dicPetBasicDress;
    private Dictionary<PetType, string> dicPetPromoOffName = null;
    private bool mIsPetHaveInit = false; //宠物是否已经初始化过
    private bool mIsPetInitFinished = false; //宠物是否已经初始化完毕，用于加载读条
    public static GamePetController ShareController
    {
        get
        {
            return gamePetController;
        }
    }

    private Transform mCurPetRootTrans;  //开辟宠物外层容器

    void Awake()
    {
        // A second controller destroys only this component, not its GameObject, and skips building
        // the tables, so the first instance keeps serving ShareController.
        if (gamePetController != null)
        {
            Destroy(this);
            return;
        }
        gamePetController = this;
        DontDestroyOnLoad(gameObject); //过场景不释放
        InitBasicData();
    }

    /// <summary>
    /// Starts as Puppy, so Start builds an undressed puppy model.
    /// </summary>
    private PetType mCurPetType = PetType.Puppy;
    // Use this for initialization
    void Start()
    {
        // The dress controller is fetched only here. This means an InitPetBoneData call that
        // dresses the pet needs Start to have run first.
        mPetDressController = TallenorPetDressController.SharedController;
        //大的宠物容器
        if (mCurPetRootTrans == null)
        {
            GameObject gogo = new GameObject("PetParentRoot");
            mCurPetRootTrans = gogo.transform;
            mCurPetRootTrans.parent = GameObject.FindWithTag("Scene_Content_Root").transform;
            mCurPetRootTrans.localPosition = Vector3.zero;
            mCurPetRootTrans.localEulerAngles = Vector3.zero;
            mCurPetRootTrans.localScale = Vector3.one;
        }


        // Loads the default model without dressing it. Dressing happens only on a later
        // InitPetBoneData call with pIsInitDress true.
        InitPetBoneData(mCurPetType, false);
    }

    public Transform CurPetTrans
    {
        get
        {
            return mCurPetTrans;
        }
    }

    public float curAudioSourceVolume
    {
        set
        {
            // Looks up the AudioSource under the root on every set, so a newly swapped pet's
            // source is found. The value is clamped to 0..1, so 1.5 becomes 1, and nothing changes
            // when no source exists.
            mCurAudioSource = CurPetRootTrans.GetComponentInChildren<AudioSource>();
            float volume = Mathf.Clamp(value, 0f, 1f);
            if (mCurAudioSource != null)
                mCurAudioSource.volume = volume;
        }
    }

    public Transform CurPetRootTrans
    {
        get
        {
            return mCurPetRootTrans;
        }
    }

    public PetType CurPetType
    {
        get
        {
            return mCurPetType;
        }
    }
    private Dictionary<PetType, string> dicPetSpriteName;


    /// <summary>
    /// 初始化一些共獸assetbundle以及路徑
    /// </summary>
    private void InitBasicData()
    {

        // InitPetBoneData rejects any pet type without an entry here; all four types have one.
        dicPetResourcePath = new Dictionary<PetType, string>();
       
        dicPetResourcePath.Add(PetType.Pony, "PetHouse/pony");
        dicPetResourcePath.Add(PetType.Puppy, "PetHouse/puppy");
        dicPetResourcePath.Add(PetType.Kitty, "PetHouse/kitty");
        dicPetResourcePath.Add(PetType.Bunny, "PetHouse/bunny");

        // For each pet type, maps keys to default item names. The whole map is passed to
        // PrepareDesignStyleItems when that pet is dressed.
        dicPetBasicDress = new Dictionary<PetType, Dictionary<string, string>>();

        var basicDress = new Dictionary<string, string>();
        basicDress.Add("pony_body", "basic_pony_body");
        basicDress.Add("pony_horn", "basic_pony_horn");
        basicDress.Add("pony_eyecolor", "basic_pony_eyecolor");
        basicDress.Add("pony_eyelash", "basic_pony_eyelash");
        basicDress.Add("pony_tail", "basic_pony_tail");
        basicDress.Add("pony_basichair", "basic_pony_hair");
        dicPetBasicDress.Add(PetType.Pony, basicDress);

        basicDress = new Dictionary<string, string>();
        basicDress.Add("bunny_body", "basic_bunny_body");
        basicDress.Add("bunny_ear", "basic_bunny_ear");
        basicDress.Add("bunny_tail", "basic_bunny_tail");
        dicPetBasicDress.Add(PetType.Bunny, basicDress);

        basicDress = new Dictionary<string, string>();
        basicDress.Add("puppy_body", "basic_puppy_body");
        basicDress.Add("puppy_ear", "basic_puppy_ear");
        basicDress.Add("puppy_tail", "basic_puppy_tail");
        dicPetBasicDress.Add(PetType.Puppy, basicDress);

        basicDress = new Dictionary<string, string>();
        basicDress.Add("kitty_body", "basic_kitty_body");
        basicDress.Add("kitty_ear", "basic_kitty_ear");
        basicDress.Add("kitty_tail", "basic_kitty_tail");
        dicPetBasicDress.Add(PetType.Kitty, basicDress);

        //宠物购买 识别数组
        dicPetPromoOffName = new Dictionary<PetType, string>();
        dicPetPromoOffName.Add(PetType.Pony, "tallenor_pony");
        dicPetPromoOffName.Add(PetType.Puppy, "tallenor_puppy");
        dicPetPromoOffName.Add(PetType.Kitty, "tallenor_kitty");
        dicPetPromoOffName.Add(PetType.Bunny, "tallenor_bunny");

        dicAppUrls = new Dictionary<PetType, string>();
        string url = string.Empty;
        url = "https://play.google.com/store/apps/details?id=com.cocoplay.cocopony";
        dicAppUrls.Add(PetType.Pony, url);
        url = "https://play.google.com/store/apps/details?id=com.cocoplay.cocobunny";
        dicAppUrls.Add(PetType.Bunny, url);
        url = "https://play.google.com/store/apps/details?id=com.cocoplay.cocopuppy";
        dicAppUrls.Add(PetType.Puppy, url);
        url = "https://play.google.com/store/apps/details?id=com.cocoplay.cocokitty";
        dicAppUrls.Add(PetType.Kitty, url);
        // Holds the per-pet animation data that PlayAnimationByType reads.
        mData = GameData.SharedData;


        dicPetSpriteName = new Dictionary<PetType, string>();
        dicPetSpriteName.Add(PetType.Pony, "horse_x");
        dicPetSpriteName.Add(PetType.Bunny, "rabbit_x");
        dicPetSpriteName.Add(PetType.Kitty, "Kitty_x");
        dicPetSpriteName.Add(PetType.Puppy, "bella_x");
    }
    public bool mIsSuitDress { get; set; }
    public bool IsPetInitFinished
    {
        get
        {
            return mIsPetInitFinished;
        }
    }
    /// <summary>
    /// 针对不同的宠物 读取不同的预制件资源
    /// </summary>
    public void InitPetBoneData(PetType pTargetPetType, bool pIsInitDress = true)
    {
        // An unknown type returns before anything is destroyed, so the current model and
        // mCurPetType stay unchanged.
        if (!dicPetResourcePath.ContainsKey(pTargetPetType))
            return;

        //删除当前宠物
        if (mCurPetTrans != null)
            Destroy(mCurPetTrans.gameObject);

        var boneObj = Resources.Load(dicPetResourcePath[pTargetPetType], typeof(GameObject)) as GameObject;
        if (boneObj == null)
            return;

        mCurPetRootTrans.gameObject.SetActive(true);
        mCurPetTrans = Instantiate(boneObj).transform;
        
        // Instantiate appends "(Clone)" to the name. Cutting at the last "(" restores the prefab
        // name, so "puppy(Clone)" becomes "puppy", which the dress controller then receives as the
        // character name.
        int nameLastIndex = mCurPetTrans.name.LastIndexOf("(");
        mCurPetTrans.name = mCurPetTrans.name.Substring(0, nameLastIndex);
        mCurPetTrans.parent = mCurPetRootTrans;
        mCurPetTrans.localPosition = Vector3.zero;
        mCurPetType = pTargetPetType;
        // The collider size and standing pose are reset for the new type before the optional
        // dressing step, so they apply even when pIsInitDress is false.
        SetPetCapsuleCollider();
        mIsStand = true;

        if (!pIsInitDress)
            return;

        // Cleared here and set again only at the end of InitPetBasicDressData, so a loading bar
        // can wait on IsPetInitFinished. A load without dressing leaves the previous value in
        // place.
        mIsPetInitFinished = false;

        mPetDressController.SetDressCharacter(mCurPetTrans, mCurPetTrans.name);
        StartCoroutine(InitPetBasicDressData());
        
    }
    
    private IEnumerator InitPetBasicDressData()
    {
        Dictionary<string, string> pTargetPetBasicDress;
        if (dicPetBasicDress.TryGetValue(mCurPetType, out pTargetPetBasicDress))
        {

            mPetDressController.PrepareDesignStyleItems(pTargetPetBasicDress);
            // Polls once per end of frame until every prepared item is ready, then applies them
            // all in one update.
            while (!mPetDressController.AllWillAddedStyleItemsIsReady)
            {
                yield return new WaitForEndOfFrame();
            }
            mPetDressController.UpdateStyleItems(true, false, false);
        }
        // The idle animation player is assigned only after dressing, so PlayAnimationByType does
        // nothing for a pet until this coroutine reaches this point.
        mCharacterAnimPlayer = mCurPetTrans.GetComponent<TallenorRoleIdleAnimationPlayer>();
        PlayAnimationByType();

        // The shadow defaults to half scale at the model origin. Pony uses 0.8 and follows a spine
        // bone, Puppy and Kitty follow their pelvis bones, and Bunny keeps the defaults with no
        // following bone set here.
        var petShadow = mCurPetTrans.gameObject.GetComponentInChildren<TallenorSceneObjectShadow>();
        if (petShadow != null)
        {
            Debug.LogWarning(mCurPetType);
            petShadow.transform.localPosition = Vector3.zero;
            petShadow.transform.localScale = Vector3.one * 0.5f;
            petShadow.targetScale = Vector3.one * 0.5f;
            petShadow.ShadowPositionY = -0.0001f;
            switch (mCurPetType)
            {
                case PetType.Pony:
                    petShadow.targetScale = Vector3.one * 0.8f;
                    petShadow.transform.localScale =  Vector3.one * 0.8f;
                    petShadow.followingRootTrans = mCurPetTrans.Find("Horse001Pelvis/Horse001Spine1");
                    break;
                case PetType.Puppy:
                    petShadow.followingRootTrans = mCurPetTrans.Find("puppy/puppy Pelvis");
                    break;
                case PetType.Kitty:
                    petShadow.followingRootTrans = mCurPetTrans.Find("Bip001/Bip001 Pelvis");
                    break;
            }
        }
        // Only the first dressed pet is hidden after setup. Later swaps stay visible because
        // InitPetBoneData reactivates the root.
        if (!mIsPetHaveInit)
        {
            SetPetActive(false);
            mIsPetHaveInit = true;
        }

        mIsPetInitFinished = true;
    }

    /// <summary>
    /// pIsHide true shows the pet and false hides it. Hiding also resets both the root and the
    /// model to identity local transforms.
    /// </summary>
    public void SetPetActive(bool pIsHide)
    {
        if (mCurPetRootTrans != null)
        {
            mCurPetRootTrans.gameObject.SetActive(pIsHide);
        }
        if (mCurPetTrans != null)
        {
            mCurPetTrans.gameObject.SetActive(pIsHide);
        }
        if (!pIsHide)
        {
            mCurPetRootTrans.localScale = Vector3.one;
            mCurPetRootTrans.localPosition = Vector3.zero;
            mCurPetRootTrans.localEulerAngles = Vector3.zero;
            mCurPetTrans.localScale = Vector3.one;
            mCurPetTrans.localPosition = Vector3.zero;
            mCurPetTrans.localEulerAngles = Vector3.zero;
        }
    }
    //用于切场景时复原达哥
    public void ResumePetBasicDressData(string pSuitName,bool pIsResume = false)
    {
        // Does nothing without a model or a suit name. For Pony, a pony suit or pony hair item
        // hides the basic hair unless pIsResume is set; any other name, or resuming, shows it
        // through SetPetBasicDressStatus.
        if (mCurPetTrans == null)
            return;

        if (string.IsNullOrEmpty(pSuitName))
            return;
        switch (mCurPetType)
        {
            case PetType.Pony:
                if (pSuitName.Contains("pony_suit") || pSuitName.Contains("pony_hair"))
                {
                    if (!pIsResume)
                        SetPetBasicDressStatus(false);
                    else
                        SetPetBasicDressStatus(true);
                }
                else
                    SetPetBasicDressStatus(true);
                break;
            case PetType.Puppy:
                Transform pointTrans = mCurPetTrans.Find("asset_puppy_ear");
                Transform tailTrans = mCurPetTrans.Find("asset_puppy_tail");
                // Puppy suits hide the basic ear and tail unless resuming, but names containing
                // "_004" keep the tail: "puppy_suit_004" hides only the ear. Kitty has no case, so
                // nothing changes for it.
                if (pSuitName.Contains("puppy_suit") && !pIsResume)
                {
                    pointTrans.gameObject.SetActive(false);
                    tailTrans.gameObject.SetActive(false);
                    if (pSuitName.Contains("_004"))
                        tailTrans.gameObject.SetActive(true);
                }
                else
                {
                    pointTrans.gameObject.SetActive(true);
                    tailTrans.gameObject.SetActive(true);
                }
                break;
            case PetType.Bunny:
                Transform earTrans = mCurPetTrans.Find("asset_bunny_ear");
                Transform bunnytailTrans = mCurPetTrans.Find("asset_bunny_tail");
                if (pSuitName.Contains("bunny_suit") && !pIsResume)
                {
                    earTrans.gameObject.SetActive(false);
                    bunnytailTrans.gameObject.SetActive(false);
                }
                else
                {
                    earTrans.gameObject.SetActive(true);
                    bunnytailTrans.gameObject.SetActive(true);
                }
                break;
        }
    }


    /// <summary>
    /// Only Pony is handled. With pIsHide false the count stays 0 and the basic hair object is
    /// deactivated. With true, it is activated only when no child name contains the hair item text.
    /// </summary>
    public void SetPetBasicDressStatus(bool pIsHide)
    {
        switch (mCurPetType)
        {
            case PetType.Pony:
                int hairItemCount = 0;
                if (pIsHide)
                {
                    var trans = mCurPetTrans.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < trans.Length; i++)
                    {                     
                        if (trans[i].name.Contains("asset_pony_hair_001_item"))
                            hairItemCount++;
                    }
                }
                Debug.LogWarning("pNum " + hairItemCount);
                if (hairItemCount < 1)//如果有替换马尾，则隐藏basicHair
                {
                    Transform basicHair = mCurPetTrans.Find("asset_pony_hair_001_item_009");
                    basicHair.gameObject.SetActive(pIsHide);
                }
                break;
        }
    }

    private Dictionary<PetType, string> dicAppUrls;
    public string GetTargetPetAppUrl(PetType pTargetPetType)
    {
        string url = string.Empty;
        // When the type is missing, TryGetValue resets url to null, so unknown types return null
        // rather than the empty string.
        if (dicAppUrls.TryGetValue(pTargetPetType, out url))
            return url;
        return url;
    }

    public string GetTargetPetSpriteName(PetType pTargetPetType)
    {
        string spriteName = string.Empty;
        // When the type is missing, TryGetValue resets spriteName to null, so unknown types return
        // null rather than the empty string.
        if (dicPetSpriteName.TryGetValue(pTargetPetType, out spriteName))
            return spriteName;
        return spriteName;
    }
    /// <summary>
    /// 设置宠物碰撞体的大小
    /// </summary>
    private void SetPetCapsuleCollider()
    {
        // The collider is added to the root once and resized on every swap. For example, Pony gets
        // a capsule centred 0.22 up, with radius 0.14 and height 0.45.
        if (mRootCollider == null)
            mRootCollider = mCurPetRootTrans.gameObject.AddComponent<CapsuleCollider>();
        switch (mCurPetType)
        {
            case PetType.Pony:
                mRootCollider.center = Vector3.up * 0.22f;
                mRootCollider.radius = 0.14f;
                mRootCollider.height = 0.45f;
                break;
            case PetType.Puppy:
                mRootCollider.center = Vector3.up * 0.1f;
                mRootCollider.radius = 0.1f;
                mRootCollider.height = 0.2f;
                break;
            case PetType.Bunny:
                mRootCollider.center = Vector3.up * 0.1f;
                mRootCollider.radius = 0.06f;
                mRootCollider.height = 0.2f;
                break;
            case PetType.Kitty:
                mRootCollider.center = Vector3.up * 0.1f;
                mRootCollider.radius = 0.08f;
                mRootCollider.height = 0.2f;
                break;
        }
    }
  
    /// <summary>
    /// Searches the whole scene by bone name, not just this pet. Bunny and Kitty share "Bip001
    /// Head", so with several matches any one may be returned, and null comes back when there is
    /// none.
    /// </summary>
    public Transform GetPetHeadTrans()
    {
        GameObject head = null;
        switch (mCurPetType)
        {
            case PetType.Pony:
                head = GameObject.Find("Horse001Neck4");
                break;
            case PetType.Puppy:
                head = GameObject.Find("puppy Head");
                break;
            case PetType.Bunny:
                head = GameObject.Find("Bip001 Head");
                break;
            case PetType.Kitty:
                head = GameObject.Find("Bip001 Head");
                break;
        }
        if (head != null)
        {
            return head.transform;
        }
        else
        {
            return null;
        }
    }

    private GameAnimPlayerController mAnimPlayerController = null;
    public GameAnimPlayerController AnimPlayerController
    {
        get
        {
            return mAnimPlayerController;
        }
    }
    private TallenorRoleIdleAnimationPlayer mCharacterAnimPlayer = null;
    public TallenorRoleIdleAnimationPlayer CharacterAnimPlayer
    {
        get
        {
            return mCharacterAnimPlayer;
        }
    }
    private GameData mData;
    private bool mNeedPlayAnim = false;
    private bool mIsStand = true;
    //重置 随机播放动画
    public void PlayAnimationByType(bool pIsSpecial = true)
    {
        // Returns early when the model is inactive or InitPetBasicDressData has not yet assigned
        // the player. Puppy and Kitty pick stand or seat data from mIsStand, which InitPetBoneData
        // resets to true; only those two set mNeedPlayAnim.
        if (!mCurPetTrans.gameObject.activeSelf)
            return;
        if (mCharacterAnimPlayer == null)
            return;

        mNeedPlayAnim = false;
        switch (mCurPetType)
        {
            case PetType.Pony:
                mCharacterAnimPlayer.UpdateAnimationDatas(mData.PonyDressPoseAnimPlayerData, true, pIsSpecial);
                break;
            case PetType.Puppy:
                mNeedPlayAnim = true;
                if (mIsStand)
                    mCharacterAnimPlayer.UpdateAnimationDatas(mData.PuppyStandDressPoseAnimPlayerData, true, pIsSpecial);
                else
                    mCharacterAnimPlayer.UpdateAnimationDatas(mData.PuppySeatDressPoseAnimPlayerData, true, pIsSpecial);
                break;
            case PetType.Bunny:
                mCharacterAnimPlayer.UpdateAnimationDatas(mData.BunnyDressPoseAnimPlayerData, true, pIsSpecial);
                break;
            case PetType.Kitty:
                mNeedPlayAnim = true;
                if (mIsStand)
                    mCharacterAnimPlayer.UpdateAnimationDatas(mData.KittyStandDressPoseAnimPlayerData, true, pIsSpecial);
                else
                    mCharacterAnimPlayer.UpdateAnimationDatas(mData.KittySeatDressPoseAnimPlayerData, true, pIsSpecial);
                break;
        }
    }

    void Update()
    {
        if (!mNeedPlayAnim)
            return;

        if (mCharacterAnimPlayer == null)
        {
            return;
        }
        
    }

    public string GetPetPromoOfferName(PetType pPetType)
    {
        // Unknown types return the empty string here, unlike the URL and sprite lookups, which
        // return null.
        if (dicPetPromoOffName.ContainsKey(pPetType))
            return dicPetPromoOffName[pPetType];
		
        return string.Empty;
    }

}
