// Stand-in for the PubSub4 package (not served): an in-process hub. Every subscriber of a message
// type gets each message of that type published by anyone; a subscriber that is an IContext gets
// its handler run through that context (for view models, the UI thread).
using System;
using System.Collections.Generic;
using System.Linq;

namespace PubSub4
{
    public interface IContext
    {
        bool IsSynchronized { get; }

        void Invoke(Action action);

        void BeginInvoke(Action action);
    }

    public static class PubSubExtensions
    {
        private static readonly List<KeyValuePair<object, Delegate>> Subscriptions = new List<KeyValuePair<object, Delegate>>();

        public static void Subscribe<T>(this object subscriber, Action<T> handler)
        {
            lock (Subscriptions)
            {
                Subscriptions.Add(new KeyValuePair<object, Delegate>(subscriber, handler));
            }
        }

        public static void Publish<T>(this object publisher, T message)
        {
            List<KeyValuePair<object, Delegate>> receivers;
            lock (Subscriptions)
            {
                receivers = Subscriptions.Where(item => item.Value is Action<T>).ToList();
            }

            foreach (var receiver in receivers)
            {
                var handler = (Action<T>) receiver.Value;
                Action deliver = () => handler(message);
                var context = receiver.Key as IContext;
                if (context == null)
                    deliver();
                else if (context.IsSynchronized)
                    context.Invoke(deliver);
                else
                    context.BeginInvoke(deliver);
            }
        }
    }
}
