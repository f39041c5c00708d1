/*
 * Carries the scene name and duration for a successful unload; the new SceneName hides the base
 * property, which base-typed references still read.
 */
namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 撤销虚拟实验场景成功时激发
    /// </summary>
    public class UnloadSceneSuccessEventArgs : PlayerEventArgs
    {
        public UnloadSceneSuccessEventArgs(string sceneName, float duration)
        {
            SceneName = sceneName;
            Duration = duration;
        }

        public new string SceneName { get; private set; }
        public float Duration { get; private set; }
    }
}
