/*
 * A small publish-subscribe bus: each instance maps message names to receiver and callback pairs
 * under its own lock. The static constructor creates one bus per MsgChannel value, and a separate
 * bus serves lab actions. Send snapshots the subscribers of the name and of "*", then calls them
 * outside the lock, logging and skipping any callback that throws so later ones still run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace RalvoRo.LabEvent
{
    /// <summary>
    /// 一个消息通道的注册表：消息名 -> (接收者, 回调)，"*" 接收该通道的所有消息
    /// </summary>
    internal class MsgBus
    {
        public const string AnyMsg = "*";

        private class Subscription
        {
            public IMsgReceiver Receiver;
            public UnityAction<string, object> Callback;
        }

        private static readonly Dictionary<MsgChannel, MsgBus> channels = new Dictionary<MsgChannel, MsgBus>();

        /// <summary>
        /// Kept outside the channels dictionary, so GetChannel never returns it and channel traffic
        /// never reaches lab-action subscribers.
        /// </summary>
        private static readonly MsgBus labActions = new MsgBus("LabAction");

        private readonly object syncRoot = new object();

        private readonly Dictionary<string, List<Subscription>> subscriptions = new Dictionary<string, List<Subscription>>();

        private readonly string name;

        private MsgBus(string name)
        {
            this.name = name;
        }

        static MsgBus()
        {
            // Every defined MsgChannel value gets its own bus, named after the value for log
            // messages.
            foreach (MsgChannel channel in Enum.GetValues(typeof(MsgChannel)))
            {
                channels[channel] = new MsgBus(channel.ToString());
            }
        }

        /// <summary>
        /// 实验动作消息（单独的通道）
        /// </summary>
        public static MsgBus LabActions
        {
            get { return labActions; }
        }

        public static MsgBus GetChannel(MsgChannel channel)
        {
            MsgBus bus;
            // Only an integer cast to MsgChannel that matches no defined value reaches this throw.
            if (!channels.TryGetValue(channel, out bus))
                throw new ArgumentOutOfRangeException(nameof(channel), channel, "unknown message channel");

            return bus;
        }

        public void Register(IMsgReceiver receiver, string msgName, UnityAction<string, object> callback)
        {
            if (receiver == null)
                throw new ArgumentNullException(nameof(receiver));
            if (string.IsNullOrEmpty(msgName))
                throw new ArgumentException("message name is empty", nameof(msgName));
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));

            lock (syncRoot)
            {
                List<Subscription> list;
                if (!subscriptions.TryGetValue(msgName, out list))
                {
                    list = new List<Subscription>();
                    subscriptions.Add(msgName, list);
                }

                // 同一接收者重复注册同一回调只保留一次
                if (list.Exists(x => ReferenceEquals(x.Receiver, receiver) && x.Callback == callback))
                    return;

                list.Add(new Subscription { Receiver = receiver, Callback = callback });
            }
        }

        /// <summary>
        /// 注销该接收者在此消息名下的所有回调
        /// </summary>
        public void UnRegister(IMsgReceiver receiver, string msgName)
        {
            if (receiver == null)
                throw new ArgumentNullException(nameof(receiver));
            // A null or empty name is ignored here, while Register and Send throw on it.
            if (string.IsNullOrEmpty(msgName))
                return;

            lock (syncRoot)
            {
                List<Subscription> list;
                if (!subscriptions.TryGetValue(msgName, out list))
                    return;

                // Removes every callback of this receiver under the name, and drops the name
                // entirely once no subscriber is left.
                list.RemoveAll(x => ReferenceEquals(x.Receiver, receiver));
                if (list.Count == 0)
                    subscriptions.Remove(msgName);
            }
        }

        public void Send(string msgName, object content)
        {
            if (string.IsNullOrEmpty(msgName))
                throw new ArgumentException("message name is empty", nameof(msgName));

            // Subscribers are copied under the lock and called after it is released, so a callback
            // may register, unregister or send without changing the list being walked; one
            // unregistered during this send still runs.
            var targets = new List<Subscription>();
            lock (syncRoot)
            {
                List<Subscription> list;
                if (subscriptions.TryGetValue(msgName, out list))
                    targets.AddRange(list);

                // Exact-name subscribers run before "*" subscribers; a receiver registered under
                // both is called twice, while sending "*" itself calls "*" subscribers once.
                if (msgName != AnyMsg && subscriptions.TryGetValue(AnyMsg, out list))
                    targets.AddRange(list);
            }

            foreach (var target in targets)
            {
                try
                {
                    target.Callback(msgName, content);
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Format("[MsgBus] {0} message \"{1}\" handler failed: {2}", name, msgName, e));
                }
            }
        }
    }
}
