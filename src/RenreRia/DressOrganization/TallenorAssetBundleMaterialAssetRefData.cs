using System;
using UnityEngine;
using RenreRia.GlobalCommon;

namespace RenreRia.DressOrganization
{
/// <summary>
/// Asset bundle  asset reference data.
/// </summary>
/// <description>Continue url, version</description>

	public class TallenorAssetBundleMaterialAssetRefData : TallenorAssetBundleAssetRefData<Material>
	{
		public TallenorAssetBundleMaterialAssetRefData(string pUrl, int pVersion)
			: base(pUrl, pVersion)
		{
		}
		
		/// <summary>
		/// Re-binds the material to the shader of the same name in the running build; if none is
		/// found, the bundled shader stays.
		/// </summary>
		protected override void ObtainDatasFromWWW(WWW pWWW)
		{
			// Call base method.
			base.ObtainDatasFromWWW(pWWW);
			
			// Update shader.
			Shader shader = Shader.Find(mRCAssetObject.ObjectEntity.shader.name);
			if (shader != null)
			{
				mRCAssetObject.ObjectEntity.shader = shader;
			}
		}

    /// <summary>
    /// Same shader re-binding for materials loaded from resources.
    /// </summary>
    protected override void ObtainDatasFromWWW(UnityEngine.Object obj)
    {
        // Call base method.
        base.ObtainDatasFromWWW(obj);

        // Update shader.
        Shader shader = Shader.Find(mRCAssetObject.ObjectEntity.shader.name);
        if (shader != null)
        {
            mRCAssetObject.ObjectEntity.shader = shader;
        }
    }
}
}
