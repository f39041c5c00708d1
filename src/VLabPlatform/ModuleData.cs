/*
 * Holds a module's resource tags, its local tags and a map from tag to a prefab path in Resources;
 * MenuData holds a single menu flag. The constructor copies the given map, so later changes to the
 * caller's dictionary do not affect lookups.
 */
using System.Collections.Generic;

namespace VLabPlatform
{
    /// <summary>
    /// 器材模块的本地资源：按标签选择 Resources 下的预制体
    /// </summary>
    public class ModuleData
    {
        // 标签 -> Resources 下的预制体路径（不含扩展名）
        private readonly Dictionary<string, string> prefabs;

        internal ModuleData(string[] tags, string[] localTags, IDictionary<string, string> prefabs)
        {
            // A null tag array becomes an empty array, so Tags is never null.
            Tags = tags ?? new string[0];
            // If no local tags are given, LocalTags shares the same array as Tags.
            LocalTags = localTags ?? Tags;
            this.prefabs = prefabs == null ? new Dictionary<string, string>() : new Dictionary<string, string>(prefabs);
        }

        /// <summary> 资源标签 </summary>
        public string[] Tags { get; private set; }

        /// <summary> 本地资源（Resources）的标签 </summary>
        public string[] LocalTags { get; private set; }

        /// <summary>
        /// 第一个有预制体的标签所对应的 Resources 路径，没有则为 null
        /// </summary>
        public string GetResourcePrefab(string[] tags)
        {
            if (tags == null)
            {
                return null;
            }

            // Tags are tried in the caller's order and the first match wins. For example, tags
            // ["hd","default"] with the map {"default":"P/a"} return "P/a". Null tags are skipped
            // because a dictionary lookup with a null key would throw.
            foreach (string tag in tags)
            {
                string path;
                if (tag != null && prefabs.TryGetValue(tag, out path))
                {
                    return path;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// 器材菜单设置
    /// </summary>
    public class MenuData
    {
        internal MenuData(bool canSwitchIntro)
        {
            CanSwitchIntro = canSwitchIntro;
        }

        /// <summary> 可否切换到介绍 </summary>
        public bool CanSwitchIntro { get; private set; }
    }
}
