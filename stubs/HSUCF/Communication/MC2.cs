// Stand-in for the framework's MC2 (message centre) API: subscribe parameters and a subscriber
// connected to the attached message-centre stand-in (HSUCF.Service.MessageCentre).
using HSUCF.Service;
using System;
using System.Collections.Generic;

namespace HSUCF.Communication
{
    public delegate void OnReceivedPubMsgEventHandler(int subscribeID, byte[] data, SubscribeRecvData appendData);

    public class SubscribeRecvData
    {
        public string TopicName { get; set; }
    }

    public class MC2Exception : Exception
    {
        public MC2Exception(string message) : base(message)
        {
        }
    }

    public interface IMC2SubscribeParameter : IDisposable
    {
        string TopicName { get; set; }

        /// <summary>
        /// False: the messages published on the topic before the subscription are delivered too.
        /// </summary>
        bool FromNow { get; set; }

        /// <summary>
        /// True: takes the place of this subscriber's earlier subscription on the same topic.
        /// </summary>
        bool Replace { get; set; }

        int SendInterval { get; set; }

        /// <summary>
        /// Only messages whose field equals the value are delivered.
        /// </summary>
        void SetFilter(string field, string value);

        /// <summary>
        /// The fields a delivered message holds; all of them when none is set.
        /// </summary>
        void SetReturnField(string field);
    }

    public class MC2SubscribeParameter : IMC2SubscribeParameter
    {
        internal readonly Dictionary<string, string> Filters = new Dictionary<string, string>();
        internal readonly List<string> ReturnFields = new List<string>();

        public string TopicName { get; set; }

        public bool FromNow { get; set; }

        public bool Replace { get; set; }

        public int SendInterval { get; set; }

        public void SetFilter(string field, string value)
        {
            Filters[field] = value;
        }

        public void SetReturnField(string field)
        {
            ReturnFields.Add(field);
        }

        public void Dispose()
        {
            // The message centre keeps its own copy of what the subscription needs.
        }
    }

    public interface IMC2Subscriber
    {
        event OnReceivedPubMsgEventHandler OnPublished;

        /// <summary>
        /// Gives the subscription's id.
        /// </summary>
        int Subscribe(IMC2SubscribeParameter parameter, uint timeout);

        void CancelSubscribe(string topic);
    }

    internal class MC2Subscriber : IMC2Subscriber, IDisposable
    {
        private readonly MessageCentre centre;

        public MC2Subscriber(MessageCentre centre)
        {
            this.centre = centre;
        }

        public event OnReceivedPubMsgEventHandler OnPublished;

        public int Subscribe(IMC2SubscribeParameter parameter, uint timeout)
        {
            return centre.Subscribe(this, (MC2SubscribeParameter)parameter);
        }

        public void CancelSubscribe(string topic)
        {
            centre.Cancel(this, topic);
        }

        public void Dispose()
        {
            centre.Cancel(this, null);
        }

        internal void Deliver(int subscribeId, byte[] data, string topic)
        {
            OnPublished?.Invoke(subscribeId, data, new SubscribeRecvData { TopicName = topic });
        }
    }
}
