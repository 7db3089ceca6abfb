using Solsanex.SMPP.PDU;

namespace Solsanex.SMPP
{
    /// <summary>Raised when an enquire_link arrives.</summary>
    public delegate void EnquireLinkEventHandler(object sender, EnquireLink data);

    /// <summary>Raised when an unbind arrives.</summary>
    public delegate void UnBindEventHandler(object sender, UnBind data);

    /// <summary>Raised when a data_sm arrives.</summary>
    public delegate void DataSmEventHandler(object sender, DataSm data);

    /// <summary>Raised when a PDU is sent or received.</summary>
    public delegate void PduEventHandler(object sender, SmppPDU data);

    /// <summary>Raised when the connection is closed.</summary>
    public delegate void DisconnectedEventHandler(object sender);

    /// <summary>Raised on the server when a client binds.</summary>
    public delegate void BindEventHandler(object sender, Bind data);

    /// <summary>Raised when an outbind arrives.</summary>
    public delegate void OutBindEventHandler(object sender, OutBind data);

    /// <summary>Raised on the server when a submit_sm arrives.</summary>
    public delegate void SubmitSmEventHandler(object sender, SubmitSm data);

    /// <summary>Raised on the server when a submit_multi arrives.</summary>
    public delegate void SubmitMultiEventHandler(object sender, SubmitMulti data);

    /// <summary>Raised on the server when a query_sm arrives.</summary>
    public delegate void QuerySmEventHandler(object sender, QuerySm data);

    /// <summary>Raised on the server when a cancel_sm arrives.</summary>
    public delegate void CancelSmEventHandler(object sender, CancelSm data);

    /// <summary>Raised on the server when a replace_sm arrives.</summary>
    public delegate void ReplaceSmEventHandler(object sender, ReplaceSm data);

    /// <summary>Raised on the client when a deliver_sm arrives.</summary>
    public delegate void DeliverSmEventHandler(object sender, DeliverSm data);

    /// <summary>Raised with the response of a bind.</summary>
    public delegate void BindRespEventHandler(object sender, BindResp data);
}

namespace Solsanex.SMPP.Common
{
    /// <summary>Raised when a connection attempt ends; success tells whether it was made.</summary>
    public delegate void ConnectedEventHandler(object sender, bool success);

    /// <summary>Called when the connection was found lost.</summary>
    public delegate void ConnectionLostCallback();

    /// <summary>Raised by MessageComposer for a joined or timed-out message.</summary>
    public delegate void MessageEventHandler(object sender, MessageEventHandlerArgs args);
}
