// Stand-in for the Lua agent runtime (AgentSystem), not the real thing. The real runtime loads the Lua agent
// classes of each equipment and binds a Lua agent to each equipment object; it is an engine of its own and is not
// rebuilt here. This stand-in only keeps what the player hands it: the AgentClassConfig.xml paths, the Lua class
// files, and the guid-to-agent table.
using System.Collections.Generic;
using System.IO;

namespace AgentSystem
{
    public class AgentSystem
    {
        public static readonly AgentSystem singleton = new AgentSystem();

        /// <summary> AgentClassConfig.xml paths of the registered agent packages. </summary>
        public readonly List<string> CompConfigPaths = new List<string>();

        /// <summary> Lua class files added by AddAddtiveAgentClass, each once, in the order added. </summary>
        public readonly List<string> AgentClassFiles = new List<string>();

        /// <summary> The agents of the objects in the scene, by guid. </summary>
        public readonly AgentManager manager = new AgentManager();

        private AgentSystem()
        {
        }

        /// <summary>
        /// Records Lua agent class files; with isFullPath they are stored as full paths.
        /// </summary>
        public static void AddAddtiveAgentClass(List<string> luaFiles, bool isFullPath)
        {
            if (luaFiles == null)
            {
                return;
            }

            lock (singleton.AgentClassFiles)
            {
                foreach (string file in luaFiles)
                {
                    if (string.IsNullOrEmpty(file))
                    {
                        continue;
                    }

                    string path = isFullPath ? Path.GetFullPath(file) : file;
                    if (!singleton.AgentClassFiles.Contains(path))
                    {
                        singleton.AgentClassFiles.Add(path);
                    }
                }
            }
        }
    }
}
