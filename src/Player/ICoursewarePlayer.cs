using System;
using RalvoRo.PlayerCore.Courseware;
using UnityEngine;
using VLabPlatform;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary> 课件播放器 </summary>
    public interface ICoursewarePlayer
    {
        #region Event

        /// <summary> 开启播放器成功回调（正常启动后的播放器参数）</summary>
        [Obsolete]
        event EventHandler<OpenPlayerSuccessEventArgs> OpenPlayerSuccessHandler;
        /// <summary> 开启播放器失败回调 </summary>
        [Obsolete]
        event EventHandler<OpenPlayerFailureEventArgs> OpenPlayerFailureHandler;
        /// <summary> 开启播放器开始回调（提供CustomEnvironment参数）</summary>
        [Obsolete]
        event EventHandler<OpenPlayerBeginEventArgs> OpenPlayerBeginHandler;
        /// <summary> 开启播放器进度回调 </summary>
        [Obsolete]
        event EventHandler<OpenPlayerProgressEventArgs> OpenPlayerProgressHandler;
        
        /// <summary> 开启播放器成功回调（正常启动后的播放器参数）</summary>
        event EventHandler<OpenCoursewareSuccessEventArgs> OpenCoursewareSuccessHandler;
        /// <summary> 开启播放器失败回调 </summary>
        event EventHandler<OpenCoursewareFailureEventArgs> OpenCoursewareFailureHandler;
        /// <summary> 开启播放器开始回调（提供CustomEnvironment参数）</summary>
        event EventHandler<OpenCoursewareBeginEventArgs> OpenCoursewareBeginHandler;
        /// <summary> 课程解析完成，func根据解析的信息加载不同的课程数据 </summary>
        event EventHandler<OpenCoursewareParsedEventArgs> OpenCoursewareParsedHandler;
        /// <summary> 开启播放器进度回调 </summary>
        event EventHandler<OpenCoursewareProgressEventArgs> OpenCoursewareProgressHandler;

        /// <summary> 关闭播放器成功回调</summary>
        [Obsolete]
        event EventHandler<ClosePlayerSuccessEventArgs> ClosePlayerSuccessHandler;
        /// <summary> 关闭播放器失败回调</summary>
        [Obsolete]
        event EventHandler<ClosePlayerFailureEventArgs> ClosePlayerFailureHandler;
        /// <summary> 关闭播放器开始回调（提供CustomEnvironment参数）</summary>
        [Obsolete]
        event EventHandler<ClosePlayerBeginEventArgs> ClosePlayerBeginHandler;
        /// <summary> 关闭播放器进度回调 </summary>
        [Obsolete]
        event EventHandler<ClosePlayerProgressEventArgs> ClosePlayerProgressHandler;
        
        /// <summary> 关闭播放器成功回调</summary>
        event EventHandler<CloseCoursewareSuccessEventArgs> CloseCoursewareSuccessHandler;
        /// <summary> 关闭播放器失败回调</summary>
        event EventHandler<CloseCoursewareFailureEventArgs> CloseCoursewareFailureHandler;
        /// <summary> 关闭播放器开始回调（提供CustomEnvironment参数）</summary>
        event EventHandler<CloseCoursewareBeginEventArgs> CloseCoursewareBeginHandler;
        /// <summary> 关闭播放器进度回调 </summary>
        event EventHandler<CloseCoursewareProgressEventArgs> CloseCoursewareProgressHandler;
        
        /// <summary> 进入播放器 </summary>
        event EventHandler<EnterPlayerEventArgs> EnterPlayerHandler;
        /// <summary> 退出播放器 </summary>
        event EventHandler<ExitPlayerEventArgs> ExitPlayerHandler;
        #endregion


        /// <summary> 获取播放器设置 </summary>
        ICoursePlayerSettings PlayerSettings { get; }

        /// <summary> 获取课件管理器 </summary>
        ICoursewareManager CourseMgr { get; }

        /// <summary> 获取自定义环境配置 </summary>
        CustomEnvironment Environment { get; }

        /// <summary> 获取当前播放器环境 </summary>
        PlayModel CurPlayModel { get; }

        /// <summary> 获取自定义播放类型 </summary>
        int CustomPlayType { get; }

        /// <summary> 是否正在工作中（非空闲状态） </summary>
        bool IsWorking { get; }

        /// <summary> 开启播放器 </summary>
        [Obsolete]
        void OpenPlayer(PlayModel playModel, int customPlayType);

        /// <summary> 关闭播放器 </summary>
        [Obsolete]
        void ClosePlayer();

        /// <summary> 进入播放器 </summary>
        void EnterPlayer(PlayModel playModel, int customPlayType, Vector3 tableCenter, Vector2 tableSize,
            Transform equipRoot);

        /// <summary> 退出播放器 </summary>
        void ExitPlayer();

        /// <summary> 开启课件 </summary>
        void OpenCourseware(string labFilePath);

        /// <summary> 重新加载课件 </summary>
        void ReopenCourseware();

        /// <summary> 重建课件 </summary>
        void RebuildCourseware(Action<bool> callback);

        /// <summary> 关闭课件 </summary>
        void CloseCourseware();

        /// <summary> 解包课件 </summary>
        bool UnpackCourseware(string labFilePath);

        /// <summary> 解包课件 </summary>
        void UnpackCoursewareAsync(string labFilePath, Action<bool> callback);

        /// <summary> 加载课件 </summary>
        bool LoadCourseware(string labFilePath);

        /// <summary> 加载课件 </summary>
        void LoadCoursewareAsync(string labFilePath, Action<bool> callback);

        /// <summary> 构建课件 </summary>
        void BuildCoursewareAsync(Action<bool> callback);
        
        /// <summary> 解析课程lab文件头，并通过回调拿到头模型数据。 </summary>
        void ParseCourseware(string labFilePath, Action<CourseModel> finishedCallback, Action<string> errorCallback);

        /// <summary> 解析课程lab文件体，并通过回调拿到课程数据。 </summary>
        void ParseCourseContent(string labFilePath, Action<CourseContent> finishedCallback, Action<string> errorCallback);

        /// <summary> 保存课件 </summary>
        void SaveCourseware(string dstDirPath, string fileName, Action<bool> finishedCallback, Action<float> progressCallback, Action<string> errorCallback);
    }
}
