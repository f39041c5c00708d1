/*
 * Returns the T component already on the GameObject, or adds and returns a new one when
 * GetComponent finds none.
 */
using UnityEngine;

namespace RalvoRo.LabFramework
{
    public static class GameObjectExtension
    {
        /// <summary>
        /// 获取组件，没有则添加
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
                component = gameObject.AddComponent<T>();

            return component;
        }
    }
}
