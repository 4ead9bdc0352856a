// Stands in for Prism 5's Microsoft.Practices.Prism.PubSubEvents (event aggregator, PubSubEvent).
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.PubSubEvents
{
    /// <summary>
    /// The base of the aggregated events.
    /// </summary>
    public abstract class EventBase
    {
    }

    /// <summary>
    /// Gives one event object per event type.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Keeps one event object per event type.
    /// </summary>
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

    /// <summary>
    /// An event with a payload, published to its subscribers.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<Action<TPayload>> _subscriptions = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(action);
            }
        }

        public void Publish(TPayload payload)
        {
            Action<TPayload>[] subscriptions;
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
                s(payload);
            }
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                _subscriptions.Remove(subscriber);
            }
        }
    }
}
