/*
 * A lazily created singleton that drives a vertical color slider for the currently selected
 * dressed item. Init must run first: it finds the tagged slider, caches the palette texture and
 * sprite rectangle, and hooks the change and drag events. Setting ItemData captures the item's
 * original material color once per item name. UpdateDressColorSlider restores that item's saved
 * slider position and swaps in its category palette. ValueChange then samples the palette pixel
 * under the slider and writes it to the item's materials, or restores the captured default color
 * near zero.
 */
using UnityEngine;
using System.Collections.Generic;
using RenreRia.DressOrganization;

public class GameDressColorController
{
	private static GameDressColorController mColorController;

	private bool					mColorSliderInitFinished;
	private GameObject				mColorSlider;
	private Texture2D				mTexture;
	private UISpriteData			mUISpriteData;

	private Transform				mSliderBlock;
	private Transform				mDefalutSliderBlock;
	/// <summary>
	/// Starts false, so the first UpdateSliderBlock(true) actually switches to the default thumb.
	/// </summary>
	private bool					mCurDefaultSliderBlock;

	private SkinnedMeshRenderer		mSkinnedMeshRenderer;
	private TallenorDressIconCategoryItemData	mItemData;

	/// <summary>
	/// Original material color per item name, captured the first time the item is assigned.
	/// </summary>
	private Dictionary<string, Color>	mStyleItemDefaultColor;
	/// <summary>
	/// Last slider value per item name; pruned by RemoveUnusedStyleItemColors.
	/// </summary>
	private Dictionary<string, float>	mStyleItemColorSliderValue;

	private RenreRia.GlobalCommon.TallenorUITransitionPlayer		mUiColorSliderTransition;

	public GameDressColorController()
	{
		//empty
	}

	public static GameDressColorController SharedController
	{
		get {
			if (mColorController == null) {
				mColorController = new GameDressColorController();
			}
			return mColorController;
		}
	}

	public void Init()
	{
		this.mColorSliderInitFinished = false;
		this.mColorSlider             = GameObject.FindWithTag("DressColorSlider");
        
		if (this.mColorSlider == null) {
			Debug.LogWarning ("Can't find ColorSlider in Dress Scene.");
		}

		// The texture and sprite rectangle come from the slider's own sprite and are replaced
		// whenever UpdateDressColorSlider swaps the palette.
		UISprite uiSprite = this.mColorSlider.GetComponent<UISprite>();
		this.mTexture     = uiSprite.atlas.texture as Texture2D;
		this.mUISpriteData = uiSprite.GetAtlasSprite();

		UIProgressBar progressBar = this.mColorSlider.GetComponent<UIProgressBar>();
		progressBar.value = 0;

		EventDelegate.Add(progressBar.onChange, ValueChange );
		progressBar.onDragFinished += SliderDragFinished;

		this.mSliderBlock         = this.mColorSlider.transform.Find("Thumb");
		this.mDefalutSliderBlock  = this.mColorSlider.transform.Find("Thumb-Default");

		this.mStyleItemDefaultColor    = new Dictionary<string, Color>();
		this.mStyleItemColorSliderValue = new Dictionary<string, float>();

		this.mUiColorSliderTransition = RenreRia.GlobalCommon.TallenorGlobalDefs.FindInParents<RenreRia.GlobalCommon.TallenorUITransitionPlayer>(this.mColorSlider);
		this.mUiColorSliderTransition.onUIAppeared += OnColorSliderPanelAppeared;
		this.mUiColorSliderTransition.onUIDisappeared += OnColorSliderPanelDisappeared;

		this.mColorSlider.GetComponentInChildren<UIPlaySound>().enabled = RenreRia.GlobalCommon.TallenorGlobalDefs.Settings_MusicIsOn;
	}

