/*
 * Holds the table geometry and the equipment root. It is registered for injection as a singleton,
 * so every resolve shares the same values.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    [Autofac.Register(Singleton = true)]
    class SceneManager : ISceneManager
    {
        public Vector3 TableCenter { get; set; }
        public Vector2 TableSize { get; set; }

        public float TableHeight => TableCenter.y;

        /// <summary>
        /// Each limit lies half a size either side of the centre; for example, centre x 2 and width
        /// 1.2 give (1.4, 2.6). The z limits use TableSize.y.
        /// </summary>
        public Vector2 TableHoriLimit => new Vector2(TableCenter.x - TableSize.x / 2, TableCenter.x + TableSize.x / 2);
        public Vector2 TableVertLimit => new Vector2(TableCenter.z - TableSize.y / 2, TableCenter.z + TableSize.y / 2);

        public Transform EquipRoot { get; set; }
        public RectTransform TablePlatform { get; internal set; }       
    }
}
