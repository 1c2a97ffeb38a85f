using System;
using UnityEngine;
using RenreRia.GlobalCommon;

namespace RenreRia.DressOrganization
{
/// <summary>
/// asset bundle ui atlas asset reference data.
/// </summary>
/// <description>Continue url, version</description>

	public class TallenorAssetBundleUiAtlasAssetRefData : TallenorAssetBundleAssetRefData<UIAtlas>
	{
		public TallenorAssetBundleUiAtlasAssetRefData(string pUrl, int pVersion)
			: base(pUrl, pVersion)
		{
		}
		
		/// <summary>
		/// The atlas draws through spriteMaterial, so that shader is re-bound by name to the one in
		/// the running build; an unknown name keeps the bundled shader.
		/// </summary>
		protected override void ObtainDatasFromWWW(WWW pWWW)
		{
			// Call base method.
			base.ObtainDatasFromWWW(pWWW);
			
			// Update shader.
			Shader shader = Shader.Find(mRCAssetObject.ObjectEntity.spriteMaterial.shader.name);
			if (shader != null)
			{
				mRCAssetObject.ObjectEntity.spriteMaterial.shader = shader;
			}
		}

    /// <summary>
    /// Same re-binding for atlases loaded from resources.
    /// </summary>
    protected override void ObtainDatasFromWWW(UnityEngine.Object obj)
    {
        // Call base method.
        base.ObtainDatasFromWWW(obj);

        // Update shader.
        Shader shader = Shader.Find(mRCAssetObject.ObjectEntity.spriteMaterial.shader.name);
        if (shader != null)
        {
            mRCAssetObject.ObjectEntity.spriteMaterial.shader = shader;
        }
    }
}
}
