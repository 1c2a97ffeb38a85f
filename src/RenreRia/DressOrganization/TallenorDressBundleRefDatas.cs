/*
 * Wraps the two kinds of dress bundles: a model pack's GameObject, from which item models and
 * textures are taken, and a style pack's icon atlas. Each path joins a fixed directory, the pack
 * name and an extension. The model pack counts the users of each texture and reports itself in use
 * while any count is above zero.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RenreRia.DressOrganization
{
	/// <summary>
	/// A model pack: one object with a child model per item, whose materials hold the pack's textures.
	/// </summary>
	public class TallenorDressModelPackBundleRefData : TallenorAssetBundleAssetRefData<GameObject>
	{
		/// <summary>
		/// Texture name to use count. UseTexture adds one; UnuseTexture removes one but never goes
		/// below zero.
		/// </summary>
		private readonly Dictionary<string, int> mTextureReferences = new Dictionary<string, int>();

		public TallenorDressModelPackBundleRefData(TallenorDressModelPackInfo pPackInfo, int pVersion)
			: base(TallenorDressAssetHelper.DressBundleModelPackDirectory + pPackInfo.name + TallenorDressAssetHelper.DressBundleModelExtension, pVersion)
		{
			ModelPackInfo = pPackInfo;
		}

		public TallenorDressModelPackInfo ModelPackInfo { get; private set; }

		/// <summary>
		/// The model of an item, or null while the pack is not loaded.
		/// </summary>
		public GameObject FindModel(string pModelItem)
		{
			if (mRCAssetObject == null)
			{
				return null;
			}
			// With a plain name, Transform.Find matches only a direct child of the pack's root
			// object.
			Transform tModel = mRCAssetObject.ObjectEntity.transform.Find(pModelItem);
			return tModel != null ? tModel.gameObject : null;
		}

		public Texture UseTexture(string pTextureName)
		{
			if (mRCAssetObject == null)
			{
				return null;
			}
			// Inactive children are searched too. The first material whose main texture has that
			// name wins; a miss returns null and leaves the counts unchanged.
			foreach (Renderer tRenderer in mRCAssetObject.ObjectEntity.GetComponentsInChildren<Renderer>(true))
			{
				foreach (Material tMaterial in tRenderer.sharedMaterials)
				{
					if (tMaterial != null && tMaterial.mainTexture != null && tMaterial.mainTexture.name == pTextureName)
					{
						int tCount;
						mTextureReferences.TryGetValue(pTextureName, out tCount);
						mTextureReferences[pTextureName] = tCount + 1;
						return tMaterial.mainTexture;
					}
				}
			}
			return null;
		}

		public void UnuseTexture(string pTextureName)
		{
			int tCount;
			if (mTextureReferences.TryGetValue(pTextureName, out tCount) && tCount > 0)
			{
				mTextureReferences[pTextureName] = tCount - 1;
			}
		}

		protected override bool HasUsingDatas
		{
			get
			{
				// Any texture still counted keeps the pack in use; with none counted, the base
				// class decides.
				foreach (int tCount in mTextureReferences.Values)
				{
					if (tCount > 0)
					{
						return true;
					}
				}
				return base.HasUsingDatas;
			}
		}
	}

	/// <summary>
	/// The atlas of a style pack's icons.
	/// </summary>
	public class TallenorDressIconPackBundleRefData : TallenorAssetBundleUiAtlasAssetRefData
	{
		public TallenorDressIconPackBundleRefData(TallenorDressIconPackInfo pPackInfo, int pVersion)
			: base(TallenorDressAssetHelper.DressBundleStylePackDirectory + pPackInfo.name + TallenorDressAssetHelper.DressBundleUiAtlasExtension, pVersion)
		{
			IconPackInfo = pPackInfo;
		}

		public TallenorDressIconPackInfo IconPackInfo { get; private set; }

		public UIAtlas UseUiAtlas(string pAtlasName)
		{
			return UseAsset();
		}
	}
}
