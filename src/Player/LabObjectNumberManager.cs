/*
 * Produces the next free display number for a naming prefix by reading the numbers in the JsonData
 * registered in LabObjectManager and filling the lowest gap. The two public methods differ in
 * which fields they read. One filters by NumberName and parses NumberText, and the other filters
 * by LabObjectType and parses ObjName. Both strip the prefix and pass the parsed integers to
 * GetNewNumberImpl.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace RalvoRo.PlayerCore.Player
{
    public static class LabObjectNumberManager
    {
        /// <summary>
        /// VirCreate、VirCreatePanel中使用，计算接下来号码(如:"工位1")
        /// </summary>
        /// <param name="numberName">编号名字</param>
        /// <returns></returns>
        public static string CalcualteNumber(string numberName)
        {
            // Example: with NumberText values "Station1" and "Station3" under numberName
            // "Station", this returns "Station2".
            return $"{numberName}{GetNewNumber(LabObjectManager.Instance.GetAllJsonDatas(numberName).ToList(), numberName)}";
        }

        /// <summary>
        /// VirBlueTeachPen中使用，计算接下来号码(如:"手绘图5")
        /// </summary>
        /// <param name="objName">对象名称</param>
        /// <param name="typeName">对象类型</param>

        /// <returns></returns>
        public static string CalcualteObjectNumber(string objName, string typeName)
        {
            var jds = LabObjectManager.Instance.FindJsonDatas(
                x => x.ContainsKey(nameof(VLabQuestionOption.LabObjectType))
                && x[nameof(VLabQuestionOption.LabObjectType)].ToString() == typeName  //这里用的LabObjectType
                && x.ContainsKey(nameof(VLabQuestionOption.ObjName)));  //这里用的ObjName


            // No matching objects means the first number, 1.
            if (jds.Count <= 0)
                return objName + "1";

            List<int> numberList = new List<int>();
            jds.ForEach(x =>
            {
                // Replace strips every occurrence of objName; names that are not a plain integer
                // afterwards fail TryParse and are ignored.
                string num = string.IsNullOrEmpty(objName) ? x[nameof(VLabQuestionOption.ObjName)].ToString() : x[nameof(VLabQuestionOption.ObjName)].ToString().Replace(objName, "");
                int i = 0;
                if (int.TryParse(num, out i))
                {
                    numberList.Add(i);
                }
            });
           var index= GetNewNumberImpl(numberList);
           return objName+ index.ToString();
        }

        private static int GetNewNumber(List<JsonData> numberTextList, string numberName)
        {
            if (numberTextList.Count == 0)
                return 1;

            List<int> numberList = new List<int>();
            numberTextList.ForEach(x =>
            {
                // An entry without NumberText counts as holding 1.
                string num = "1";
                if (x.ContainsKey(nameof(VLabQuestionOption.NumberText)))  //这里比较的是对象编号的名称(NumberText)
                {
                    num = string.IsNullOrEmpty(numberName) ? x[nameof(VLabQuestionOption.NumberText)].ToString() : x[nameof(VLabQuestionOption.NumberText)].ToString().Replace(numberName, "");
                }

                int i = 0;
                if (int.TryParse(num, out i))
                {
                    numberList.Add(i);
                }
            });

            return GetNewNumberImpl(numberList);
        }

        /// <summary>
        /// Example: [3, 1, 1] becomes [1, 3]; index 1 holds 3 instead of 2, so 2 is returned. A
        /// gap-free [1, 2] gives 3 and an empty list gives 1.
        /// </summary>
        internal static int GetNewNumberImpl(List<int> numberList)
        {
            // 去重后对列表进行排序
            numberList = numberList.Distinct().ToList();
            numberList.Sort((x, y) => x.CompareTo(y));

            for (int i = 0; i < numberList.Count; i++)
            {
                if (numberList[i] != i + 1)
                {
                    return i + 1;
                }
            }

            return numberList.Count + 1;
        }
    }
}
