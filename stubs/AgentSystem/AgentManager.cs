// Stand-in for the agent table of the Lua agent runtime, not the real thing: one agent per scene object, by guid.
// In the real product the runtime creates the agent when it is told an equipment object was created.
using System.Collections.Generic;
using UnityEngine;

namespace AgentSystem
{
    public class AgentManager
    {
        private readonly Dictionary<string, Agent> agents = new Dictionary<string, Agent>();

        /// <summary>
        /// Binds an agent to the object of this guid, replacing an earlier one.
        /// </summary>
        public Agent Register(string guid, GameObject agentObj)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }

            Agent agent = new Agent(agentObj);
            lock (agents)
            {
                agents[guid] = agent;
            }
            return agent;
        }

        public bool Unregister(string guid)
        {
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }

            lock (agents)
            {
                return agents.Remove(guid);
            }
        }

        public bool TryGetAgent(string guid, out Agent agent)
        {
            agent = null;
            if (string.IsNullOrEmpty(guid))
            {
                return false;
            }

            lock (agents)
            {
                return agents.TryGetValue(guid, out agent);
            }
        }
    }

    public class Agent
    {
        public GameObject agentObj;

        public Agent(GameObject agentObj)
        {
            this.agentObj = agentObj;
        }
    }
}
