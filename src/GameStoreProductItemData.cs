/*
 * Product data that adds an obtained title to the base product fields; every other constructor
 * argument goes straight to the base constructor.
 */
using RenreRia.GlobalCommon;

using UnityEngine;


internal class GameStoreProductItemData : TallenorStoreProductItemData
{
    //public
    public string obtainedTitle;

    //constructors 
    public GameStoreProductItemData(string pPrefix, string pBundleId, string pTitle, TallenorUIWidgetData pUiData, string pUiPreviewTexture,
            TallenorStoreProductItemContentBaseData[] pContents, string pObtainedTitle)
        : base(pPrefix, pBundleId, pTitle, pUiData, pUiPreviewTexture, pContents)
    {
        obtainedTitle = pObtainedTitle;
    }
}
