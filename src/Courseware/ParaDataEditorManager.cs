/*
 * Singleton store of editor parameter values. Each record names an entity id and a key and holds a
 * list of key/value pairs. SetData loads the records, and SetValue and GetValue read and write a
 * value by id, key and inner key. Replace and Copy re-point or duplicate records by id. Save
 * writes the whole list as JSON under "list" into ParaDataConf.json inside a given folder.
 */
using System.Collections.Generic;
using System.IO;
using Autofac;
using LitJson;
using RalvoRo.LabFramework;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    public class ChangeParaDataName
    {
        public string m_enitityID;
        public string m_name;
    }
    class ParaDataEditorManager : Singleton<ParaDataEditorManager>
    {
        public const string CONFIG_FILE_NAME = "ParaDataConf.json";

        /// <summary>
        /// Replaces the current records with the array's elements; AddRange adds the same objects
        /// rather than copies. A null array makes AddRange throw ArgumentNullException.
        /// </summary>
        public void SetData(ParaDataEditorList[] editParams)
        {
            m_list.Clear();
            m_list.AddRange(editParams);
        }

        /// <summary>
        /// Renames every record whose id equals oldID; each record's m_id must be non-null, because
        /// Equals is called on it.
        /// </summary>
        public void Replace(string oldID, string newID)
        {
            if (string.IsNullOrEmpty(oldID) || string.IsNullOrEmpty(newID))
                return;
            for (int i = 0; i < m_list.Count; i++)
            {
                ParaDataEditorList temp = m_list[i];
                if (temp.m_id.Equals(oldID))
                {
                    temp.m_id = newID;
                    continue;
                }
            }
        }

        /// <summary>
        /// Appends a copy of each record with oldID, giving it newID, the same key and new entry
        /// objects built from each original entry. The copies are added during the index loop,
        /// whose bound is re-read on each pass, so they are visited too but are passed over because
        /// their id is newID.
        /// </summary>
        public void Copy(string oldID, string newID)
        {
            if (string.IsNullOrEmpty(oldID) || string.IsNullOrEmpty(newID))
                return;
            for (int i = 0; i < m_list.Count; i++)
            {
                ParaDataEditorList temp = m_list[i];
                if (temp.m_id.Equals(oldID))
                {
                    //新建类
                    ParaDataEditorList newData = new ParaDataEditorList();
                    newData.m_id = newID;
                    newData.m_key = temp.m_key;
                    if (temp.list != null)
                    {
                        for (int j = 0; j < temp.list.Count; j++)
                        {
                           newData.list.Add(new ParaDataEditorListData(temp.list[j]));
                        }
                    }
                    m_list.Add(newData);
                }
            }
        }

        List<ParaDataEditorList> m_list = new List<ParaDataEditorList>();
        public void Save(string filePath)
        {
            // Any existing file is deleted and then rewritten. The list goes through JsonData so
            // that it can be wrapped as {"list":[...]}, and the result is written as UTF-8.
            string configDestPath = Path.Combine(filePath, CONFIG_FILE_NAME);
            if (!string.IsNullOrEmpty(configDestPath))
            {
                if (File.Exists(configDestPath))
                {
                    File.Delete(configDestPath);
                }
                string temp = JsonMapper.ToJson(m_list);
                JsonData listData = JsonMapper.ToObject(temp);
                JsonData data = new JsonData();
                data["list"] = listData;
                string result = JsonMapper.ToJson(data);
                File.WriteAllText(configDestPath, result, System.Text.Encoding.UTF8);
                Debug.Log("absoluetlyPath:" + configDestPath);
            }
        }

        /// <summary>
        /// Editing works only on the PC application type; on any other type this returns false. The
        /// first record matching id and key that also has an entry for key2 gets the new value. If
        /// none has one, a new entry is added to the last matching record, or to a new record. For
        /// example, SetValue("e1","k","x","5") with no records creates e1/k holding x=5.
        /// </summary>
        public bool SetValue(string id, string key, string key2, string value)
        {
            if (Autofac.DependencyInjection.Container.Resolve<IVLabCommon>().ApplicationType != ApplicationType.PC)
                //只能在PC端编辑
                return false;

            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(key) || string.IsNullOrEmpty(key2))
                return false;
            ParaDataEditorList contain = null;
            for (int i = 0; i < m_list.Count; i++)
            {
                ParaDataEditorList temp = m_list[i];
                if (temp.m_id.Equals(id) && temp.m_key.Equals(key))
                {
                    contain = temp;
                    for (int j = 0; j < temp.list.Count; j++)
                    {
                        ParaDataEditorListData tempList = temp.list[j];
                        if (tempList.m_key.Equals(key2))
                        {
                            tempList.m_value = value;
                            return true;
                        }
                    }
                }
            }
            //没有存储则创建
            if (string.IsNullOrEmpty(value))//编辑器的值为空
                return false;
            if (contain == null)
            {
                contain = new ParaDataEditorList();
                contain.m_id = id;
                contain.m_key = key;
                m_list.Add(contain);
            }
            contain.list.Add(new ParaDataEditorListData() { m_key = key2, m_value = value });
            return true;
        }

        /// <summary>
        /// Returns the value of the first matching entry, or string.Empty when the key is empty or
        /// no entry matches; id is not checked for emptiness here.
        /// </summary>
        public string GetValue(string id, string key, string key2)
        {
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(key2))
                return string.Empty;
            for (int i = 0; i < m_list.Count; i++)
            {
                ParaDataEditorList temp = m_list[i];
                if (temp.m_id.Equals(id) && temp.m_key.Equals(key))
                {
                    for (int j = 0; j < temp.list.Count; j++)
                    {
                        ParaDataEditorListData tempList = temp.list[j];
                        if (tempList.m_key.Equals(key2))
                        {
                            return tempList.m_value;
                        }
                    }
                }
            }
            return string.Empty;
        }
    }
}
