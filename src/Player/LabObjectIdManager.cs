/*
 * Keeps a one-to-one, two-way mapping between entity ids and guids in two dictionaries that must
 * change together. It also keeps a separate list of guids recorded when objects are created from
 * the all-equipment panel. AddId evicts any old pairing on either side before inserting. Each
 * Remove method first deletes the partner entry, found through the dictionary it is about to
 * change, and Clear resets both maps and the list together.
 */
using System.Collections.Generic;
using System.Linq;

namespace RalvoRo.PlayerCore.Player
{
    /// <summary>
    /// ui用id管理器
    /// </summary>
    public class LabObjectIdManager : MonoSingleton<LabObjectIdManager>
    {

        // 实体id与guid的双向映射
        private Dictionary<string, string> entityIdList = new Dictionary<string, string>();
        /// <summary>
        /// Inverse of entityIdList; every mutation updates both, so each entity id and each guid
        /// appears in at most one pair.
        /// </summary>
        private Dictionary<string, string> guidIdList = new Dictionary<string, string>();

        //存储当前场景，允许从所有装备界面上删除按钮创建的guid
        private List<string> _listGuidsCreateInAllEquipPanel=new List<string>();
        public List<string> ListGuidsCreateInAllEquipPanel
        {
            get { return _listGuidsCreateInAllEquipPanel; }
        }
      

        /// <summary>
        /// Keeps the mapping one-to-one: with A↔g1 and B↔g2, AddId("A","g2") drops A↔g1, then g2↔B,
        /// then adds A↔g2, leaving B and g1 unmapped. Without the two removals the Add calls would
        /// throw on a duplicate key.
        /// </summary>
        public void AddId(string entityId, string guid)
        {
            if (entityIdList.ContainsKey(entityId))
                RemoveEntityId(entityId);

            if (guidIdList.ContainsKey(guid))
                RemoveGUID(guid);

            entityIdList.Add(entityId, guid);
            guidIdList.Add(guid, entityId);
        }


        /// <summary>
        /// Returns null when the entity id is not mapped, since TryGetValue leaves the out value at
        /// its default.
        /// </summary>
        public string GetGuid(string entityId)
        {
            string guid;
            entityIdList.TryGetValue(entityId, out guid);
            return guid;
        }

        public string GetEntityId(string guid)
        {
            string entityId;
            guidIdList.TryGetValue(guid, out entityId);
            return entityId;
        }

        public void RemoveEntityId(string entityId)
        {
            if (entityIdList.ContainsKey(entityId))
            {
                // Must run before the Remove below, because RemoveLinkGUID finds the partner guid
                // through entityIdList.
                RemoveLinkGUID(entityId);
                entityIdList.Remove(entityId);

            }
        }
        private void RemoveLinkGUID(string entityId)
        {
            string guid = GetGuid(entityId);
            if (guidIdList.ContainsKey(guid))
            {
                guidIdList.Remove(guid);
            }
        }
        private void RemoveLinkEntityID(string guid)
        {
            string entityId = GetEntityId(guid);
            if (entityIdList.ContainsKey(entityId))
                entityIdList.Remove(entityId);
        }
        public void RemoveGUID(string guid)
        {
            if (guidIdList.ContainsKey(guid))
            {
                // Same order as RemoveEntityId: the partner entity id is found through guidIdList
                // before this guid is dropped.
                RemoveLinkEntityID(guid);
                guidIdList.Remove(guid);
            }
        }

        public void Clear()
        {
            guidIdList.Clear();
            entityIdList.Clear();
            _listGuidsCreateInAllEquipPanel.Clear();
        }

        public void RemoveGuids(string[] ids)
        {
            if (ids == null || ids.Length == 0) return;

            for (int i = ids.Length - 1; i >= 0; i--)
            {
                RemoveGUID(ids[i]);
            }
        }


        public string[] GetAllGuids()
        {
            return guidIdList.Keys.ToArray();
        }

        /// <summary>
        /// 如果是通过创建按钮创建的对象，会保存guid到此列表
        /// </summary>
        /// <param name="guid"></param>
        public void AddGuidWhenCreateInAllEquipPanel(string guid)
        {
            if (string.IsNullOrEmpty(guid)) return;
            // Duplicates are accepted here; the removal method below deletes one occurrence per id
            // it receives.
            _listGuidsCreateInAllEquipPanel.Add(guid);
        }

        /// <summary>
        /// 装备删除优化后需要移除所有guid列表
        /// </summary>
        /// <param name="ids"></param>
        public void RemoveGuidInAllEquipPanelList(string[] ids)
        {
            for (int z = 0; z < ids.Length; z++)
            {
                // List.Remove drops only the first match, so a guid added twice survives one
                // removal pass.
                if (_listGuidsCreateInAllEquipPanel.Contains(ids[z]))
                {
                    _listGuidsCreateInAllEquipPanel.Remove(ids[z]);
                }
            }
        }



    }
}
