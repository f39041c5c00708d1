/*
 * Immutable equipment entry that bundles metadata, module resources, menu settings, manuals and
 * illustrations. Null manual or illustration collections become empty lists, so callers can
 * enumerate them without checking.
 */
using System.Collections.Generic;

namespace VLabPlatform
{
    /// <summary>
    /// 资源中心的器材条目
    /// </summary>
    public class ModuleEquipmentData
    {
        internal ModuleEquipmentData(AbstractEquipmentMetaData metaData, ModuleData moduleData, MenuData menuData,
            ICollection<IntroduceMetaData> introduces, ICollection<IllustrationMetaData> illustrations)
        {
            MetaData = metaData;
            ModuleData = moduleData;
            MenuData = menuData;
            Introduces = introduces ?? new List<IntroduceMetaData>();
            Illustrations = illustrations ?? new List<IllustrationMetaData>();
        }

        /// <summary>
        /// Code is read from MetaData on every access rather than stored, so this getter requires
        /// the metadata passed to the constructor to be non-null.
        /// </summary>
        public string Code
        {
            get { return MetaData.Code; }
        }

        public AbstractEquipmentMetaData MetaData { get; private set; }

        public ModuleData ModuleData { get; private set; }

        public MenuData MenuData { get; private set; }

        /// <summary> 说明书 </summary>
        public ICollection<IntroduceMetaData> Introduces { get; private set; }

        /// <summary> 图示 </summary>
        public ICollection<IllustrationMetaData> Illustrations { get; private set; }
    }
}
