/*
 * Turns raw device messages into channel-prefixed measurement strings for the Fischer parser type.
 * Parse checks in order: a plain integer, the measure pattern, then the timeout pattern. Integer 1
 * gives a fixed placeholder reading for the device's first channel, and any other integer is
 * invalid. A measure match is prefixed with the two-digit virtual channel number and "MW", with
 * "+" added when the message has no minus sign.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using FennoLin.VMux.Core.Enums;
using FennoLin.VMux.Core.Interfaces;
using FennoLin.VMux.Infrastructure.Models.Channels;
using FennoLin.VMux.Protocols.Globals;
using Microsoft.Practices.Prism.PubSubEvents;

namespace FennoLin.VMux.Infrastructure.Logic.Parser
{
	[Serializable]
	public class FischerStringParser : ParserBase
	{
		private readonly Regex _measureRx;
		private readonly Regex _timeoutRx;

		public FischerStringParser(IEventAggregator eventAggregator, IOutputProtocolStrategyFactory outputProtocolStrategyFactory) : base(eventAggregator, outputProtocolStrategyFactory)
		{
			_measureRx = new Regex(FischerGlobals.RegexMeasureKey);
			_timeoutRx = new Regex(EuroMuxGlobals.RegexTimeOutKey);
			Initialize();
		}

		/// <summary>
		/// Sealed and called from the constructor, so subclasses cannot change these values; this
		/// parser uses no open or close channel strings.
		/// </summary>
		public sealed override void Initialize()
		{
			ParseName = ParserTypes.Fischer;
			CloseChannelString = string.Empty;
			OpenChannelString = string.Empty;
		}

		public override string Parse(IDevice device, string message)
		{
			StringBuilder replaceStringBuilder = new StringBuilder(message);

			if (int.TryParse(message, out int number))
			{
				switch (number)
				{
					case 1:
						// Cast throws if any channel checked is not a FischerChannel.
						var activeChannel = device.Channels.Cast<FischerChannel>().FirstOrDefault();
						if (activeChannel != null)
						{
							// Example: virtual channel 3 gives "03MW -999,999".
							return $"{activeChannel.VirtualChannelNumber:D2}MW -999,999";
						}
						// With no channel, "1" falls through to the pattern checks.
						break;

					default:
						return GlobalStrings.InvalidMessageString;
				}
			}

			var match = _measureRx.Match(message);
			if (match.Success)
			{
				var channel = device.Channels.Cast<FischerChannel>().FirstOrDefault();
				if (channel != null)
				{
					if (replaceStringBuilder.ToString().Contains("-"))
					{
						// Example, if the pattern matches: with channel 7, "-1.25" becomes "07MW
						// -1.25" and "1.25" becomes "07MW +1.25".
						replaceStringBuilder.Insert(0, channel.VirtualChannelNumber.ToString("D2") + "MW ");
					}
					else
					{
						replaceStringBuilder.Insert(0, channel.VirtualChannelNumber.ToString("D2") + "MW +");
					}
				}

				return replaceStringBuilder.ToString();
			}

			var timeoutMatch = _timeoutRx.Match(message);

			return timeoutMatch.Success ? GlobalStrings.InvalidMessageString : GlobalStrings.InvalidMessageString;
		}
	}
}