	public TallenorDressIconCategoryItemData ItemData
	{
		set {
			this.mSkinnedMeshRenderer = null;
			this.mItemData			  = value;

			// The default color is captured only the first time a name is seen, from
			// material.color at that moment. If no renderer is found yet, capture is retried the
			// next time the item is assigned.
			string itemName = this.mItemData.itemInfo.name;
			if (!this.mStyleItemDefaultColor.ContainsKey(itemName)) {
				this.UpdateSkinnedMeshRenderer();
				if (this.mSkinnedMeshRenderer != null) {
					this.mStyleItemDefaultColor.Add(itemName, this.mSkinnedMeshRenderer.material.color);
				}
			}
		}
		get {
			return this.mItemData;
		}
	}

	public bool UpdateDressColorSlider()
	{
		if (this.mItemData == null) {
			return false;
		}
		
		UIProgressBar progressBar = this.mColorSlider.GetComponent<UIProgressBar>();
		
		if (progressBar == null) {
			return false;
		}
		
		float value = 0;
		
		// An item with no saved value starts at 0, which counts as the default color.
		if (this.mStyleItemColorSliderValue.ContainsKey(this.mItemData.itemInfo.name)) {
			value = this.mStyleItemColorSliderValue[this.mItemData.itemInfo.name];
		}

		progressBar.value = value;
		this.IsSlideringBlock = false;
		
		string itemCategoryName = (this.mItemData as TallenorDressStyleCategoryItemData).StyleItemInfo.category;
		string paletteName = GameData.SharedData.GetDressColorSliderPalette(itemCategoryName);
		
		if (!string.IsNullOrEmpty(paletteName)) {
			UISprite uiSprite = this.mColorSlider.GetComponent<UISprite>();
			uiSprite.spriteName = paletteName;
			this.mTexture     = uiSprite.atlas.texture as Texture2D;
			this.mUISpriteData  = uiSprite.GetAtlasSprite();
			// The thumb shown matches whether the restored value is in the default range.
			this.UpdateSliderBlock(IsDefaultSliderColor(value));
			return true;
		}else {
			Debug.LogError ("Get the Palette for [ " + this.mItemData.itemInfo.name + " ] Failed.");
		}
		return false;
	}

	public void RemoveUnusedStyleItemColors()
	{
		List<string> keyList = new List<string>();
		// Keys are copied first because removing entries from a Dictionary while enumerating it
		// throws.
		keyList.AddRange(this.mStyleItemColorSliderValue.Keys);

		foreach (string name in keyList) {
			// Only the person controller's renderer map is checked.
			if (!TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers.ContainsKey(name)) {
				this.mStyleItemColorSliderValue.Remove(name);
			}
		}
	}

	public void ShowColorSlider(bool pShow)
	{
		if (this.mColorSlider == null) {
			return;
		}
		
		if (!pShow) {
			// Hiding clears the item so that ValueChange ignores further slider changes.
			this.mSkinnedMeshRenderer = null;
			this.mItemData = null;
		}

		if (pShow) {
			this.mUiColorSliderTransition.Appear();
		}else {
			this.mUiColorSliderTransition.Disappear();
		}
	}

	public bool IsSlideringBlock
	{
		get;
		private set;
	}

	private void SliderDragFinished()
	{
		this.IsSlideringBlock = false;
	}

