/*
 * Reads a lab file as JSON and collects the equipment it references. ResolveEquipmentsFromFile
 * parses the text and hands the tree to ResolveEquipments. That method calls the recursive
 * AnalyzeEquipmentsForJson to gather entries at any depth, then keeps only the first entry per
 * EquipTypeID. Nothing is cached, so each call rereads and reparses the file.
 */
using System;
using System.Collections.Generic;
using LitJson;
using RalvoRo.Core.Common;

namespace RalvoRo.PlayerCore.Courseware
{
    /// <summary>
    /// lab文件处理助手类
    /// </summary>
    public static class LabFileHelper
    {
        /// <summary>
        /// 从指定文件解析设备配表
        /// </summary>
        /// <param name="labFilePath">文件路径</param>
        /// <returns></returns>
        public static List<EquipmentBasicInfo> ResolveEquipmentsFromFile(string labFilePath)
        {
            // Any failure in reading, parsing or walking the tree lands in the catch, so the
            // caller gets null rather than a partial list. This includes a JSON value that cannot
            // be cast to the int or string the walk expects.
            try
            {
                string jsonStr = FileReader.ReadAllText(labFilePath);
                JsonData jd = JsonMapper.ToObject(jsonStr);
                return ResolveEquipments(jd);
            }
            catch(Exception ex)
            {
                UnityEngine.Debug.LogErrorFormat("[LabFileHelper] resolve equipments from {0} exception: {1}", labFilePath, ex.Message);
            }
            // Null means the file could not be resolved; a readable file with no equipment yields
            // an empty list instead.
            return null;
        }

        private static List<EquipmentBasicInfo> ResolveEquipments(JsonData jd)
        {
            var equipList = new List<EquipmentBasicInfo>();
            var equipls = AnalyzeEquipmentsForJson(jd);
            if (equipls != null)
            {
                // Deduplicates by type ID only and keeps the first occurrence in walk order: IDs
                // 3, 5, 3 give 3 then 5, and the second 3 is dropped even if its asset name
                // differs.
                var equipHashSet = new HashSet<int>();
                for (int i = 0; i < equipls.Count; ++i)
                {
                    if (equipHashSet.Contains(equipls[i].EquipTypeID))
                        continue;

                    equipList.Add(equipls[i]);
                    equipHashSet.Add(equipls[i].EquipTypeID);
                }
                equipHashSet.Clear();
            }

            return equipList;
        }

        private static List<EquipmentBasicInfo> AnalyzeEquipmentsForJson(JsonData jd)
        {
            // Null nodes, and scalar nodes checked below, contribute an empty list, so the
            // recursion can be applied to any child without checks.
            if (jd == null)
                return new List<EquipmentBasicInfo>();

            if (jd.IsArray)
            {
                var list = new List<EquipmentBasicInfo>();
                for (int i = 0; i < jd.Count; ++i)
                {
                    var tmp = AnalyzeEquipmentsForJson(jd[i]);
                    if (tmp != null && tmp.Count > 0)
                        list.AddRange(tmp);
                }
                return list;
            }

            if (!jd.IsObject)
                return new List<EquipmentBasicInfo>();

            var equipList = new List<EquipmentBasicInfo>();
            // Each key of an object is tested on its own, so one object can yield several entries.
            // Recognised keys read sibling fields of the same object; any other key is searched
            // recursively only when its value is an array or object.
            foreach (string key in jd.Inst_object.Keys)
            {
                if (key.Equals("LabObjectType"))
                {
                    // An entry needs both the type and the asset name; without ClassAndABName this
                    // key adds nothing.
                    if (!jd.ContainsKey("ClassAndABName"))
                        continue;
                    
                    var eobj = new EquipmentBasicInfo((int)jd["LabObjectType"], (string)jd["ClassAndABName"]);
                    equipList.Add(eobj);
                    continue;
                }

                if (key.Equals("labObjType"))
                {
                    var abName = string.Empty;
                    if (jd.ContainsKey("name"))
                        abName = (string)jd["name"];

                    // Falls back to classAndABName when name is missing or empty; if both are
                    // absent the entry is still added with an empty name.
                    if (string.IsNullOrEmpty(abName) && jd.ContainsKey("classAndABName"))
                        abName = (string)jd["classAndABName"];

                    var eobj = new EquipmentBasicInfo((int)jd["labObjType"], abName);
                    equipList.Add(eobj);
                    continue;
                }

                if (key.Equals("jsonData"))
                {
                    // The value holds a JSON document as text, which is parsed and walked as a
                    // separate tree. Entries that compare equal to ones already collected from
                    // this object are skipped.
                    var subJsonStr = jd["jsonData"].ToString();
                    if (string.IsNullOrEmpty(subJsonStr))
                        continue;

                    var subJD = JsonMapper.ToObject(subJsonStr);
                    if (subJD == null)
                        continue;

                    var elist = AnalyzeEquipmentsForJson(subJD);
                    if (elist != null && elist.Count > 0)
                    {
                        foreach (var e in elist)
                        {
                            if (equipList.Contains(e))
                                continue;

                            equipList.Add(e);
                        }
                    }
                    continue;
                }

                if (key.Equals("DependenceId"))
                {
                    var depIds = jd["DependenceId"].ToString();
                    var depAbNames = string.Empty;
                    if (jd.ContainsKey("DependenceABName"))
                        depAbNames = (string)jd["DependenceABName"];

                    // Ids and names are both pipe-separated and paired by position up to the
                    // shorter list: ids "1|2|3" with names "a|b" give (1, a) and (2, b), and id 3
                    // is dropped.
                    var ids = StringHelper.SplitInts(depIds, "|");
                    var abs = StringHelper.SplitStrings(depAbNames, "|");
                    if (ids != null && abs != null)
                    {
                        var len = Math.Min(ids.Length, abs.Length);
                        for (int i = 0; i < len; ++i)
                        {
                            equipList.Add(new EquipmentBasicInfo(ids[i], abs[i]));
                        }
                    }
                    continue;
                }

                // compitable with before drug implementation
                if (key.Equals("SoleID"))
                {
                    string drugABName = "";
                    // The cast requires SoleID to be an int; the name is optional and defaults to
                    // empty.
                    int drugID = (int)jd["SoleID"];
                    if (jd.ContainsKey("DrugABName"))
                        drugABName = (string)jd["DrugABName"];

                    equipList.Add(new EquipmentBasicInfo(drugID, drugABName));
                    continue;
                }

                // Null values are not examined, and scalars under unrecognised keys are ignored
                // because only arrays and objects go through the recursion.
                if (jd[key] == null)
                    continue;

                if (jd[key].IsArray)
                {
                    for (int i = 0; i < jd[key].Count; ++i)
                    {
                        var tmp = AnalyzeEquipmentsForJson(jd[key][i]);
                        if (tmp != null && tmp.Count > 0)
                            equipList.AddRange(tmp);
                    }
                    continue;
                }

                if (jd[key].IsObject)
                {
                    var tmp = AnalyzeEquipmentsForJson(jd[key]);
                    if (tmp != null && tmp.Count > 0)
                        equipList.AddRange(tmp);
                    continue;
                }
            }
            return equipList;
        }
    }
}
