/*
 * Table layout: the center, size and equipment root can be set; the height, the horizontal and
 * vertical limits and the platform RectTransform are read-only.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Player
{
    public interface ISceneManager
    {
        Vector3 TableCenter { get; set; }
        Vector2 TableSize { get; set; }
        Transform EquipRoot { get; set; }
        float TableHeight { get; }
        Vector2 TableHoriLimit { get; }
        Vector2 TableVertLimit { get; }
        RectTransform TablePlatform { get; }
    }
}
