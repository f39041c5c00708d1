/*
 * Top-level courseware model for format 2.0.0: a version string that starts as "2.0.0", the scene
 * list, shared settings and the resource maps. Each scene bundles camera, steps, teaching info,
 * equipment templates and placed objects, and may also carry 1.0-format teaching info as a JSON
 * string. In a scene, every member except ID and induceData starts as a new instance, so only
 * induceData starts null.
 */
using System.Collections.Generic;

namespace LabModel_2_0_0
{
    /// <summary>
    /// 课件数据(main.ndlab)，2.0.0版本
    /// </summary>
    public class LabModel
    {
        public string version = "2.0.0";
        public List<SceneModel> labScenes = new List<SceneModel>();
        public SettingModel settingModel = new SettingModel();
        public ResModel resModel = new ResModel();
    }

    /// <summary>
    /// 场景数据
    /// </summary>
    public class SceneModel
    {
        public int ID;
        public CameraModel cameraModel = new CameraModel();
        public StepsDataModel stepsDataModel = new StepsDataModel();
        public TeachInfoModel teachInfoModel = new TeachInfoModel();
        public EquipmentTemplateModel equipmentTemplateModel = new EquipmentTemplateModel();
        public EquipObjectModel equipObjectModel = new EquipObjectModel();
        // 1.0 版本的授课信息(json)
        public string induceData;
    }

    /// <summary>
    /// 场景相机设置
    /// </summary>
    public class CameraModel
    {
        public int ID;
        public bool isValid;
        public float distance;
        public float fieldOfView;
        public float posX;
        public float posY;
        public float posZ;
        public float eulerAngleX;
        public float eulerAngleY;
        public float eulerAngleZ;
    }

    /// <summary>
    /// 课件资源: key 为资源名, value 为包内路径
    /// </summary>
    public class ResModel
    {
        public Dictionary<string, string> externalRes = new Dictionary<string, string>();
        public Dictionary<string, string> internalRes = new Dictionary<string, string>();
    }
}
