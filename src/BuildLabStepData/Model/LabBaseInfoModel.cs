namespace BuildLabStepData.Model
{
    /// <summary>
    /// 课件规则文件的基础信息
    /// </summary>
    public class LabBaseInfoModel
    {
    }
}