	private void ValueChange()
	{
		// The first change notification after Init only shows the default thumb and marks the
		// slider ready; it does not recolor anything.
		if (!this.mColorSliderInitFinished) {
			this.UpdateSliderBlock(true);
			this.mColorSliderInitFinished = true;
			return;
		}

		if (this.mItemData == null) {
			return;
		}

		if (!this.mUiColorSliderTransition.IsShowed) {
			return;
		}

		// Stays true until a drag finishes or UpdateDressColorSlider resets it.
		this.IsSlideringBlock = true;

		float value = UIProgressBar.current.value;

		bool isDefault = IsDefaultSliderColor(value);

		this.UpdateSliderBlock(isDefault);

		Color curColor;

		// The first change for an item only stores the value. For example, dragging a new item to
		// 0.5 stores 0.5, and the next change, to 0.6, recolors.
		if (this.mStyleItemColorSliderValue.ContainsKey(this.mItemData.itemInfo.name)) {
			this.mStyleItemColorSliderValue[this.mItemData.itemInfo.name] = value;
			if (isDefault) {
				if (this.mItemData == null || !this.mStyleItemDefaultColor.ContainsKey(this.mItemData.itemInfo.name)) {
					Debug.LogWarning ("Can't Find Default Color for item [ " + this.mItemData.itemInfo.name + " ].");
					return;
				}
				curColor = this.mStyleItemDefaultColor[this.mItemData.itemInfo.name];
				// The default color is applied with alpha 0, while sampled palette colors get
				// alpha 1.
				curColor.a = 0;
			}else {
				// Samples the sprite's center column. Atlas sprite rows count from the top while
				// GetPixel counts from the bottom, so Y is flipped. For a texture height of 1024,
				// sprite y 100, padding 0, height 200 and value 0.25, posY = 1024 - (100 + 150) =
				// 774.
				int posX = (int)(this.mUISpriteData.x + this.mUISpriteData.paddingLeft + this.mUISpriteData.width * 0.5f);
				int posY = (int)(this.mTexture.height - (this.mUISpriteData.y + this.mUISpriteData.paddingTop + this.mUISpriteData.height * (1 - value)));
				curColor = this.mTexture.GetPixel(posX, posY);
				curColor.a = 1;
			}
			this.ChangeCurrentItemColor(curColor);
		}else {
			this.mStyleItemColorSliderValue.Add(this.mItemData.itemInfo.name, value);
		}
	}

	private void ChangeCurrentItemColor(Color pColor)
	{
		this.UpdateSkinnedMeshRenderer();
		if (this.mSkinnedMeshRenderer == null) {
			Debug.LogWarning ("Can't find SkinnedMeshRenderer for ColorSlider");
			return;
		}
		string current_category = (this.mItemData as TallenorDressStyleCategoryItemData).StyleItemInfo.category;
		string hair_category = GameData.SharedData.GetCategoryName(GameDressSubCategory.Hair);
		// Hair writes only _Graycolor, unlike the button version; other categories use _Discolor
		// when present and otherwise _Color.
		if (hair_category != null && current_category.Equals(hair_category)) {
			foreach (Material mat in this.mSkinnedMeshRenderer.materials) {
				if (mat.HasProperty ("_Graycolor")) {
					mat.SetColor ("_Graycolor", pColor);
				}
			}//end foreach
			this.mSkinnedMeshRenderer.material.SetColor ("_Graycolor", pColor);
		} else {
			foreach (Material mat in this.mSkinnedMeshRenderer.materials) {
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
		// Only the person controller's renderer map is used here.
		if (this.mSkinnedMeshRenderer == null && this.mItemData != null && TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers.ContainsKey(this.mItemData.itemInfo.name)) {
			this.mSkinnedMeshRenderer = TallenorDressController.SharedController.mDressedSytleItemLinkedRenderers[this.mItemData.itemInfo.name];
		}
	}

	private bool IsDefaultSliderColor(float pValue)
	{
		// Values at or below 0.01 count as the default, uncolored position.
		return (pValue <= 0.01f);
	}

	private void UpdateSliderBlock(bool pShowDefault)
	{
		// mCurDefaultSliderBlock tracks which thumb is active, so repeated calls with the same
		// state do nothing.
		if (pShowDefault == this.mCurDefaultSliderBlock) {
			return;
		}
		this.mCurDefaultSliderBlock = pShowDefault;

		if (this.mSliderBlock != null && this.mDefalutSliderBlock != null) {
			this.mSliderBlock.gameObject.SetActive(!pShowDefault);
			this.mDefalutSliderBlock.gameObject.SetActive(pShowDefault);
		}
	}

	/// <summary>
	/// Subscribed in Init; both transition handlers have no body.
	/// </summary>
	private void OnColorSliderPanelAppeared(RenreRia.GlobalCommon.TallenorUITransitionPlayer pPanel)
	{
	}

	private void OnColorSliderPanelDisappeared(RenreRia.GlobalCommon.TallenorUITransitionPlayer pPanel)
	{
	}
}
