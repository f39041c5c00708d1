using Autofac;
using RalvoRo.LabFramework;

namespace PlayerHost
{
    /// <summary>
    /// The application's own runtime facts, registered the way the application registers them.
    /// </summary>
    [Register(Singleton = true)]
    public class HostApplication : IVLabCommon
    {
        public bool UseLocalResource
        {
            get { return false; }
        }

        public ApplicationType ApplicationType
        {
            get { return ApplicationType.PlayerCore; }
        }
    }
}
