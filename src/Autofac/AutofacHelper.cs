/*
 * Finds every concrete, non-generic class marked with [Register] in an assembly and adds it to an
 * Autofac builder as itself and as each interface it implements, as single instance when the
 * attribute asks. Dynamic assemblies and those that cannot reference the attribute are passed
 * over, and types that fail to load are left out while the rest are still registered.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Autofac
{
    /// <summary>
    /// 扫描程序集，把带 [Register] 的类注册到容器
    /// </summary>
    public class AutofacHelper
    {
        public AutofacHelper()
        {
        }

        /// <summary>
        /// 注册程序集中所有带 [Register] 的类（包括 internal 类），自身与其接口共用一个注册
        /// </summary>
        internal void RegisterAssembly(Assembly assembly, ContainerBuilder builder)
        {
            if (assembly == null)
                throw new ArgumentNullException(nameof(assembly));
            if (builder == null)
                throw new ArgumentNullException(nameof(builder));

            if (assembly.IsDynamic || !CanUseRegisterAttribute(assembly))
                return;

            foreach (Type type in GetLoadableTypes(assembly))
            {
                if (!type.IsClass)
                    continue;

                // Inherit is false, so a subclass of a marked class is registered only if it
                // carries the attribute itself.
                var attribute = type.GetCustomAttribute<RegisterAttribute>(false);
                if (attribute == null)
                    continue;

                if (type.IsAbstract || type.ContainsGenericParameters)
                {
                    Debug.LogWarningFormat("[AutofacHelper] {0} can not be registered: it is abstract or generic", type.FullName);
                    continue;
                }

                // One registration serves the class and its interfaces, so a singleton such as
                // HostApplication gives the same instance whether resolved as itself or as
                // IVLabCommon.
                var registration = builder.RegisterType(type).AsSelf().AsImplementedInterfaces();
                if (attribute.Singleton)
                    registration.SingleInstance();
            }
        }

        // 只有引用了声明 RegisterAttribute 的程序集，才可能带有该特性
        private static bool CanUseRegisterAttribute(Assembly assembly)
        {
            Assembly attributeAssembly = typeof(RegisterAttribute).Assembly;
            if (assembly == attributeAssembly)
                return true;

            string attributeAssemblyName = attributeAssembly.GetName().Name;
            return assembly.GetReferencedAssemblies().Any(x => x.Name == attributeAssemblyName);
        }

        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(x => x != null).ToArray();
            }
        }
    }
}
