/*
 * Two kinds of equipment template: ObjectEquip, which is the default 0, and TemplateEquip.
 */
using LitJson;
using VLabPlatform;

namespace RalvoRo.PlayerCore.Courseware
{
    public enum CourseEquipTemplateType
    {
        ObjectEquip,
        TemplateEquip,
    }
}
