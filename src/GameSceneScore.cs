/*
 * Holds one scene's score and the category and item ids recorded for it, and computes the score
 * from a category table plus the skinned meshes of the live character. Ids are added without
 * duplicates through setter-only properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RenreRia.GlobalCommon;
using UnityEngine;

public class GameSceneScore {
    private GameSceneNames mSceneName;
    private int mSceneScore;
    private List<string> mSceneCategory;
    private List<string> mSceneItem;
    private List<GameSuitNum> mSuitNum;

    public GameSceneScore(GameSceneNames pSceneName, int pSceneScore = 0) {
        mSceneName = pSceneName;
        mSceneScore = pSceneScore;

        mSceneCategory = new List<string>();
        mSceneItem = new List<string>();
        mSuitNum = new List<GameSuitNum>();
    }

    public GameSceneNames SceneName { get { return mSceneName; } }
    public int SceneScore { set { mSceneScore = value; } }

    /// <summary>
    /// Each assignment appends the value unless it is already present.
    /// </summary>
    public string AddSceneCategary {
        set {
            if (!mSceneCategory.Contains(value)) {
                mSceneCategory.Add(value);
            }
        }
    }

    public string AddSceneItem {
        set {
            if (!mSceneItem.Contains(value)) {
                mSceneItem.Add(value);
            }
        }
    }

    /// <summary>
    /// With no categories or items recorded, returns the stored score unchanged, with no random
    /// factor. Otherwise the score is rebuilt from zero for categories found in pCategorys, then
    /// scaled by a random factor between 0.8 and 1.2 and truncated: 50 yields 40 to 60.
    /// </summary>
    public int GetSceneScore(Dictionary<string, GameCategoryModel> pCategorys) {

        if (mSceneCategory.Count == 0 && mSceneItem.Count == 0) {
            return mSceneScore;
        }

        mSceneScore = 0;
        bool earringOrNecklaceScoreAdded = false;
        SkinnedMeshRenderer[] skinMeshRenderers = GameMainController.SharedController.SceneCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();

        foreach (string categoryId in mSceneCategory) {
            if (pCategorys.ContainsKey(categoryId)) {
                // Ids match by substring. Earrings, necklace and gloves share one award, so only
                // the first of them adds its score; other ids outside dress, hair and shoes each
                // add their score.
                if (!((categoryId.Contains("dress")) || (categoryId.Contains("hair")) || (categoryId.Contains("shoes")))) {
                    if (categoryId.Contains("earrings") || categoryId.Contains("necklace") || categoryId.Contains("gloves")) {
                        if (!earringOrNecklaceScoreAdded) {
                            earringOrNecklaceScoreAdded = true;
                            mSceneScore += pCategorys[categoryId].Score;
                        }
                        continue;
                    }
                    mSceneScore += pCategorys[categoryId].Score;
                } else {
                    // Dress, hair and shoes score from the first skinned mesh whose name contains
                    // the id: a texture name containing dress_004, hair_005 or shoes_003 gives a
                    // fixed 10, 5 or 5 in place of the category score.
                    foreach (SkinnedMeshRenderer skm in skinMeshRenderers) {
                        if (skm.name.Contains(categoryId)) {
                            int additionalCategoryScore = 0;
                            if (skm.sharedMaterial.mainTexture.name.Contains("dress_004")) {
                                additionalCategoryScore = 10;
                            } else if (skm.sharedMaterial.mainTexture.name.Contains("hair_005")) {
                                additionalCategoryScore = 5;
                            } else if (skm.sharedMaterial.mainTexture.name.Contains("shoes_003")) {
                                additionalCategoryScore = 5;
                            }
                            additionalCategoryScore = (additionalCategoryScore == 0) ? pCategorys[categoryId].Score : additionalCategoryScore;
                            mSceneScore += additionalCategoryScore;
                            break;
                        }
                    }
                }
                Debug.LogWarning(categoryId + "  name " + mSceneScore);
            }
        }

        return (int)(mSceneScore * UnityEngine.Random.Range(0.8f, 1.2f));
    }

    public bool hasItem {
        get {
            return mSceneItem.Count > 0;
        }
    }
}
