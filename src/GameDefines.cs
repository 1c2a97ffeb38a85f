/// <summary>
/// The game's scenes.
/// </summary>
public enum GameSceneId
{
	Main,
	Map,
	Role,
	Makeup,
	Spa,
	Dress,
	Dress01,
	Photo,
	GroomDress,
	Wedding,
	Dance,
	PetHouse,
	PlayerChoose,
}

/// <summary>
/// The ids of the UI buttons.
/// </summary>
public enum GameButtonId
{
	None,
	Common_Home,
	Common_Music,
	Common_Map,
	Common_Store,
	Common_Next,
	Common_Back,
	Main_ForParents,
	Main_TermsOfUse,
	Main_Close,
	Main_Left,
	Main_Right,
	Map_Dressup01,
	Map_Dance,
	Map_Role,
	Map_SPA,
	Map_Makeup,
	Map_Dressup,
	Map_Store,
	Map_Photo,
	Map_PhoneNews,
	Map_PetHouse,
	Map_PlayerChoose,
	Map_Tutorial_SelectRole,
	Map_Tutorial_PhoneNews,
	Invitation_Go,
	Invitation_Close,
	Invitation_Dressup,
	Invitation_Makeup,
	Invitation_Photo,
	Invitation_Stage,
	Invitation_SPA,
	Invitation_Home,
	Invitation_Pet,
	SceneLock_LeftTime,
	SceneLock_UnLock,
	Store_Close,
	Store_Shop,
	Store_Restore,
	Store_GodMode,
	Store_Mini_BuySucceed,
	Share_Closed,
	Share_PhotoAlbum,
	Share_Mail,
	Share_Contest,
	Share_Facebook,
	Share_SinaWeibo,
	Dance_Photo,
	Dance_Start,
	Dance_TryAgain,
	Dance_Pause,
	Dance_Beginner,
	Dance_Master,
	Dance_Continue,
	Dance_Map,
	Dance_Tutorial_Close,
	Dance_GoOn,
}

/// <summary>
/// A UI element that is identified by a button id.
/// </summary>
public interface IGameUIButtonIdentifier
{
	GameButtonId ButtonId { get; }
}

/// <summary>
/// The store's products; the first seven are, in order, the store ids of GamePluginManager.
/// </summary>
public enum GameStoreProductId
{
	Unlock_All,
	SceneLimitation_Spa,
	SceneLimitation_Photo,
	SceneLimitation_Dance,
	Dresses,
	RemoveAds,
	Pets,
	SceneLimitation_Boutique,
	DressColorPerson,
	DressColorPet,
}

public enum GameBgMusicType
{
	CoverAndMap,
	PhotoAndRole,
	DressupAndMakeup,
	Wedding_Ceremony,
	Dance_Entrance,
	Dance_Music,
	Dance_Finished,
}

public enum GameSceneNames
{
	None,
	DressUp,
	MakeUp,
	SPA,
}

public enum GameSceneLockMaskType
{
	ShowLockFirst,
	ShowMiniStoreFirst,
}

public enum GameLanguage
{
	English,
	ChineseSimplified,
	ChineseTraditional,
	Japanese,
	Korean,
	Russia,
}

public enum GameDressMainCategory
{
	Role,
	Makeup,
	Dressup,
}

/// <summary>
/// Dress categories; the name of each, in lower case, is the category's name in the dress info.
/// </summary>
public enum GameDressSubCategory
{
	RoleFace,
	RoleEye,
	RoleNose,
	RoleMouth,
	RoleChain,
	RoleSkin,
	RoleDress,
	eyebrow,
	eyelash,
	eyecolor,
	eyeshadow,
	eyeliner,
	cheek,
	lipstick,
	lip_gloss,
	painting,
	Hair,
	Crown,
}

public enum GamePlayerTypes
{
	None,
	Face1,
	Face2,
	Face3,
	Face4,
	Face5,
	Face6,
}

public enum GroomDreesType
{
	Default,
	Groom1,
	Groom2,
}

public enum PetType
{
	Pony,
	Puppy,
	Kitty,
	Bunny,
}

/// <summary>
/// The face features that the role scene changes.
/// </summary>
public enum RoleTypes
{
	Lian,
	Yan,
	BiZi,
	Zui,
	XiaBa,
	SkinColor,
	Dress,
}

/// <summary>
/// The pairs of face morph channels that a feature preset sets.
/// </summary>
public enum RoleItemTypes
{
	LianDaXiao,
	YanShangXia,
	YanKuanZhai,
	BiZiShangXia,
	BiZiKuanZhai,
	BiZiGaoDi,
	ZuiHouBao,
	ZuiKuanZhai,
	XiaBaChangDuan,
}

public enum MakeupStepType
{
	None,
	LipStick,
	LipGloss,
	EyeShadow,
	EyeLine,
	Rouge,
}

public enum PopupMessageTypes
{
	None,
	msg_FirstInvitation,
	msg_NewInviation,
	msg_FinishedInviation,
	msg_FirstInvitationRemaind,
}

public enum PopupMessagePriority
{
	Default,
	High,
}

public enum GameAudioClipType
{
	Effect,
	Voice,
}
