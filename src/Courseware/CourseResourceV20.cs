/*
 * Wraps a ResModel's external and internal key-to-resource-name tables. The add methods ignore
 * empty keys and keys already present, so the first name stored for a key stays in place. A
 * successful add, or a remove that finds its key, raises the registered Action<bool> handlers with
 * true. The getters return an empty string for an empty key and null for a key that is not
 * present.
 */
using System;
using System.Collections.Generic;
using LabModel_2_0_0;
using UnityEngine;

namespace RalvoRo.PlayerCore.Courseware
{
    internal class CourseResourceV20 : CourseResource, RalvoRo.PlayerCore.RedSys.IRedStateNode
    {
        /// <summary>
        /// Held by reference, so ExterResources and InterResources expose the model's live tables
        /// rather than copies.
        /// </summary>
        private readonly ResModel resModel;
        private System.Action<bool> stateChangeAction = null;

        public CourseResourceV20(ResModel resModel)
        {
            this.resModel = resModel;
        }

        public override IEnumerable<KeyValuePair<string, string>> ExterResources
        {
            get { return resModel.externalRes; }
        }

        public override IEnumerable<KeyValuePair<string, string>> InterResources
        {
            get { return resModel.internalRes; }
        }

        public override void AddExterResource(string key, string resName)
        {
            // key不能为空
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            //已经存在
            if (resModel.externalRes.ContainsKey(key))
            {
                return;
            }

            resModel.externalRes.Add(key, resName);
            InvokeStateChange();
        }

        public override bool RemoveExterResource(string key)
        {
            // Listeners are notified only when the key was actually present and removed.
            var ret = resModel.externalRes.Remove(key);
            if (ret)
            {
                InvokeStateChange();
            }
            return ret;
        }

        public override string GetExterResource(string key)
        {
            // An empty key returns "" while a missing key returns null, so callers can tell the
            // two cases apart.
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            if (null != resModel.externalRes && resModel.externalRes.ContainsKey(key))
            {
                return resModel.externalRes[key];
            }
            return null;
        }

        public override string GetInterResource(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            if (null != resModel.internalRes && resModel.internalRes.ContainsKey(key))
            {
                return resModel.internalRes[key];
            }
            return null;
        }

        public override void AddInterResource(string key, string resName)
        {
            // key不能为空
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            //已经存在
            if (resModel.internalRes.ContainsKey(key))
            {
                return;
            }

            resModel.internalRes.Add(key, resName);
            InvokeStateChange();
        }

        public override bool RemoveInterResource(string key)
        {
            var ret = resModel.internalRes.Remove(key);
            if (ret)
            {
                InvokeStateChange();
            }
            return ret;
        }

        public void RegisterStateChange(Action<bool> action)
        {
            stateChangeAction += action;
        }

        public void UnRegisterStateChange(Action<bool> action)
        {
            stateChangeAction -= action;
        }

        /// <summary>
        /// Left empty, so red-state notifications sent to this node have no effect.
        /// </summary>
        public void NotifyStateChanged(bool isRed)
        {
            
        }
        
        protected void InvokeStateChange(bool isDirty = true)
        {
            if (null != stateChangeAction)
            {
                stateChangeAction(isDirty);
            }
        }
    }
}
