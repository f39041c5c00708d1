/*
 * Carries the scene name and error text for a failed load; the new SceneName hides the base
 * property, which base-typed references still read.
 */
namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 加载虚拟实验场景失败时激发
    /// </summary>
    public class LoadSceneFailureEventArgs : PlayerEventArgs
    {
        public LoadSceneFailureEventArgs(string sceneName, string errorMessage)
        {
            SceneName = sceneName;
            ErrorMessage = errorMessage;
        }

        public new string SceneName { get; private set; }
        public string ErrorMessage { get; private set; }
    }
}
