/*
 * Immutable records for a drug entry: its code, plus metadata that pairs the container equipment
 * dependency with the parsed drug configuration. The constructors are internal and store the
 * values as given, without null checks.
 */
namespace VLabPlatform
{
    /// <summary>
    /// 资源中心的药品条目
    /// </summary>
    public class ModuleDrugData
    {
        internal ModuleDrugData(string code, DrugMetaData metaData)
        {
            Code = code;
            MetaData = metaData;
        }

        public string Code { get; private set; }

        public DrugMetaData MetaData { get; private set; }
    }

    /// <summary>
    /// 药品元数据：盛放它的器材与药品配置
    /// </summary>
    public class DrugMetaData
    {
        internal DrugMetaData(AbstractDependency dependentEquipment, AbstractDrugCfg drugCfg)
        {
            DependentEquipment = dependentEquipment;
            DrugCfg = drugCfg;
        }

        /// <summary> 盛放药品的器材 </summary>
        public AbstractDependency DependentEquipment { get; private set; }

        public AbstractDrugCfg DrugCfg { get; private set; }
    }
}
