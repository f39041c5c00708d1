using System;
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 关闭课件成功事件
    /// </summary>
    public class CloseCoursewareSuccessEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="labName">实验名称</param>
        /// <param name="duration">持续时间</param>
        public CloseCoursewareSuccessEventArgs(string labName, float duration)
        {
            // Values are stored as passed; a null or empty lab name is not rejected here.
            LabName = labName;
            Duration = duration;
        }

        /// <summary>
        /// 实验名称
        /// </summary>
        public string LabName
        {
            // Get-only, so it can be set only in the constructor and stays fixed for every handler
            // that receives these args.
            get;
        }

        /// <summary>
        /// 持续时间
        /// </summary>
        public float Duration
        {
            // The same value reaches all listeners; no unit or range is enforced by this class.
            get;
        }
    }

    /// <summary>
    /// 关闭课件失败事件
    /// </summary>
    public class CloseCoursewareFailureEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="labName">实验名称</param>
        /// <param name="errorMessage">错误信息</param>
        public CloseCoursewareFailureEventArgs(string labName, string errorMessage)
        {
            // Failure is reported as message text rather than an exception; the text is kept as
            // given, including null.
            LabName = labName;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// 实验名称
        /// </summary>
        public string LabName
        {
            get;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get;
        }
    }

    /// <summary>
    /// 关闭课件开始事件
    /// </summary>
    public class CloseCoursewareBeginEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="labName">实验名称</param>
        public CloseCoursewareBeginEventArgs(string labName)
        {
            // Begin args carry only the name; timing and outcome come in the matching success or
            // failure args.
            LabName = labName;
        }

        /// <summary>
        /// 实验名称
        /// </summary>
        public string LabName
        {
            get;
        }
    }

    /// <summary>
    /// 关闭课件进度事件
    /// </summary>
    public class CloseCoursewareProgressEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="labName">实验名称</param>
        /// <param name="progress">当前进度</param>
        public CloseCoursewareProgressEventArgs(string labName, float progress)
        {
            // Progress is stored unchecked; nothing here clamps it to a range.
            LabName = labName;
            Progress = progress;
        }

        /// <summary>
        /// 实验名称
        /// </summary>
        public string LabName
        {
            get;
        }

        /// <summary>
        /// 当前进度
        /// </summary>
        public float Progress
        {
            get;
        }
    }

    /// <summary>
    /// 关闭课件器成功事件
    /// </summary>
    public class ClosePlayerSuccessEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="duration">持续时间</param>
        public ClosePlayerSuccessEventArgs(float duration)
        {
            // Player-level args carry no lab name, unlike the courseware args.
            Duration = duration;
        }

        /// <summary>
        /// 持续时间
        /// </summary>
        public float Duration
        {
            get;
        }
    }

    /// <summary>
    /// 关闭课件器失败事件
    /// </summary>
    public class ClosePlayerFailureEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="errorMessage">错误信息</param>
        public ClosePlayerFailureEventArgs(string errorMessage)
        {
            // Message is stored as given; no default text is substituted for null or empty input.
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get;
        }
    }

    /// <summary>
    /// 关闭课件器开始事件
    /// </summary>
    public class ClosePlayerBeginEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ClosePlayerBeginEventArgs()
        {
        }
    }

    /// <summary>
    /// 关闭课件器进度事件
    /// </summary>
    public class ClosePlayerProgressEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="progress">当前进度</param>
        public ClosePlayerProgressEventArgs(float progress)
        {
            // Stored unchecked, like the courseware progress value.
            Progress = progress;
        }

        /// <summary>
        /// 当前进度
        /// </summary>
        public float Progress
        {
            get;
        }
    }

    /// <summary>
    /// 进入播放器事件
    /// </summary>
    public class EnterPlayerEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isSuccess">是否成功</param>
        public EnterPlayerEventArgs(bool isSuccess)
        {
            // One args type serves both outcomes, told apart by this flag rather than by separate
            // success and failure classes.
            IsSuccess = isSuccess;
        }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess
        {
            get;
            // Unlike the other args, this has a private setter, so code inside this class could
            // still change it after construction.
            private set;
        }
    }

    /// <summary>
    /// 退出播放器事件
    /// </summary>
    public class ExitPlayerEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="isSuccess">是否成功</param>
        public ExitPlayerEventArgs(bool isSuccess)
        {
            // Same shape as the enter args: outcome is a flag, not a separate type.
            IsSuccess = isSuccess;
        }

        /// <summary>
        /// 是否成功
        /// </summary>
        public bool IsSuccess
        {
            get;
            // Private setter, so only this class can reassign the flag after construction.
            private set;
        }
    }

    /// <summary>
    /// 打开课件成功事件
    /// </summary>
    public class OpenCoursewareSuccessEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="labName">实验名称</param>
        /// <param name="duration">持续时间</param>
        public OpenCoursewareSuccessEventArgs(string labName, float duration)
        {
            LabName = labName;
            Duration = duration;
        }

        /// <summary>
        /// 实验名称
        /// </summary>
        public string LabName
        {
            get;
        }

        /// <summary>
        /// 持续时间
        /// </summary>
        public float Duration
        {
            get;
        }
    }

    /// <summary>
    /// 打开课件失败事件
    /// </summary>
    public class OpenCoursewareFailureEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="labName">实验名称</param>
        /// <param name="errorMessage">错误信息</param>
        public OpenCoursewareFailureEventArgs(string labName, string errorMessage)
        {
            // Both values are stored unchecked; a null message is passed through to handlers.
            LabName = labName;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// 实验名称
        /// </summary>
        public string LabName
        {
            get;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get;
        }
    }

    /// <summary>
    /// 打开课件开始事件
    /// </summary>
    public class OpenCoursewareBeginEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="labName">实验名称</param>
        public OpenCoursewareBeginEventArgs(string labName)
        {
            LabName = labName;
        }

        /// <summary>
        /// 实验名称
        /// </summary>
        public string LabName
        {
            get;
        }
    }

    /// <summary>
    /// 打开课件解析事件
    /// </summary>
    public class OpenCoursewareParsedEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="labName">实验名称</param>
        public OpenCoursewareParsedEventArgs(string labName)
        {
            // Carries only the name, like the begin args.
            LabName = labName;
        }

        /// <summary>
        /// 实验名称
        /// </summary>
        public string LabName
        {
            get;
        }
    }

    /// <summary>
    /// 打开课件进度事件
    /// </summary>
    public class OpenCoursewareProgressEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="labName">实验名称</param>
        /// <param name="progress">当前进度</param>
        public OpenCoursewareProgressEventArgs(string labName, float progress)
        {
            LabName = labName;
            Progress = progress;
        }

        /// <summary>
        /// 实验名称
        /// </summary>
        public string LabName
        {
            get;
        }

        /// <summary>
        /// 当前进度
        /// </summary>
        public float Progress
        {
            get;
        }
    }

    /// <summary>
    /// 打开播放器成功事件
    /// </summary>
    public class OpenPlayerSuccessEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="duration">持续时间</param>
        public OpenPlayerSuccessEventArgs(float duration)
        {
            // Player-level success has no lab name, only the duration.
            Duration = duration;
        }

        /// <summary>
        /// 持续时间
        /// </summary>
        public float Duration
        {
            get;
        }
    }

    /// <summary>
    /// 打开播放器失败事件
    /// </summary>
    public class OpenPlayerFailureEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="errorMessage">错误信息</param>
        public OpenPlayerFailureEventArgs(string errorMessage)
        {
            // Stored as given; no fallback message is supplied.
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage
        {
            get;
        }
    }

    /// <summary>
    /// 打开播放器开始事件
    /// </summary>
    public class OpenPlayerBeginEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public OpenPlayerBeginEventArgs()
        {
        }
    }

    /// <summary>
    /// 打开播放器进度事件
    /// </summary>
    public class OpenPlayerProgressEventArgs : PlayerEventArgs
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="progress">当前进度</param>
        public OpenPlayerProgressEventArgs(float progress)
        {
            // Stored unchecked; nothing here clamps it to a range.
            Progress = progress;
        }

        /// <summary>
        /// 当前进度
        /// </summary>
        public float Progress
        {
            get;
        }
    }
}
