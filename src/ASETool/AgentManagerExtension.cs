/*
 * Looks up a Lua agent by guid, returning null for a null manager, an empty guid or an unknown
 * guid.
 */
using AgentSystem;

namespace ASETool
{
    /// <summary>
    /// Lua 代理表的查询
    /// </summary>
    public static class AgentManagerExtension
    {
        /// <summary>
        /// guid 对应的代理；没有代理或其对象已销毁时为 null
        /// </summary>
        public static Agent GetAgentByGuid(this AgentManager manager, string guid)
        {
            if (null == manager || string.IsNullOrEmpty(guid))
            {
                return null;
            }

            Agent agent;
            if (!manager.TryGetAgent(guid, out agent))
            {
                return null;
            }

            // An agent whose object is gone is unregistered here, so the stale entry is removed on
            // first lookup.
            if (null == agent.agentObj)
            {
                manager.Unregister(guid);
                return null;
            }
            return agent;
        }
    }
}
