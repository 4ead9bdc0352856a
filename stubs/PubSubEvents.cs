// Stands in for Prism 5's Microsoft.Practices.Prism.PubSubEvents (event aggregator, PubSubEvent, ThreadOption, SubscriptionToken).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public class SubscriptionToken
    {
    }

    public abstract class EventBase
    {
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out EventBase ev))
                {
                    ev = new TEventType();
                    _events.Add(typeof(TEventType), ev);
                }
                return (TEventType)ev;
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
            bool keepSubscriberReferenceAlive = false, Predicate<TPayload> filter = null)
        {
            var subscription = new Subscription { Action = action, Option = threadOption, Filter = filter };
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        public void Publish(TPayload payload)
        {
            Subscription[] subscriptions;
            lock (_subscriptions)
            {
                subscriptions = _subscriptions.ToArray();
            }
            foreach (var s in subscriptions)
            {
                lock (_subscriptions)
                {
                    if (!_subscriptions.Contains(s))
                    {
                        continue;
                    }
                }
                if (s.Filter != null && !s.Filter(payload))
                {
                    continue;
                }
                if (s.Option == ThreadOption.BackgroundThread)
                {
                    Task.Run(() => s.Action(payload));
                }
                else
                {
                    s.Action(payload);
                }
            }
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                int index = _subscriptions.FindIndex(s => s.Action == subscriber);
                if (index >= 0)
                {
                    _subscriptions.RemoveAt(index);
                }
            }
        }

        private class Subscription
        {
            public readonly SubscriptionToken Token = new SubscriptionToken();
            public Action<TPayload> Action;
            public ThreadOption Option;
            public Predicate<TPayload> Filter;
        }
    }
}
