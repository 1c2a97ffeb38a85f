/*
 * A color swatch button in the dress-up UI that recolors the currently dressed item and then marks
 * itself as the only selected swatch among its siblings. Its lock state is worked out from global
 * unlock flags and a reward-unlock set keyed by this object's name. isPersonOrPet picks whether
 * the person or the pet controllers are used. UpdateLockFlag shows either a lock badge or a
 * reward-video badge depending on whether an ad is ready, and caches that choice for OnClick,
 * which either starts a reward unlock or opens the mini store. Start reads ItemData, so it must be
 * set before Start runs.
 */
using UnityEngine;
using System.Collections.Generic;
using RenreRia.DressOrganization;

public class GameDressColorButton : RenreRia.GlobalCommon.TallenorUISpriteButton
{
	/// <summary>
	/// Item data whose item name keys into the controllers' renderer maps; assigning it through
	/// ItemData drops the cached renderer.
	/// </summary>
	private TallenorDressIconCategoryItemData 	mItemData;
	private SkinnedMeshRenderer				mSkinnedMeshRenderer;
	public UISprite							selectSprite;
	public UISprite							getfreeSprite;
	public UISprite							lockSprite;
    
	public Color							mainColor;//main color for save the variable color name
	/// <summary>
	/// Key saved as the category's recorded color and compared against it in Start.
	/// </summary>
	public string                           mainColorName;
    
	public bool								isDefult;

	//buttons status
	private bool                            mIsSelected;
	/// <summary>
	/// Set only by UpdateLockFlag; OnClick relies on it to choose between the reward-video path and
	/// the store path.
	/// </summary>
	private bool 							mShowGetFree;
	private bool							mIsLocked;

    void Start()
    {
		// The recorded color for this item's category is compared by name, so when the panel is
		// built, a swatch whose mainColorName equals the saved name (for example both "Red") is
		// shown selected and its siblings are deselected.
		TallenorDressStyleCategoryItemData iCategoryItemData = mItemData as TallenorDressStyleCategoryItemData;
		string recordColor = GameData.SharedData.GetTargetCategoryRecordColor(iCategoryItemData.StyleItemInfo.category);
		Debug.LogWarning (iCategoryItemData.StyleItemInfo.category + " - " + recordColor + " - " + mainColorName);
		if (!string.IsNullOrEmpty(recordColor) && recordColor == mainColorName) {
			this.ColorButtonSelected ();
		}
    }

    public bool FoceUnLock {
        get;set;
    }
	public bool isLocked {
		// Setting this recomputes the lock from the global flags and the reward set rather than
		// keeping the assigned value, lets FoceUnLock force it open, then refreshes the badges.
		set {
			this.mIsLocked = value;
            
			TallenorDressStyleCategoryItemData iCategoryItemData = mItemData as TallenorDressStyleCategoryItemData;
            
			// Person items stay locked only while ColorButtonLockRemoved is false and this
			// object's name is not in the person controller's reward set; pet items use
			// PetsIsUnlock and the pet controller's set the same way.
			if (isPersonOrPet) {
				this.mIsLocked = !GameData.SharedData.ColorButtonLockRemoved && !TallenorDressController.SharedController.DressItemIsRewardUnlocked(this.transform.name); // 服装解锁池-是否有效
            }else {
				this.mIsLocked = !GameData.SharedData.PetsIsUnlock && !TallenorPetDressController.SharedController.DressItemIsRewardUnlocked (this.transform.name);
            }
            
            if (this.FoceUnLock) {
                this.mIsLocked = false;
            }
            
			// Runs last so the badges reflect the final lock value, including the FoceUnLock
			// override.
			this.UpdateLockFlag ();
		}
		get{
			return this.mIsLocked;
		}
	}

	public bool isPersonOrPet{ get; set;}





