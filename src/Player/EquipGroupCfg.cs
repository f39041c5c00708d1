/*
 * Describes how equipment in a group is configured; the properties carry JsonProperty keys so
 * Json.NET can fill them, and outside this assembly they can only be read.
 */
using Newtonsoft.Json;
using LabModel_2_0_0;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// The group delete strategy is read from the JSON key DelStrategy, not from its property name,
    /// and when that key is absent it defaults to deleting every slave item before the master.
    /// </summary>
    public class EquipGroupCfg
    {
        /// <summary>
        /// 组成员类型
        /// </summary>
        [JsonProperty(nameof(SlaveType))]
        public SlaveType SlaveType { get; internal set; }

        /// <summary>
        /// 从防删除策略
        /// </summary>
        [JsonProperty(nameof(SlaveDelStrategy))]
        public SlaveDelStrategy SlaveDelStrategy { get; internal set; }

        /// <summary>
        /// 主防删除策略
        /// </summary>
        [JsonProperty("DelStrategy")]
        public DelStrategy GroupDelStrategy { get; internal set; } = DelStrategy.如果删除组的主器材则先删除所有从器材;
    }
}
