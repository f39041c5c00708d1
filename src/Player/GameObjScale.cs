/*
 * Scales objects by one shared factor. The component records an object's local scale when it is
 * first added and multiplies it by the static GameScale. Update reapplies the product whenever
 * GameScale differs from the last value applied.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// 课件缩放比例：器材的缩放 = 原始缩放 × GameScale，GameScale 改变时重新应用
    /// </summary>
    public class GameObjScale : MonoBehaviour
    {
        private static float gameScale = 1f;

        public static float GameScale
        {
            get { return gameScale; }
            set { gameScale = value; }
        }

        private Vector3 originalScale;

        private float appliedScale;

        /// <summary>
        /// 获取或添加缩放组件，添加时记录对象当前的缩放并立即应用 GameScale
        /// </summary>
        public static GameObjScale GetOrAddScaleComponent(GameObject go)
        {
            if (go == null)
                return null;

            var scale = go.GetComponent<GameObjScale>();
            if (scale == null)
            {
                scale = go.AddComponent<GameObjScale>();
                // Must be recorded before ApplyScale. An existing component keeps this first
                // record, so scale changes made elsewhere are overwritten at the next reapply.
                scale.originalScale = go.transform.localScale;
                scale.ApplyScale();
            }

            return scale;
        }

        private void Update()
        {
            if (appliedScale != gameScale)
                ApplyScale();
        }

        private void ApplyScale()
        {
            float s = gameScale;
            // For example, an original scale of (2,2,2) with GameScale 1.5 gives (3,3,3).
            transform.localScale = new Vector3(originalScale.x * s, originalScale.y * s, originalScale.z * s);
            appliedScale = s;
        }
    }
}
