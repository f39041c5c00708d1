/*
 * Camera operation kinds, plus internal structs that carry leftover inertia after a move, rotate
 * or zoom. Each struct pairs the affected object with its remaining value.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 摄像机操作类型
    /// </summary>
    public enum CameraOperateType
    {
        None,//未操作
        MoveCamera,//移动摄像头
        MoveTarget, //移动目标点
        RotateCamera,//以目标点为原点旋转摄像头
        RotateTarget,//以摄像头为原点围绕目标点旋转
        Zoom,//放大缩小
        FixedAngle //固定角度的摄像头
    }

    internal struct MoveIntertiaData
    {
        public GameObject moveObject;
        //惯性移动值
        public Vector2 moveIntertia;
    }

    internal struct RotateIntertiaData
    {
        public GameObject rotateObject;
        //惯性旋转值
        public Vector2 rotateIntertia;
        //中间旋转点(世界坐标位置)
        public Vector3 midRotatePosition;
    }

    internal struct ZoomIntertiaData
    {
        /// <summary>
        /// Zoom inertia acts on a Camera rather than a GameObject, and its remaining value is a
        /// single float.
        /// </summary>
        public Camera zoomObject;
        //惯性缩放值
        public float zoomIntertia;
    }
}