    protected override void OnClick()
    {
        base.OnClick();
        
        if (this.mIsLocked) {
            // mShowGetFree is whatever the last UpdateLockFlag decided, not a fresh ad check.
            if (mShowGetFree) {
                this.PSDKRewardedVideosVideoClicked();
                // The unlock component is added on the first reward click and reused on later
                // ones; its effect prefab comes from the shared icon color controller.
                GameUnlockItemController controller = base.GetComponent<GameUnlockItemController>();
                if (controller == null) {
                    controller = gameObject.AddComponent<GameUnlockItemController>();
                    controller.unlockEffectObjectPrefab = GameIconColorButtonController.ShareController.unLockDressEffectPrefab;
                }
                StartCoroutine(controller.ShowRewardAdsUnlockItem((bool pResult) => {
                    if (pResult) {
                        // The field is cleared and the badges refreshed; the unlock is stored by
                        // object name so the setter finds it later.
                        this.mIsLocked = false;
                        this.UpdateLockFlag();
                        
                        if (isPersonOrPet) {
							TallenorDressController.SharedController.AddRewardUnlockDressItem(transform.name);
                        }else {
							TallenorPetDressController.SharedController.AddRewardUnlockDressItem(transform.name);
                        }
                        
                    }
                    // Runs whether or not the reward succeeded.
                    TallenorAdRewardController.SharedController.RefreshAdsEvent();
                }));
            }else {
                GameStoreProductId productId = isPersonOrPet ? GameStoreProductId.DressColorPerson : GameStoreProductId.DressColorPet;
                StartCoroutine(GameStoreController.SharedController.UpdateProductInfosAndShowMiniStore(productId, true));
            }
        }else {
            // Unlocked path: the shared controller is told first, then the item is recolored
            // (which also saves the recorded color), then this swatch is selected.
            GameIconColorButtonController.ShareController.ProcessColorButtonClick ();
            this.ChangeCurrentItemColor (this.mainColor);
            this.ColorButtonSelected ();
        }
    }
    private void ColorButtonSelected()
	{
        // Every button under the same parent is visited, including this one, so exactly this
        // button ends up selected.
        GameDressColorButton[] dressColorButtons = this.transform.parent.GetComponentsInChildren<GameDressColorButton>();
        
        foreach (GameDressColorButton item in dressColorButtons) {
            if (item == this) {
                item.Selected = true;
            }else {
                item.Selected = false;
            }
        }
	}

	private void ChangeCurrentItemColor(Color pColor)
	{
		this.UpdateSkinnedMeshRenderer ();
        
		// Without a renderer the method returns before the recorded color is saved.
		if (mSkinnedMeshRenderer == null) {
			Debug.LogWarning ("Can't find SkinnedMeshRenderer for ColorSlider");
			return;
		}
		string current_category = (mItemData as TallenorDressStyleCategoryItemData).StyleItemInfo.category;
		string hair_category = GameData.SharedData.GetCategoryName(GameDressSubCategory.Hair);
        
        // Save Record Color
        GameData.SharedData.AddRecordDressColor(current_category, this.mainColorName);

		// Hair writes both _Graycolor and _Discolor where the material has them, and sets
		// _Graycolor on the main material as well. Other categories write _Discolor when present
		// and otherwise _Color.
		if (hair_category != null && current_category.Equals(hair_category)) {
			Debug.LogWarning ("Hair " + mSkinnedMeshRenderer.materials.Length);
			foreach (Material mat in mSkinnedMeshRenderer.materials) {
				if (mat.HasProperty ("_Graycolor")) {
					mat.SetColor ("_Graycolor", pColor);
				}
				if (mat.HasProperty ("_Discolor")) {
					mat.SetColor ("_Discolor", pColor);
				}
			}//end foreach
			mSkinnedMeshRenderer.material.SetColor ("_Graycolor", pColor);
		} else {
			foreach (Material mat in mSkinnedMeshRenderer.materials) {
				if (mat.HasProperty ("_Discolor")) {
					mat.SetColor ("_Discolor", pColor);
                    
				} else {
					mat.SetColor ("_Color", pColor);
				}
			}
		}//end else
        
	}

	private void UpdateSkinnedMeshRenderer()
    {
		// The lookup runs only while the cache is empty. If the item name has no entry yet, the
		// field stays null and the lookup is tried again on the next recolor.
		if (mSkinnedMeshRenderer == null) {
			if (this.isPersonOrPet) {
                if (mItemData != null && TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers.ContainsKey(mItemData.itemInfo.name)) {
                    mSkinnedMeshRenderer = TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers[mItemData.itemInfo.name];
                }
			}else {
                if (mItemData != null && TallenorPetDressController.SharedController.mDressedSytleItemLinkedRenderers.ContainsKey(mItemData.itemInfo.name)) {
                    mSkinnedMeshRenderer = TallenorPetDressController.SharedController.mDressedSytleItemLinkedRenderers[mItemData.itemInfo.name];
                }
			}
		}
    }

	public TallenorDressIconCategoryItemData ItemData
	{
		set {
			// Clearing the cache makes the next recolor look up the renderer for the new item
			// instead of the previous one.
			this.mSkinnedMeshRenderer = null;
			this.mItemData 			  = value;
		}
		get {
			return this.mItemData;
		}
	}

	public void ShowColorButton(bool pStatus)
	{
		// Expects a TweenScale on this object; forward shows the button and reverse hides it.
		TweenScale tweenScale = this.transform.GetComponent<TweenScale>();
		if (pStatus) {
			tweenScale.PlayForward();
		}else {
			tweenScale.PlayReverse();
		}
	}
    
