/*
 * Describes the 1.0-format teaching info that a scene stores as JSON: entries with a title, an
 * order index and nested lists of content controls, where each control holds text, a kind and its
 * RectTransform layout values.
 */
using System.Collections.Generic;

namespace LabDataConvert
{
    /// <summary>
    /// 1.0 版本的授课信息条目(场景的 InduceData / induceData)
    /// </summary>
    public class LabParticleIntroduceData
    {
        public string Title;
        public int orderIndex;
        /// <summary>
        /// The outer list holds groups, and each inner list holds the LabContentData controls of
        /// one group.
        /// </summary>
        public List<List<LabContentData>> ContentDataList = new List<List<LabContentData>>();
    }

    /// <summary>
    /// 1.0 版本授课信息的一个内容控件
    /// </summary>
    public class LabContentData
    {
        public string ContentText;
        public ContentType type;
        public Transform2DInfo transform2D = new Transform2DInfo();
    }

    /// <summary>
    /// 内容控件类型，与 RalvoRo.PlayerCore.Courseware.TeachInfoContentType 顺序一致
    /// </summary>
    public enum ContentType
    {
        /// <summary>
        /// Declaration order fixes the values None=0, Text=1, Image=2 and Movie=3, which the order
        /// match with the Courseware enum relies on.
        /// </summary>
        None,
        Text,
        Image,
        Movie,
    }

    /// <summary>
    /// 内容控件的 RectTransform 信息
    /// </summary>
    public class Transform2DInfo
    {
        public TransformInfo transInfo = new TransformInfo();
        public float AnchorsMaxX;
        public float AnchorsMaxY;
        public float AnchorsMinX;
        public float AnchorsMinY;
        public float Height;
        public float Width;
        public float PivotX;
        public float PivotY;
    }

    public class TransformInfo
    {
        public float PositionX;
        public float PositionY;
        public float PositionZ;
        public float RotateX;
        public float RotateY;
        public float RotateZ;
        /// <summary>
        /// The defaults are the identity quaternion (0,0,0,1) and a scale of 1 on each axis, so a
        /// new TransformInfo describes an object with no rotation or scaling.
        /// </summary>
        public float RotateW = 1f;
        public float ScaleX = 1f;
        public float ScaleY = 1f;
        public float ScaleZ = 1f;
    }
}
