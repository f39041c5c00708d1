namespace VLabPlatform
{
    /// <summary>
    /// 器材类型（课件代码中只以别名引用）
    /// </summary>
    public enum EquipType
    {
    }

    /// <summary>
    /// 器材组类型（课件代码中只以别名引用）
    /// </summary>
    public enum EquipGroupType
    {
    }
}
