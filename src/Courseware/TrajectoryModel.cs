/*
 * Enums for trajectory display: which trajectories to show, the line style and the color. Each
 * starts at 0, so the defaults are moveTrajactory, shadow and red.
 */
using RalvoRo.PlayerCore.Player;

namespace RalvoRo.PlayerCore.Courseware
{
    public enum TrajactoryPattern
    {
        moveTrajactory=0,
        allTrajactory,
    }

    public enum TrajactoryType
    {
        shadow=0,    //阴影类型
        fullline,    //长虚线
        dottedline,  //短虚线
    }

    public enum TrajactoryColor
    {
        red=0,
        black,
        blue,
        green,
        orange,
        yellow,
    }
}
