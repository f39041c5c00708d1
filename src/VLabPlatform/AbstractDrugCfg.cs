/*
 * Models a drug configuration: the drug code, its container code and its dependent codes. Converts
 * it between Newtonsoft JSON tokens and LitJson data. Every parse path ends in FromToken, which
 * builds the private DrugCfg subclass. ParseToken turns raw text into a token and logs bad JSON
 * instead of throwing. A JSON string token is treated as serialized JSON and parsed again, so
 * doubly encoded data also works. IsSame compares two arrays using an order-independent key for
 * each configuration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace VLabPlatform
{
    /// <summary>
    /// 药品配置：药品编码、盛放它的容器编码和关联资源编码。
    /// JSON 形式为 {"Code":"..","ContainerCode":"..","DependentCodes":[".."]}，保存在器材数据的 LuaData.DrugData 中
    /// （一个对象、一个对象数组，或对象的 JSON 字符串）。
    /// </summary>
    public abstract class AbstractDrugCfg
    {
        public string Code { get; protected set; }

        public string ContainerCode { get; protected set; }

        public IEnumerable<string> DependentCodes { get; protected set; }

        /// <summary>
        /// 配置的 JSON 对象（JsonData）
        /// </summary>
        public object ToJson()
        {
            // Builds the object with Newtonsoft, then round-trips it through compact text so the
            // caller gets LitJson JsonData.
            JObject obj = new JObject();
            obj["Code"] = Code;
            obj["ContainerCode"] = ContainerCode;
            // A null DependentCodes is written as an empty array, never as null.
            obj["DependentCodes"] = new JArray(DependentCodes ?? Enumerable.Empty<string>());
            return JsonMapper.ToObject(obj.ToString(Formatting.None));
        }

        /// <summary>
        /// 从器材的公共 JSON 数据中读取 LuaData.DrugData；没有药品时为 null，是数组时取第一项
        /// </summary>
        public static AbstractDrugCfg ParseFromLuaData(string jsonData)
        {
            // Invalid or empty text, or a root that is not an object such as an array or a number,
            // leads to null.
            JObject root = ParseToken(jsonData) as JObject;
            if (null == root)
            {
                return null;
            }

            JObject luaData = root["LuaData"] as JObject;
            if (null == luaData)
            {
                return null;
            }

            JToken drugData = luaData["DrugData"];
            JArray drugArray = drugData as JArray;
            if (null != drugArray)
            {
                // The first array entry that yields a configuration wins; entries without a code
                // are skipped. For example, [{"Code":""},{"Code":"a"}] returns the "a"
                // configuration.
                foreach (JToken item in drugArray)
                {
                    AbstractDrugCfg cfg = FromToken(item);
                    if (null != cfg)
                    {
                        return cfg;
                    }
                }
                return null;
            }
            // A missing DrugData gives a null token, which FromToken turns into null.
            return FromToken(drugData);
        }

        public static AbstractDrugCfg Parse(JsonData jsonData)
        {
            if (null == jsonData)
            {
                return null;
            }

            // A string JsonData holds the JSON text itself; any other data is serialized with
            // ToJson. Both then go through the string parser.
            if (jsonData.IsString)
            {
                return Parse((string)jsonData);
            }
            return Parse(jsonData.ToJson());
        }

        public static AbstractDrugCfg Parse(string jsonData)
        {
            // Empty or invalid text becomes a null token, so this returns null rather than
            // throwing.
            return FromToken(ParseToken(jsonData));
        }

        /// <summary>
        /// 两组药品配置是否相同（不计顺序）；都为 null 时相同
        /// </summary>
        public static bool IsSame(AbstractDrugCfg[] drugsA, AbstractDrugCfg[] drugsB)
        {
            // Catches the same array reference, including both being null.
            if (drugsA == drugsB)
            {
                return true;
            }

            if (null == drugsA || null == drugsB || drugsA.Length != drugsB.Length)
            {
                return false;
            }

            // Each configuration becomes one key, and the keys are sorted ordinally and then
            // compared. Duplicates count, so [a,a] and [a,b] differ even though their lengths
            // match.
            List<string> keysA = drugsA.Select(GetSameKey).OrderBy(k => k, StringComparer.Ordinal).ToList();
            List<string> keysB = drugsB.Select(GetSameKey).OrderBy(k => k, StringComparer.Ordinal).ToList();
            return keysA.SequenceEqual(keysB, StringComparer.Ordinal);
        }

        internal static AbstractDrugCfg FromToken(JToken token)
        {
            // JTokenType.Null covers an explicit JSON null, as opposed to a missing token.
            if (null == token || token.Type == JTokenType.Null)
            {
                return null;
            }

            // A string value is parsed as JSON text and handled again through FromToken; text that
            // is not valid JSON ends as null.
            if (token.Type == JTokenType.String)
            {
                return Parse((string)token);
            }

            JObject obj = token as JObject;
            if (null == obj)
            {
                // Arrays, numbers and booleans reach this point; they are logged and give no
                // configuration.
                Debug.LogWarningFormat("[AbstractDrugCfg] unknown drug data: {0}", token.ToString(Formatting.None));
                return null;
            }

            string code = (string)obj["Code"];
            // A configuration requires a non-empty Code; without one the entry counts as no drug.
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            List<string> dependentCodes = new List<string>();
            JArray codes = obj["DependentCodes"] as JArray;
            if (null != codes)
            {
                foreach (JToken item in codes)
                {
                    // Null and empty dependent codes are dropped; the order of the others is kept.
                    string dependentCode = (string)item;
                    if (!string.IsNullOrEmpty(dependentCode))
                    {
                        dependentCodes.Add(dependentCode);
                    }
                }
            }
            // A missing ContainerCode arrives as null and is stored as an empty string by the
            // constructor.
            return new DrugCfg(code, (string)obj["ContainerCode"], dependentCodes);
        }

        private static JToken ParseToken(string jsonData)
        {
            if (string.IsNullOrEmpty(jsonData))
            {
                return null;
            }

            // Only JsonException is caught; the message is logged and the method returns null.
            try
            {
                return JToken.Parse(jsonData);
            }
            catch (JsonException ex)
            {
                Debug.LogWarningFormat("[AbstractDrugCfg] invalid json: {0}", ex.Message);
                return null;
            }
        }

        private static string GetSameKey(AbstractDrugCfg cfg)
        {
            if (null == cfg)
            {
                return string.Empty;
            }

            // The key joins the code, the container (null becomes empty) and the ordinally sorted
            // dependent codes with newlines. For example, code "A", container "B" and codes
            // ["y","x"] give "A\nB\nx\ny", so the order of dependent codes does not matter. A null
            // configuration keys as an empty string.
            IEnumerable<string> dependentCodes = (cfg.DependentCodes ?? Enumerable.Empty<string>()).OrderBy(c => c, StringComparer.Ordinal);
            return string.Join("\n", new[] { cfg.Code, cfg.ContainerCode ?? string.Empty }.Concat(dependentCodes));
        }

        /// <summary>
        /// This is the only concrete subclass and it is private, so instances come only from the
        /// parse methods.
        /// </summary>
        private sealed class DrugCfg : AbstractDrugCfg
        {
            public DrugCfg(string code, string containerCode, List<string> dependentCodes)
            {
                Code = code;
                ContainerCode = containerCode ?? string.Empty;
                DependentCodes = dependentCodes;
            }
        }
    }
}
