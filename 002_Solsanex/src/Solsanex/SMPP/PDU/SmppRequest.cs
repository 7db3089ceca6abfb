/*
 * Defines the abstract base classes for SMPP request and response PDUs, plus a static factory that
 * turns a header's command code into a concrete PDU object. CreateResponse builds a reply header
 * through CreateResponseHeader and GetResponseCommand, then passes it to CreatePdu and casts the
 * result to SmppResponse. The generic request type adds a settable slot for its typed response.
 * Both command lookups throw ArgumentOutOfRangeException for codes they do not handle.
 */
namespace Solsanex.SMPP.PDU
{
	using Common;
	using CommandLookup;
	using System;

	/// <summary>
	/// Base for every request PDU, holding its readable formatting and the static helpers that
	/// build PDUs and replies from headers.
	/// </summary>
	public abstract class SmppRequest : SmppPDU
	{
		/// <summary>
		/// Creates new instance of PDU with specified header.
		/// </summary>
		protected SmppRequest(SmppHeader header) : base(header)
		{
		}

		/// <summary>
		/// Converts PDU to readable string.
		/// </summary>
		public override string ToString()
		{
			// The sequence number shown here is the value CreateResponseHeader copies into a
			// reply, so a request and its response print with the same number.
			return string.Format("{0}: [Seq.: {1}]", CommandNameCache.GetCommandSetName(this.Header.Command), this.Header.Sequence);
		}

		/// <summary>
		/// Takes an object but casts it to SmppHeader inside CreateResponseHeader, so passing any
		/// other type throws InvalidCastException before a PDU is built.
		/// </summary>
		internal static SmppResponse CreateResponse(object requestHeader)
		{
			var header = SmppRequest.CreateResponseHeader(requestHeader);
			// Each command that GetResponseCommand returns has a case in CreatePdu, so this step
			// does not reach the default throw.
			return (SmppResponse)SmppRequest.CreatePdu(header);
		}

		internal static SmppPDU CreatePdu(object pduHeader)
		{
			SmppHeader header = (SmppHeader)pduHeader;

			// The three bind commands share one Bind class, as do the three bind replies with
			// BindResp, and the header's command is what tells them apart.
			switch (header.Command)
			{
				case CommandSet.GenericNack:
				return new GenericNack(header);

				case CommandSet.BindReceiver:
				case CommandSet.BindTransmitter:
				case CommandSet.BindTransceiver:
				return new Bind(header);

				case CommandSet.BindReceiverResp:
				case CommandSet.BindTransmitterResp:
				case CommandSet.BindTransceiverResp:
				return new BindResp(header);

				case CommandSet.QuerySm:
				return new QuerySm(header);

				case CommandSet.QuerySmResp:
				return new QuerySmResp(header);

				case CommandSet.SubmitSm:
				return new SubmitSm(header);

				case CommandSet.SubmitSmResp:
				return new SubmitSmResp(header);

				case CommandSet.DeliverSm:
				return new DeliverSm(header);

				case CommandSet.DeliverSmResp:
				return new DeliverSmResp(header);

				case CommandSet.Unbind:
				return new UnBind(header);

				case CommandSet.UnbindResp:
				return new UnBindResp(header);

				case CommandSet.CancelSm:
				return new CancelSm(header);

				case CommandSet.CancelSmResp:
				return new CancelSmResp(header);

				case CommandSet.Outbind:
				return new OutBind(header);

				case CommandSet.EnquireLink:
				return new EnquireLink(header);

				case CommandSet.EnquireLinkResp:
				return new EnquireLinkResp(header);

				case CommandSet.SubmitMulti:
				return new SubmitMulti(header);

				case CommandSet.SubmitMultiResp:
				return new SubmitMultiResp(header);

				case CommandSet.AlertNotification:
				return new AlertNotification(header);

				case CommandSet.DataSm:
				return new DataSm(header);

				case CommandSet.DataSmResp:
				return new DataSmResp(header);

				case CommandSet.ReplaceSm:
				return new ReplaceSm(header);

				case CommandSet.ReplaceSmResp:
				return new ReplaceSmResp(header);

				// A command code without a PDU class here throws instead of returning null.
				default:
				throw new ArgumentOutOfRangeException();
			}
		}

		internal static SmppHeader CreateResponseHeader(object requestHeader)
		{
			SmppHeader header = (SmppHeader)requestHeader;
			CommandSet command = GetResponseCommand(header.Command);
			// The reply always starts with status ESME_ROK and reuses the request's sequence. For
			// example, SubmitSm with sequence 7 becomes SubmitSmResp, ESME_ROK, sequence 7.
			return new SmppHeader(command, CommandStatus.ESME_ROK, header.Sequence);
		}

		/// <summary>
		/// Only the twelve request commands listed below map to a reply. GenericNack, Outbind,
		/// AlertNotification and every response command fall to the default and throw.
		/// </summary>
		internal static CommandSet GetResponseCommand(CommandSet command)
		{
			switch (command)
			{
				case CommandSet.BindReceiver:
					return CommandSet.BindReceiverResp;

				case CommandSet.BindTransmitter:
					return CommandSet.BindTransmitterResp;

				case CommandSet.QuerySm:
					return CommandSet.QuerySmResp;

				case CommandSet.SubmitSm:
					return CommandSet.SubmitSmResp;

				case CommandSet.DeliverSm:
					return CommandSet.DeliverSmResp;

				case CommandSet.Unbind:
					return CommandSet.UnbindResp;

				case CommandSet.ReplaceSm:
					return CommandSet.ReplaceSmResp;

				case CommandSet.CancelSm:
					return CommandSet.CancelSmResp;

				case CommandSet.BindTransceiver:
					return CommandSet.BindTransceiverResp;

				case CommandSet.EnquireLink:
					return CommandSet.EnquireLinkResp;

				case CommandSet.SubmitMulti:
					return CommandSet.SubmitMultiResp;

				case CommandSet.DataSm:
					return CommandSet.DataSmResp;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}

	/// <summary>
	/// Base for response PDUs, which add nothing beyond the shared header constructor.
	/// </summary>
	public abstract class SmppResponse : SmppPDU
	{
		/// <summary>
		/// Creates new instance of PDU with specified header.
		/// </summary>
		protected SmppResponse(SmppHeader header) : base(header)
		{
		}
	}

	/// <summary>
	/// Represents a request pdu for SMPP Protocol.
	/// </summary>
	public abstract class SmppRequest<TResponse> : SmppRequest
		where TResponse : SmppResponse
	{
		/// <summary>
		/// Creates new instance of PDU with specified header.
		/// </summary>
		protected SmppRequest(SmppHeader header) : base(header)
		{
		}

		/// <summary>
		/// Response expected by SMPP Protocol, or null.
		/// </summary>
		public TResponse Response { get; set; }
	}
}
