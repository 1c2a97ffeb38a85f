/*
 * Supplies the fixed relative paths, config file name and file extensions for locating dress asset
 * bundles, as read-only static string properties. Every folder property is built from
 * DressBundleRootDirectory, so that one root string decides where the info folder and all five
 * pack folders point. Folder values end in a slash and extensions start with a dot, so a caller
 * can join them with a bare name without adding separators.
 */
using UnityEngine;

namespace RenreRia.DressOrganization
{
    /// <summary>
    /// 服装路径帮助类
    /// </summary>
    public class TallenorDressAssetHelper
    {
        /// <summary>
        /// 服装资源根目录
        /// </summary>
        public static string DressBundleRootDirectory{
            get{
                // Changing this root moves every directory property below, since each one
                // concatenates onto it.
                return "assetbundles_android/";
            }
        }

        /// <summary>
        /// 全局配置文件所在文件夹
        /// </summary>
        public static string DressBundleInfoDirectory
        {
            get
            {
                // The concatenation runs on every get and yields "assetbundles_android/infos/".
                return DressBundleRootDirectory + "infos/";
            }
        }

        /// <summary>
        /// 套装所在文件夹
        /// </summary>
        public static string DressBundleStylePackDirectory
        {
            get
            {
                return DressBundleRootDirectory + "styles/";
            }
        }

        /// <summary>
        /// 模型包所在文件夹
        /// </summary>
        public static string DressBundleModelPackDirectory
        {
            get
            {
                return DressBundleRootDirectory + "models/";
            }
        }

        /// <summary>
        /// 皮肤包所在文件夹
        /// </summary>
        public static string DressBundleSkinPackDirectory
        {
            get
            {
                return DressBundleRootDirectory + "skins/";
            }
        }

        /// <summary>
        /// 插槽包所在文件夹
        /// </summary>
        public static string DressBundleSlotPackDirectory
        {
            get
            {
                return DressBundleRootDirectory + "slots/";
            }
        }

        /// <summary>
        /// 背景资源所在文件夹
        /// </summary>
        public static string DressBundleBackgroundDirectory
        {
            get
            {
                return DressBundleRootDirectory + "bgs/";
            }
        }


        /// <summary>
        /// 全局配置文件名
        /// </summary>
        public static string DressBundleInfoName
        {
            get
            {
                // The name has no extension, so joining DressBundleInfoDirectory, this name and
                // DressBundleInfoExtension gives "assetbundles_android/infos/global_info.infab".
                return "global_info";
            }
        }

        /// <summary>
        /// 全局配置文件名的后缀
        /// </summary>
        public static string DressBundleInfoExtension
        {
            get
            {
                return ".infab";
            }
        }

        /// <summary>
        /// UIAtlas 资源的后缀。
        /// </summary>
        public static string DressBundleUiAtlasExtension
        {
            get
            {
                // The four asset-type extensions here all differ from each other and from
                // ".infab".
                return ".atlab";
            }
        }

        /// <summary>
        /// Texture 资源的后缀
        /// </summary>
        public static string DressBundleTextureExtension
        {
            get
            {
                return ".texab";
            }
        }

        /// <summary>
        /// Model 资源的后缀
        /// </summary>
        public static string DressBundleModelExtension
        {
            get
            {
                return ".modab";
            }
        }

        /// <summary>
        /// Material 资源的后缀
        /// </summary>
        public static string DressBundleMaterialExtension
        {
            get
            {
                // As with the other extensions, the leading dot is included, so "body" + ".matab"
                // gives "body.matab".
                return ".matab";
            }
        }
    }
}
