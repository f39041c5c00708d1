/*
 * Base type that holds only the code of a resource another item depends on; subclasses set it.
 */
namespace VLabPlatform
{
    /// <summary>
    /// 资源依赖：依赖的资源或器材的编码
    /// </summary>
    public abstract class AbstractDependency
    {
        public string Code { get; protected set; }
    }
}
