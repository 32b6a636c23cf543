// Stand-in for the message centre, in process: whoever starts it (a test, the example) publishes
// messages, and it delivers each to the subscriptions on its topic whose filters it matches.
using HSUCF.Communication;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace HSUCF.Service
{
    public class MessageCentre
    {
        public class Subscription
        {
            public int Id { get; internal set; }

            public string Topic { get; internal set; }

            public Dictionary<string, string> Filters { get; internal set; }

            public List<string> ReturnFields { get; internal set; }

            public bool FromNow { get; internal set; }

            public int SendInterval { get; internal set; }

            internal MC2Subscriber Subscriber { get; set; }
        }

        private static MessageCentre current;

        private readonly object sync = new object();
        private readonly List<Subscription> subscriptions = new List<Subscription>();
        private readonly List<KeyValuePair<string, IDictionary<string, object>>> published = new List<KeyValuePair<string, IDictionary<string, object>>>();
        private int lastId;

        internal static MessageCentre Current
        {
            get { return current; }
        }

        /// <summary>
        /// Makes this the message centre that UcfContext.GetSubscriber connects to.
        /// </summary>
        public void Attach()
        {
            current = this;
        }

        public static void Detach()
        {
            current = null;
        }

        /// <summary>
        /// Topics whose subscribe the centre refuses, with an MC2Exception.
        /// </summary>
        public HashSet<string> Refused { get; } = new HashSet<string>();

        public List<Subscription> Subscriptions
        {
            get
            {
                lock (sync)
                {
                    return subscriptions.ToList();
                }
            }
        }

        public void Publish(string topic, IDictionary<string, object> fields)
        {
            List<Subscription> targets;
            lock (sync)
            {
                published.Add(new KeyValuePair<string, IDictionary<string, object>>(topic, fields));
                targets = subscriptions.Where(s => s.Topic == topic).ToList();
            }
            foreach (Subscription subscription in targets)
            {
                Deliver(subscription, fields);
            }
        }

        internal int Subscribe(MC2Subscriber subscriber, MC2SubscribeParameter parameter)
        {
            if (Refused.Contains(parameter.TopicName))
            {
                throw new MC2Exception("subscribe refused for topic " + parameter.TopicName);
            }
            var subscription = new Subscription
            {
                Topic = parameter.TopicName,
                Filters = new Dictionary<string, string>(parameter.Filters),
                ReturnFields = parameter.ReturnFields.ToList(),
                FromNow = parameter.FromNow,
                SendInterval = parameter.SendInterval,
                Subscriber = subscriber
            };
            List<IDictionary<string, object>> earlier;
            lock (sync)
            {
                subscription.Id = ++lastId;
                if (parameter.Replace)
                {
                    subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Topic == subscription.Topic);
                }
                subscriptions.Add(subscription);
                earlier = parameter.FromNow ? new List<IDictionary<string, object>>() : published.Where(p => p.Key == subscription.Topic).Select(p => p.Value).ToList();
            }
            foreach (var fields in earlier)
            {
                Deliver(subscription, fields);
            }
            return subscription.Id;
        }

        /// <summary>
        /// Ends the subscriber's subscriptions on the topic, or all of them for a null topic.
        /// </summary>
        internal void Cancel(MC2Subscriber subscriber, string topic)
        {
            lock (sync)
            {
                subscriptions.RemoveAll(s => s.Subscriber == subscriber && (topic == null || s.Topic == topic));
            }
        }

        private static void Deliver(Subscription subscription, IDictionary<string, object> fields)
        {
            bool matches = subscription.Filters.All(f => fields.ContainsKey(f.Key) && Convert.ToString(fields[f.Key], CultureInfo.InvariantCulture) == f.Value);
            if (!matches)
            {
                return;
            }
            IEnumerable<KeyValuePair<string, object>> returned = subscription.ReturnFields.Count == 0
                ? fields
                : subscription.ReturnFields.Where(fields.ContainsKey).Select(f => new KeyValuePair<string, object>(f, fields[f]));
            subscription.Subscriber.Deliver(subscription.Id, T2Packer.Pack(new[] { returned }), subscription.Topic);
        }
    }
}
