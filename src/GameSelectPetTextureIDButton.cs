/*
 * A pet selection button that scales up while pressed, fires a click callback on release and swaps
 * textures when selected. It can also show a lock marker, with the lock state read from GameData's
 * PetsIsUnlock flag.
 */
using UnityEngine;

public class GameSelectPetTextureIDButton : MonoBehaviour, IGameUIButtonIdentifier
{
	public GameButtonId buttonId;
	public PetType petType;
	public Texture[] normalTextures;
	public Texture[] selectTextures;
	public UITexture[] targetUITextures;

	private UITexture target;
	public bool isUsingScale = false;
	public Vector3 selectedScaleRatio = new Vector3(1.1f,1.1f,1.1f);
	private Vector3 recordScale = Vector3.one;
	
	public System.Action<GameSelectPetTextureIDButton> mClickEvent;

	private GameData mData;
	public bool shouldCheckLock = false;
	public GameObject lockTarget =null;
	
	private bool mIsSelect = false;
	private bool mIsLocked = false;
	
	GameButtonId IGameUIButtonIdentifier.ButtonId
	{
		get { return buttonId; }
	}
	
	void Start ()
	{
		mData = GameData.SharedData;
		UIEventListener.Get (gameObject).onPress = OnButtonClicked;
		// The scale captured at Start is the rest scale restored on every release.
		recordScale = transform.localScale;

		if (shouldCheckLock) {
			UpdateFlag();
		}
	}
	
	void OnButtonClicked (GameObject pObj, bool pIsPress)
	{
		if (mClickEvent != null && !pIsPress) {
			// The click event fires once, on release, even when locked, so listeners must check
			// IsLocked themselves.
			mClickEvent(this);
		}

		if (shouldCheckLock && IsLocked) {
			return;
		}

		if (! isUsingScale) {
			return;
		}
		// Example: rest scale 1 with ratio 1.1 gives 1.1 while pressed and returns to 1 on
		// release.
		transform.localScale = !pIsPress ? recordScale : Vector3.Scale(recordScale, selectedScaleRatio);
	}
	
	public bool IsSelect
	{
		get
		{ 
			return mIsSelect;
		}
		set
		{
			 mIsSelect = value;

			if (targetUITextures.Length == 0 ||normalTextures.Length == 0 || selectTextures.Length == 0) {
				return;
			}

			// The three arrays are parallel by index, so the normal and select arrays need at
			// least as many entries as the targets. If any array is empty, only the flag changes.
			for (int i=0; i<targetUITextures.Length; i++) {
				targetUITextures[i].mainTexture = !mIsSelect ? normalTextures[i] : selectTextures[i];
			}
		}
	}

	public bool IsLocked {
		get{
			// Read again on every access, whether or not shouldCheckLock is set.
			mIsLocked = !mData.PetsIsUnlock;
			return mIsLocked;
		}
	}

	public void UpdateFlag(){
		if (!shouldCheckLock) {
			return;
		}
		// Shows lockTarget while pets are locked and hides it once they are unlocked; this returns
		// early when lock checks are off.
		mIsLocked = !mData.PetsIsUnlock;
		if (lockTarget != null) {
			lockTarget.SetActive(mIsLocked);
		}
	}
	
}
