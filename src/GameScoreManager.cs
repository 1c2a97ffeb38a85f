/*
 * Loads a scoring table from an XML text asset in Resources into lookup dictionaries, then scores
 * scenes from what the dress controller currently has on. SharedScore builds the single instance
 * lazily. Init creates the dictionaries before parsing so the loader can fill them, and takes the
 * dress controller last. SceneScore drops every per-scene record whose hasItem is true and re-adds
 * one entry per dressed category through setModelItem. It then hands the category table to
 * GameSceneScore for the total, so only records with hasItem false survive that rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using RenreRia.DressOrganization;

public class GameScoreManager
{
	private static GameScoreManager mSharedInstance;
	private static string ConfigFilePath = "scoreconfig";

	private TallenorDressController mDressController;

	/// <summary>
	/// Keyed by category_name; each entry keeps its scene_name, which setModelItem uses to route a
	/// dressed category to a scene.
	/// </summary>
	Dictionary<string, GameCategoryModel> mCategorys;
	Dictionary<string, GameSuitModel> mSuits;
	/// <summary>
	/// Keyed by model_item across all suits; each entry copies its suit's scene, name, score and
	/// limit.
	/// </summary>
	Dictionary<string, GameSuitItemModel> mSuitItems;
	/// <summary>
	/// One score record per scene enum value; item-based records are rebuilt on every SceneScore
	/// call.
	/// </summary>
	Dictionary<GameSceneNames, GameSceneScore> mSceneScores; 

	public GameScoreManager ()
	{
	}

	public static GameScoreManager SharedScore
	{
		get{
			if (mSharedInstance == null) {
				GameScoreManager tInstance = new GameScoreManager ();
				// Init runs right after construction and the instance is kept only once it
				// succeeds, so every caller of SharedScore sees loaded dictionaries and a set dress
				// controller.
				tInstance.Init ();
				mSharedInstance = tInstance;
			}
			return mSharedInstance;
		}
	}

	private void Init()
	{
		Debug.Log("Score manager init");

		mCategorys = new Dictionary<string, GameCategoryModel>();
		mSuits = new Dictionary<string, GameSuitModel>();
		mSuitItems = new Dictionary<string, GameSuitItemModel>();
		mSceneScores = new Dictionary<GameSceneNames, GameSceneScore>();

		LoadScoreInfoDataFromXmlFile (ConfigFilePath);

		mDressController = TallenorDressController.SharedController;
	}

	private void LoadScoreInfoDataFromXmlFile(string pPath)
	{
		if (string.IsNullOrEmpty (pPath)) {
			Debug.LogError("score config file path is empty");
		}

		Debug.Log ("pPath: "+pPath);
		// The path is relative to a Resources folder and has no file extension, as Resources.Load
		// expects; the asset's whole text is parsed at once.
		string lConfigStr = Resources.Load(pPath).ToString();
		
		XmlDocument tXmlDoc = new XmlDocument();
		// With no resolver set, LoadXml does not fetch external entities or DTDs that the document
		// references.
		tXmlDoc.XmlResolver = null;
		tXmlDoc.LoadXml(lConfigStr);
		
		XmlElement tRoot = tXmlDoc.DocumentElement;			
		//load categorys
		
		XmlNodeList tCategorysNodeList = tRoot.SelectNodes("/score_config/categorys/category");
		foreach (XmlNode tNode in tCategorysNodeList) {
			string sceneName=tNode.Attributes["scene_name"].Value;
			string categoryName=tNode.Attributes["category_name"].Value;
			int score=int.Parse(tNode.Attributes["score"].Value);
			GameCategoryModel cCategory=new GameCategoryModel(sceneName,categoryName,score,string.Empty);
			// Dictionary.Add throws on a repeated key, so category_name values must be unique in
			// the file; a missing attribute or a non-integer score also throws.
			mCategorys.Add(categoryName,cCategory);
		}
		
		//load suits
		XmlNodeList tSuitsNodeList = tRoot.SelectNodes("/score_config/suits/suit");
		foreach (XmlNode suitNode in tSuitsNodeList) {
			string sceneName=suitNode.Attributes["scene_name"].Value;
			string suitName=suitNode.Attributes["suit_name"].Value;
			int score=int.Parse(suitNode.Attributes["score"].Value);
			int limit=int.Parse(suitNode.Attributes["limit"].Value);
			GameSuitModel suit=new GameSuitModel(sceneName,suitName,score,limit);
			mSuits.Add(suitName,suit);
			//load suit items
			XmlNodeList tModelNodeList = suitNode.SelectNodes("item");
			foreach (XmlNode tModelNode in tModelNodeList) {
				string modelItem=tModelNode.Attributes["model_item"].Value;
				string categoryName=tModelNode.Attributes["category_name"].Value;
				if(!mCategorys.ContainsKey(categoryName))
				{
					Debug.LogError(modelItem+" has no appropriate category");
				}
				GameSuitItemModel cItem=new GameSuitItemModel(sceneName,suitName,score,limit,modelItem);
				if(mSuitItems.ContainsKey(modelItem))
				{
					Debug.LogError(modelItem);
				}
				// A repeated model_item is logged and then Add throws, so item names must be
				// unique across all suits.
				mSuitItems.Add(modelItem,cItem);
			}
		}
	}

	public int SceneScore(GameSceneNames pGameSceneName)
	{
		// Keys are collected first because a Dictionary cannot be modified while it is being
		// enumerated.
		List<GameSceneNames> removeScores = new List<GameSceneNames>();
		foreach(KeyValuePair<GameSceneNames,GameSceneScore> tData in mSceneScores)
		{
			if(tData.Value.hasItem)
			{
				removeScores.Add(tData.Key);
			}
		}

		foreach(GameSceneNames cKey in removeScores)
		{
			mSceneScores.Remove(cKey);
		}

		// Each dressed category key is looked up for its current style data; categories with none
		// are skipped.
		foreach(KeyValuePair<string,SkinnedMeshRenderer> cData in mDressController.mDressedSytleItemLinkedRenderers)
		{
			string category = cData.Key;
			TallenorDressStyleCategoryItemData cStyleData = mDressController.CurrStyleItemData(category);
			if(cStyleData!=null)
			{
				setModelItem(cStyleData);
			}
		}

		// A scene with no record, neither dressed items nor a flat score, returns 0.
		if(mSceneScores.ContainsKey(pGameSceneName))
		{
			return mSceneScores[pGameSceneName].GetSceneScore(mCategorys);
		}

		return 0;

	}

	/// <returns><c>true</c>, if model item was setted up, <c>false</c> otherwise.</returns>
	private bool setModelItem(TallenorDressStyleCategoryItemData pStyleCategoryItemData)
	{
		string category = pStyleCategoryItemData.StyleItemInfo.category;
		string modelItem = pStyleCategoryItemData.linkedModelItemInfo.name;

		//select item model
		GameSceneNames cSceneName = GameSceneNames.None;

		if(mCategorys.ContainsKey(category))
		{
			cSceneName = this.StringToGameSceneNames(mCategorys[category].SceneName);
		}

		if(cSceneName == GameSceneNames.None)
		{
			return false;
		}

		if(mSceneScores.ContainsKey(cSceneName))
		{
			mSceneScores[cSceneName].AddSceneCategary = category;
			mSceneScores[cSceneName].AddSceneItem = modelItem;
		}
		else
		{
			// A new record starts at score 0 and takes the item's category and name.
			GameSceneScore sceneScore = new GameSceneScore(cSceneName,0);
			sceneScore.AddSceneCategary = category;
			sceneScore.AddSceneItem = modelItem;
			mSceneScores.Add(cSceneName,sceneScore);
		}

		return true;
	}

	/// <summary>
	/// Overwrites the score of an existing scene record, or creates one that holds only that score.
	/// </summary>
	public void setModelWithoutItem(GameSceneNames pSceneName, int pScore)
	{
		if(mSceneScores.ContainsKey(pSceneName))
		{
			mSceneScores[pSceneName].SceneScore = pScore;
		}
		else
		{
			GameSceneScore sceneScore = new GameSceneScore(pSceneName,pScore);
			mSceneScores.Add(pSceneName,sceneScore);
		}
	}
	
	/// <summary>
	/// Matching is exact and case-sensitive, so "DressUp" maps to None.
	/// </summary>
	private GameSceneNames StringToGameSceneNames(string pStringSceneName)
	{
		if(pStringSceneName == "dressup")
		{
			return GameSceneNames.DressUp;
		}
		else if(pStringSceneName == "makeup")
		{
			return GameSceneNames.MakeUp;
		}

		return GameSceneNames.None;
	}
}
