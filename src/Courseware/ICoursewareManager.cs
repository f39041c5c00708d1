using System;
using System.Collections.Concurrent;
using RalvoRo.PlayerCore.Player;
using UnityEngine;
using UnityEngine.Events;
using VLabPlatform;
using Debug = UnityEngine.Debug;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// The courseware operations the player passes through to. They unpack, load, parse, save and
    /// clear a .lab courseware, and build equipment templates, objects and data. The async variants
    /// report success or the result through their callbacks.
    /// </summary>
    public interface ICoursewareManager
    {
        /// <summary> 获取自定义环境配置 </summary>
        CustomEnvironment Environment { get; }

        /// <summary> 获取当前课件数据 </summary>
        CourseModel CourseModel { get; }

        /// <summary> 重置课件 </summary>
        void ResetCourseware();

        /// <summary> 解包课件 </summary>
        bool UnpackCourseware(string labFilePath);

        /// <summary> 解包课件 </summary>
        void UnpackCoursewareAsync(string labFilePath, Action<bool> callback);

        /// <summary> 加载课件 </summary>
        bool LoadCourseware(string labFilePath);

        /// <summary> 加载课件 </summary>
        void LoadCoursewareAsync(string labFilePath, Action<bool> callback);

        /// <summary> 解析课程lab文件头，并通过回调拿到头模型数据。 </summary>
        void ParseCourseware(string labFilePath, Action<CourseModel> finishedCallback, Action<string> errorCallback);


        /// <summary> 解析课程lab文件体，并通过回调拿到课程数据。 </summary>
        void ParseCourseContent(string labFilePath, Action<CourseContent> finishedCallback, Action<string> errorCallback);

        /// <summary> 保存课件 </summary>
        void SaveCourseware(string dstDirPath, string labName, Action<bool> finishedCallback, Action<float> progressCallback, Action<string> errorCallback);

        /// <summary>
        /// Unlike the load methods, this takes no lab file path.
        /// </summary>
        void CreateCourseware();

        /// <summary> 清除资源 </summary>
        void ClearCoursewareRes(string labFileName);

        /// <summary>
        /// 清除资源
        /// </summary>
        void ClearCurCoursewareRes();

        /// <summary> 检查装备是否一致 </summary>
        bool CheckEquipDataSame(CourseEquipData equipA, CourseEquipData equipB);

        /// <summary> 创建课程数据-装备模板（装备） </summary>
        CourseEquipTemplate CreateEquipTemplate(string guid, CourseEquipObject equipObject);

        /// <summary> 创建课程数据-装备模板（分组模板） </summary>
        CourseEquipTemplate CreateEquipTemplate(string equipCode, int equipTypeId);

        /// <summary>
        /// Builds a template from explicit settings instead of from an existing object, equipment
        /// code or drug data. The other CreateEquipTemplate overloads cover those sources.
        /// </summary>
        CourseEquipTemplate CreateEquipTemplate(CourseEquipTemplateType templateType, bool isNotLimit, int numCount, bool isFixed, CourseEquipData equipData);

        /// <summary> 获取药品数据模型 </summary>
        CourseEquipTemplate CreateEquipTemplate(ModuleDrugData drugData);

        /// <summary> 创建课程数据-装备物体（装备） </summary>
        CourseEquipObject CreateEquipObject(string equipCode, int equipTypeId);

        /// <summary> 创建课程数据-装备物体（已有装备） </summary>
        CourseEquipObject CreateEquipObject(string guid,CourseEquipTemplate equipTemplate, string equipCode, int equipTypeId);

        /// <summary> 创建课程数据-装备物体（拓展lua动态创建装备） </summary>
        CourseEquipObject CreateEquipObject(string guid, string equipCode, int equipTypeId, string extLuaData);
        
        /// <summary> 获取药品数据模型,并设置lua脚本的guid和scriptItemCellID </summary>
        CourseEquipObject CreateDrugObject(ModuleDrugData drugData);
        
        /// <summary> 获取药品数据模型,并设置lua脚本的guid和scriptItemCellID </summary>
        CourseEquipObject CreateDrugObject(AbstractDrugCfg drugCfg);

        /// <summary> 创建装备组 </summary>
        CourseEquipData CreateEquipData(string guid,AbstractEquipmentMetaData metaData);
    }
}
