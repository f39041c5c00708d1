/*
 * Carries the scene name and load progress; the new SceneName hides the base property, which
 * base-typed references still read.
 */
namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 加载虚拟实验场景更新时激发
    /// </summary>
    public class LoadSceneUpdateEventArgs : PlayerEventArgs
    {
        public LoadSceneUpdateEventArgs(string sceneName, float progress)
        {
            SceneName = sceneName;
            Progress = progress;
        }

        public new string SceneName { get; private set; }
        public float Progress { get; private set; }
    }
}
