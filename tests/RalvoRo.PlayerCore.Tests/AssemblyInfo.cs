using System.Runtime.CompilerServices;
using Xunit;

// The engine, the container and the singletons are process-wide, as in Unity: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalvoRo.PlayerCore.Tests
{
    internal static class HostAssembly
    {
        /// <summary>
        /// Loads the host's assembly before any test runs, as Unity loads every assembly at start, so the container
        /// (built from the loaded assemblies on first use) always holds the application's registrations.
        /// </summary>
        [ModuleInitializer]
        internal static void Load()
        {
            RuntimeHelpers.RunClassConstructor(typeof(PlayerHost.HostApplication).TypeHandle);
        }
    }
}