	public virtual bool Selected
	{
		// Write-only. It toggles the selection sprite and, while enabled with a target, swaps the
		// target between the normal and selected sprite from contentData.
		set {
			mIsSelected = value;
			this.selectSprite.gameObject.SetActive(mIsSelected);
            
			if (this.enabled && this.target != null) {
				this.target.spriteName = !value ? this.contentData.normalSprite : this.contentData.selectedSprite;
				if (this.pixelSnap && !string.IsNullOrEmpty(this.target.spriteName))
				{
					this.target.MakePixelPerfect();
				}
			}
		}
	}

	public void UpdateLockFlag()
	{
        // 获取广告图片动效代码
        if (getfreeSprite != null) {
            // The reward badge's sprite and scale are reset on every refresh, whether or not it
            // ends up visible.
            getfreeSprite.spriteName = "getfree_gp";
            getfreeSprite.MakePixelPerfect();
            getfreeSprite.transform.localScale = new Vector3(0.83f, 0.83f);
        }
		if (this.mIsLocked) {
            //show lockSprite or getfreeSprite
			this.mShowGetFree = TallenorAdRewardController.SharedController.IsAdReady();
			if (mShowGetFree) {
				if(lockSprite != null){
					lockSprite.gameObject.SetActive(false);
				}
				if (getfreeSprite != null) {
					getfreeSprite.gameObject.SetActive(true);
				}
                // An impression event is reported on every refresh of a locked button while an ad
                // is ready.
                PSDKRewardedVideosAvailableImpression ();
			}else {
                if (lockSprite != null) {
                    lockSprite.gameObject.SetActive(true);
                }
				if (getfreeSprite != null) {
					getfreeSprite.gameObject.SetActive(false);
				}
			}

		}else {
			this.mShowGetFree = false;
			if (lockSprite != null) {
				this.lockSprite.gameObject.SetActive(false);
			}
			if (getfreeSprite != null) {
				getfreeSprite.gameObject.SetActive(false);
			}
		}
	}
    
    /// <summary>
    /// PSDKs the rewarded videos available impression event.
    /// </summary>
    void PSDKRewardedVideosAvailableImpression()
    {
        //Parameter : Video_Available_Impression : Record_Color
        //Record_Color like this: Scenename_Spritename
        
        string sceneName = string.Empty;
        // The event value is the scene name and the normal sprite name joined by "_", for example
        // "Dress" and "swatch_red" give "Dress_swatch_red". Nothing is sent if either part is
        // empty.
        GameSceneId curSceneId = GameMainController.SharedController.CurSceneId;
        
        if (GameData.SharedData.mSceneName.ContainsKey(curSceneId)) {
            sceneName = GameData.SharedData.mSceneName [curSceneId];
        }
        
        string spriteName = string.Empty;
        if (!string.IsNullOrEmpty (this.contentData.normalSprite)){
            spriteName = this.contentData.normalSprite;
        }

        if (!string.IsNullOrEmpty(sceneName) && !string.IsNullOrEmpty(spriteName)) {
            string eventName = sceneName + "_" + spriteName;
            
            Dictionary<string, string> PSDK = new Dictionary<string, string>();
            PSDK.Add("Video_Available_Impression", eventName);
            TallenorAdRewardController.SharedController.ActivitiesNumberCount("Rewarded_Videos", PSDK);
        }
    }
    
    /// <summary>
    /// PSDKs the rewarded videos video clicked event.
    /// </summary>
    void PSDKRewardedVideosVideoClicked()
    {
        //------------------------------
        //Parameter : Video_Clicked : Record_Color
        //Record_Color like this: Scenename_Spritename
        //------------------------------
        
        string sceneName = string.Empty;
        // Same construction as the impression event but under the "Video_Clicked" key; OnClick
        // calls it before the unlock coroutine starts.
        GameSceneId curSceneId = GameMainController.SharedController.CurSceneId;
        
        if (GameData.SharedData.mSceneName.ContainsKey(curSceneId)) {
            sceneName = GameData.SharedData.mSceneName [curSceneId];
        }
        
        string spriteName = string.Empty;
        if (!string.IsNullOrEmpty (this.contentData.normalSprite)) {
            spriteName = this.contentData.normalSprite;
        }
        
        if (!string.IsNullOrEmpty(sceneName) && !string.IsNullOrEmpty(spriteName)) {
            string eventName = sceneName + "_" + spriteName;
            
            Dictionary<string, string> PSDK = new Dictionary<string, string>();
            PSDK.Add("Video_Clicked", eventName);
            TallenorAdRewardController.SharedController.ActivitiesNumberCount("Rewarded_Videos", PSDK);
        }
    }
}
