/*
 * Registers Lua agent scripts and agent config files with AgentSystem for equipment, components
 * and drugs, once for each agent key. Each public overload pulls a key and a directory out of
 * element metadata and passes them to AddLuaAgent. The code overload tries equipment first and
 * falls back to a component, and drugs go through their dependent equipment's code. Keys already
 * registered are kept in a set on this instance.
 */
using System.Collections.Generic;
using Autofac;
using RalvoRo.LabFramework;
using UnityEngine;
using VLabPlatform;
using VLabResource;

namespace RalvoRo.PlayerCore.Player
{
    [Register(Singleton = true)]
    internal class PlayerLuaAgenter : IPlayerLuaAgenter
    {
        /// <summary>
        /// Keys added by AddLuaAgent; a key is recorded only after its directory existed and was
        /// scanned, so a missing directory can be tried again later.
        /// </summary>
        private readonly HashSet<string> eleAgentSet = new HashSet<string>();

        public void AddElementAgent(ModuleEquipmentData equipmentData)
        {
            if (equipmentData == null || null==equipmentData.MetaData)
            {
                return;
            }

            // The metadata unpack path is the directory that gets searched, and the LuaAgent value
            // is the key used to prevent duplicates.
            string agentName = equipmentData.MetaData.UnpackPath;
            AddLuaAgent(equipmentData.MetaData.LuaAgent, agentName);
        }

        public void AddElementAgent(ModuleComponentData componentData)
        {
            if (componentData == null || componentData.MetaData == null
                || componentData.MetaData.ExtendMetaData == null)
            {
                return;
            }
            string agentName = componentData.MetaData.UnpackPath;
            AddLuaAgent(componentData.MetaData.ExtendMetaData.LuaAgent, agentName);
        }

        public void AddElementAgent(string equipCode)
        {
            if (string.IsNullOrEmpty(equipCode))
            {
                return;
            }

            ModuleEquipmentData equipmentData = VLabResourceCenter.Instance.GetEquipmentByCode(equipCode);
            if (equipmentData == null)
            {
                // If the code matches neither equipment nor a component, the component overload
                // gets null and returns without doing anything.
                ModuleComponentData data = VLabResourceCenter.Instance.GetComponentByCode(equipCode);
                AddElementAgent(data);
            }
            else
            {
                AddElementAgent(equipmentData);
            }
        }

        public void AddElementAgent(ModuleDrugData drugData)
        {
            if (drugData == null || drugData.MetaData == null || drugData.MetaData.DependentEquipment == null)
            {
                return;
            }
            // A drug has no agent of its own here, so its dependent equipment's code is looked up
            // instead.
            string equipCode = drugData.MetaData.DependentEquipment.Code;
            AddElementAgent(equipCode);
        }

        public void AddElementAgentLocal(string equipCode)
        {
            // Loading from the project's Resources folder only happens in the Windows editor;
            // every other platform returns early.
            if (Application.platform != RuntimePlatform.WindowsEditor)
            {
                return;
            }

            // Example: equipCode A gives the folder
            // dataPath/Resources/ElementResource/LabElementLua/A followed by
            // LabConstants.PublishStandalone, and A is also the dedupe key.
            var agentPath = $"{Application.dataPath}/Resources/ElementResource/LabElementLua/{equipCode}{LabConstants.PublishStandalone}/";
            AddLuaAgent(equipCode, agentPath);
        }

        /// <summary>
        /// 通用的解压控件管理方式
        /// </summary>
        private void AddLuaAgent(string equipCode, string agentPath)
        {
            if (eleAgentSet.Contains(equipCode))
            {
                return;
            }

            // Returning here leaves the key unrecorded, so nothing is registered and a later call
            // will check again.
            if (!System.IO.Directory.Exists(agentPath))
            {
                return;
            }
            // Searches subfolders as well, so every AgentClassConfig.xml under the agent folder is
            // added to the config paths.
            var configFiles =
                System.IO.Directory.GetFiles(agentPath, "AgentClassConfig.xml", System.IO.SearchOption.AllDirectories);
            if (configFiles != null)
            {
                AgentSystem.AgentSystem.singleton.CompConfigPaths.AddRange(configFiles);
            }

            var luaFiles = System.IO.Directory.GetFiles(agentPath, "*.lua", System.IO.SearchOption.AllDirectories);
            if (luaFiles != null)
            {
                List<string> additiveList = new List<string>(luaFiles);
                AgentSystem.AgentSystem.AddAddtiveAgentClass(additiveList, true);
            }
            // The key is recorded only after both the config files and the Lua files have been
            // handed to AgentSystem.
            eleAgentSet.Add(equipCode);
        }
    }
}
