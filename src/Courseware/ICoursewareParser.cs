using System;
using System.Collections.Generic;
using VLabPlatform;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// 课件内容解析：列出课件所需的器材与药品资源
    /// </summary>
    public interface ICoursewareParser
    {
        /// <summary> 解包课件(.lab)并列出其所需资源 </summary>
        bool ParseResByCourse(string courseFile, out List<LabResource> labResources);

        /// <summary> 异步解包课件(.lab)并列出其所需资源，回调在主线程 </summary>
        void ParseResByCourseAsync(string courseFile, Action<bool, List<LabResource>> finishedCallback);

        /// <summary> 从课件数据文件(main.ndlab)列出所需资源 </summary>
        bool ParseResByContent(string courseContentFile, out List<LabResource> labResources);

        /// <summary> 异步从课件数据文件(main.ndlab)列出所需资源，回调在主线程 </summary>
        void ParseResByContentAsync(string courseContentFile, Action<bool, List<LabResource>> finishedCallback);
    }
}
