using System;

namespace Autofac
{
    /// <summary>
    /// 标记需要注册到容器的类：自身及其实现的接口共用一个注册
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        /// <summary>
        /// 是否单例
        /// </summary>
        public bool Singleton { get; set; }
    }
}
