/*
 * Two lab versions, numbered 0 and 1 in ascending order.
 */
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    public enum ELabVersion
    {
        LabVersion_1_0_0,
        LabVersion_2_0_0
    }
}
