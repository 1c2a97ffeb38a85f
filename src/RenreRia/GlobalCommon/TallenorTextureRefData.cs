/*
 * Keeps a loaded texture in a wrapper that tracks references. Both load paths let the base class
 * handle the source first and then wrap the texture. UseTexture adds a reference and returns the
 * texture, and UnuseTexture removes one. While references remain, HasUsingDatas reports the data
 * as in use, and CleanUnusedDatas drops the wrapper once none are left.
 */
using UnityEngine;
using System;

namespace RenreRia.GlobalCommon
{
    public class TallenorTextureRefData : TallenorAssetRefData
    {
        protected TallenorRCObject<Texture2D> mRCTexture;

        public TallenorTextureRefData(string pUrl, int pVersion)
            : base(pUrl, pVersion)
        {
            mRCTexture = null;
        }

        protected override void ObtainDatasFromWWW(WWW pWWW)
        {
            base.ObtainDatasFromWWW(pWWW);
            mRCTexture = new TallenorRCObject<Texture2D>(pWWW.texture);
        }

        protected override void ObtainDatasFromWWW(UnityEngine.Object obj)
        {
            base.ObtainDatasFromWWW(obj);
            mRCTexture = new TallenorRCObject<Texture2D>((Texture2D)obj);
        }

        #region Status
        protected override bool HasUsingDatas
        {
            get
            {
                return (mRCTexture != null && mRCTexture.hasReferences) || base.HasUsingDatas;
            }
        }
        #endregion

        protected override void CleanUnusedDatas()
        {
            if (mRCTexture != null && !mRCTexture.hasReferences)
                mRCTexture = null;
            base.CleanUnusedDatas();
        }

        /// <summary>
        /// Returns null before any load, or after CleanUnusedDatas has dropped the wrapper. Each
        /// non-null result needs one matching UnuseTexture call, or the texture keeps counting as
        /// in use.
        /// </summary>
        public Texture2D UseTexture()
        {
            if (mRCTexture == null)
                return null;

            mRCTexture.Reference();
            return mRCTexture.ObjectEntity;
        }

        public void UnuseTexture()
        {
            if (mRCTexture == null)
                return;

            mRCTexture.Unreference();
        }
    }
}
