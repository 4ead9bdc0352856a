/*
 * Shared base for the device string parsers. It holds the parser type, the open and close channel
 * strings, and the output protocol strategy that does the actual formatting. The strategy is
 * replaced each time an OutputProtocolMessageEvent is published, by asking the factory for the
 * matching strategy. The default Parse and ParseChannel delegate to that strategy. Subclasses set
 * their values in Initialize, which they call from their own constructors after this constructor
 * has subscribed. Dispose removes the subscription.
 */
using System;
using FennoLin.VMux.Core;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
    public abstract class ParserBase : IParser, IDisposable
    {
        private readonly IEventAggregator eventAggregator;

        public abstract void Initialize();

        // Fields
        private ParserTypes parseName;

        public ParserTypes ParseName
        {
            get => parseName;
            protected set => parseName = value;
        }

        private IOutputProtocolStrategy outputProtocol;

        public IOutputProtocolStrategy OutputProtocol
        {
            get => outputProtocol;
            protected set => outputProtocol = value;
        }

        private IOutputProtocolStrategyFactory outputProtocolStrategyFactory;

        public IOutputProtocolStrategyFactory OutputProtocolStrategyFactory
        {
            get => outputProtocolStrategyFactory;
            protected set => outputProtocolStrategyFactory = value;
        }

        protected ParserBase(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory)
        {
            this.eventAggregator = eventAggregator;
            // The aggregator must not be null here because the subscription is made
            // unconditionally. OutputProtocol stays null until the first event that is published
            // after this point.
            this.eventAggregator.GetEvent<OutputProtocolMessageEvent>().Subscribe(this.SetOutputProtocolType);
            this.OutputProtocolStrategyFactory = outputProtocolStrategyFactory;
        }

        /// <summary>
        /// Runs for every published protocol type. The factory result replaces any earlier
        /// strategy, and all later Parse and ParseChannel calls use it.
        /// </summary>
        protected void SetOutputProtocolType(OutputProtocolType protocolType)
        {
            this.OutputProtocol = this.OutputProtocolStrategyFactory.GetOutputProtocolByType(protocolType);
        }

        private string closeChannelString;

        public string CloseChannelString
        {
            get => closeChannelString;
            protected set => closeChannelString = value;
        }

        private string openChannelString;

        public string OpenChannelString
        {
            get => openChannelString;
            protected set => openChannelString = value;
        }

        /// <summary>
        /// Throws NullReferenceException if no output protocol has been selected yet.
        /// </summary>
        public virtual string Parse(IDevice device, string message)
        {
            return this.OutputProtocol.Parse(device, message);
        }

        public virtual string ParseChannel(IChannel channel, string message)
        {
            return this.OutputProtocol.ParseChannel(channel, message);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.eventAggregator?.GetEvent<OutputProtocolMessageEvent>().Unsubscribe(this.SetOutputProtocolType);
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
