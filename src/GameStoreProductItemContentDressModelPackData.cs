/*
 * Store content that counts as obtained only when none of its dress model packs is locked; a null
 * pack list also counts as obtained. Obtain unlocks the whole list in one call and passes on
 * pIsPurchasedNew.
 */
using RenreRia.DressOrganization;
using RenreRia.GlobalCommon;


public class GameStoreProductItemContentDressModelPackData : TallenorStoreProductItemContentBaseData
{
    private string[] mModelPacks;
    /// <summary>
    /// Called with no packs, params gives an empty array, which IsObtained treats as obtained.
    /// </summary>
    public GameStoreProductItemContentDressModelPackData(params string[] pModelPacks)
    {
        mModelPacks = pModelPacks;
    }

    public override bool IsObtained()
    {
        if (mModelPacks != null)
        {
            TallenorDressAssetManager dressAssetMnager = TallenorDressAssetManager.SharedManager;
            foreach (string modelPack in mModelPacks)
            {
                if (dressAssetMnager.DressModelPackIsLocked(modelPack))
                {
                    return false;
                }
            }
        }

        return true;
    }

    public override void Obtain(bool pIsPurchasedNew)
    {
        TallenorDressAssetManager.SharedManager.UnlockDressModelPack(mModelPacks, pIsPurchasedNew);
    }
}
