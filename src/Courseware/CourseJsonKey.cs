/*
 * String constants for the keys used to read and write course JSON. Lookups by these keys are
 * case-sensitive, so "objectData" and "version" must stay lowercase to match stored data.
 */
using LitJson;
using Newtonsoft.Json.Linq;
using RalvoRo.PlayerCore.Courseware;
using UnityEngine;
using VLabPlatform;

// ReSharper disable once CheckNamespace
namespace RalvoRo.PlayerCore.Courseware
{
    public static class CourseJsonKey
    {
        public const string CKeyGUID = "GUID";
        public const string CKeyLabObjectType = "LabObjectType";

        public const string CKeyClassAndABName = "ClassAndABName";

        public const string CKeyNewCreate = "NewCreate";
        /// <summary>
        /// The constant's name says ExtLuaData, but the key actually written is "ExtData".
        /// </summary>
        public const string CKeyExtLuaData = "ExtData";
        public const string CKeyLuaAgent = "LuaAgent";
        public const string CKeyNumberName = "NumberName";
        public const string CKeyNumberText = "NumberText";
        public const string CKeyObjName = "ObjName";
        public const string CKeyClassificate = "Classificate";
        public const string CKeyLuaData = "LuaData";
        public const string CKeyObjectData = "objectData";

        public const string CKeyCompositeId = "CompositeId";

        /// <summary>
        /// Has the same value as CKeyObjectData, so both names address one JSON field.
        /// </summary>
        public const string CKeyObjectParam = "objectData";

        /// <summary>
        /// TransformInfo is made up of three position keys, three scale keys and four rotation keys
        /// (X, Y, Z and W), so rotation is stored with four components.
        /// </summary>
        public const string CKeyTransformInfo = "TransformInfo";
        public const string CKeyPositionX = "PositionX";
        public const string CKeyPositionY = "PositionY";
        public const string CKeyPositionZ = "PositionZ";
        public const string CKeyScaleX = "ScaleX";
        public const string CKeyScaleY = "ScaleY";
        public const string CKeyScaleZ = "ScaleZ";
        public const string CKeyRotateX = "RotateX";
        public const string CKeyRotateY = "RotateY";
        public const string CKeyRotateZ = "RotateZ";
        public const string CKeyRotateW = "RotateW";

        public const string CKeyDragCreate = "DragCreate";
        public const string CKeyIsSlave = "IsSlave";
        public const string CKeySlaves = "Slaves";

        /// <summary>
        /// Keys for drug data: a dependence ID, the dependence asset-bundle name, a sole ID and the
        /// drug asset-bundle name.
        /// </summary>
        public const string CKeyDrugData = "DrugData";
        public const string CKeyDrugDependenceId = "DependenceId";
        public const string CKeyDrugDependenceABName = "DependenceABName";
        public const string CKeyDrugSoleID = "SoleID";
        public const string CKeyDrugABName = "DrugABName";

        /// <summary>
        /// The constant's name says CombinaValue, but its value is "CombineValue".
        /// </summary>
        public const string CCombinaValue = "CombineValue";

        public const string CKeyVersion = "version";
    }
}
