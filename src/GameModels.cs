using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A preset bride: her name, the face she wears, her skin colour and her face morphs.
/// </summary>
public class GamePlayerDataModel
{
	public string playerName;
	public Dictionary<string, string> designDresses;
	public string skinColor;
	public float lianda, lianxiao;
	public float yanshang, yanxia, yankuan, yanzhai;
	public float bizishang, bizixia, bizikuan, bizizhai, bizigao, bizidi;
	public float zuibahou, zuibabao, zuibakuan, zuibazhai;
	public float xiabachang, xiabaduan;
}

/// <summary>
/// A groom: his prefab in Resources and his skin colour.
/// </summary>
public class GroomData
{
	public string groomPerfab;
	public Color groomSkinColor;

	public GroomData(string pGroomPrefab, Color pGroomSkinColor)
	{
		groomPerfab = pGroomPrefab;
		groomSkinColor = pGroomSkinColor;
	}
}

/// <summary>
/// The score of a dress category in a scene.
/// </summary>
public class GameCategoryModel
{
	public GameCategoryModel(string pSceneName, string pCategoryName, int pScore, string pDescription)
	{
		SceneName = pSceneName;
		CategoryName = pCategoryName;
		Score = pScore;
	}

	public string SceneName { get; private set; }
	public string CategoryName { get; private set; }
	public int Score { get; private set; }
}

/// <summary>
/// A suit: items that score together.
/// </summary>
public class GameSuitModel
{
	public GameSuitModel(string pSceneName, string pSuitName, int pScore, int pLimit)
	{
		SceneName = pSceneName;
		SuitName = pSuitName;
		Score = pScore;
		Limit = pLimit;
	}

	public string SceneName { get; private set; }
	public string SuitName { get; private set; }
	public int Score { get; private set; }
	public int Limit { get; private set; }
}

public class GameSuitItemModel : GameSuitModel
{
	public GameSuitItemModel(string pSceneName, string pSuitName, int pScore, int pLimit, string pModelItem)
		: base(pSceneName, pSuitName, pScore, pLimit)
	{
		ModelItem = pModelItem;
	}

	public string ModelItem { get; private set; }
}

/// <summary>
/// How many items of a suit are worn.
/// </summary>
public class GameSuitNum
{
}

/// <summary>
/// The colour buttons of an icon.
/// </summary>
public class IconColorBtnsDataModel
{
}
