/*
 * Holds the process-wide Autofac container, built once on first access by scanning every loaded
 * assembly except those whose names start with a skipped prefix or appear in SceneInitializer's
 * third-party list. Access uses double-checked locking: a volatile read returns an existing
 * container without locking, and only the first caller under the lock builds it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace Autofac
{
    /// <summary>
    /// 全局依赖注入容器，首次使用时扫描已加载的程序集并构建
    /// </summary>
    public static class DependencyInjection
    {
        private static IContainer container;

        private static readonly object syncRoot = new object();

        // 与 SceneInitializer 相同的跳过规则
        private static readonly string[] skippedPrefixes = { "Unity", "System", "mscorlib", "BulletUnity", "I18", "Mono" };

        private const string SceneInitializerTypeName = "RalvoRo.PlayerCore.Player.SceneInitializer";

        private const string ThirdPartDllsFieldName = "_thirdPartDlls";

        public static IContainer Container
        {
            get
            {
                IContainer current = Volatile.Read(ref container);
                if (current != null)
                    return current;

                lock (syncRoot)
                {
                    if (container == null)
                        Volatile.Write(ref container, Build());

                    return container;
                }
            }
        }

        private static IContainer Build()
        {
            var helper = new AutofacHelper();
            var builder = new ContainerBuilder();
            ICollection<string> thirdPartDlls = GetThirdPartDlls();

            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                string name = assembly.GetName().Name;
                if (IsSkipped(name, thirdPartDlls))
                    continue;

                helper.RegisterAssembly(assembly, builder);
            }

            IContainer built = builder.Build();

            // 容器可以解析自身
            var selfBuilder = new ContainerBuilder();
            // Externally owned, so the container's disposal tracking leaves this instance alone;
            // Update adds the registration to the container already built.
            selfBuilder.RegisterInstance(built).ExternallyOwned();
            selfBuilder.Update(built);

            return built;
        }

        private static bool IsSkipped(string name, ICollection<string> thirdPartDlls)
        {
            if (string.IsNullOrEmpty(name))
                return true;

            foreach (string prefix in skippedPrefixes)
            {
                // Ordinal, case-sensitive prefix match: System.Core and UnityEngine.CoreModule are
                // skipped, while a name starting with lower-case system would not be.
                if (name.StartsWith(prefix, StringComparison.Ordinal))
                    return true;
            }

            return thirdPartDlls.Contains(name);
        }

        // 第三方程序集列表由 SceneInitializer 维护，这里读取它以保持一致
        private static ICollection<string> GetThirdPartDlls()
        {
            // The type and field are found by name; if either is missing or the field is not a
            // string-to-bool dictionary, nothing beyond the prefixes is skipped. Only the keys are
            // used, whatever their bool value.
            Type sceneInitializerType = typeof(DependencyInjection).Assembly.GetType(SceneInitializerTypeName);
            FieldInfo field = sceneInitializerType?.GetField(ThirdPartDllsFieldName, BindingFlags.Static | BindingFlags.NonPublic);
            var dlls = field?.GetValue(null) as IDictionary<string, bool>;
            if (dlls == null)
                return Array.Empty<string>();

            return new HashSet<string>(dlls.Keys);
        }
    }
}
