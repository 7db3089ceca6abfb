namespace Solsanex.SMPP.Common
{
    /// <summary>
    /// SMPP v3.4 command_status values. The SMPPCLIENT_ codes are set by the client itself, never sent on
    /// the wire, and lie outside the protocol's range.
    /// </summary>
    public enum CommandStatus : uint
    {
        ESME_ROK = 0x00000000,
        ESME_RINVMSGLEN = 0x00000001,
        ESME_RINVCMDLEN = 0x00000002,
        ESME_RINVCMDID = 0x00000003,
        ESME_RINVBNDSTS = 0x00000004,
        ESME_RALYBND = 0x00000005,
        ESME_RINVPRTFLG = 0x00000006,
        ESME_RINVREGDLVFLG = 0x00000007,
        ESME_RSYSERR = 0x00000008,
        ESME_RINVSRCADR = 0x0000000A,
        ESME_RINVDSTADR = 0x0000000B,
        ESME_RINVMSGID = 0x0000000C,
        ESME_RBINDFAIL = 0x0000000D,
        ESME_RINVPASWD = 0x0000000E,
        ESME_RINVSYSID = 0x0000000F,
        ESME_RCANCELFAIL = 0x00000011,
        ESME_RREPLACEFAIL = 0x00000013,
        ESME_RMSGQFUL = 0x00000014,
        ESME_RINVSERTYP = 0x00000015,
        ESME_RINVNUMDESTS = 0x00000033,
        ESME_RINVDLNAME = 0x00000034,
        ESME_RINVDESTFLAG = 0x00000040,
        ESME_RINVSUBREP = 0x00000042,
        ESME_RINVESMCLASS = 0x00000043,
        ESME_RCNTSUBDL = 0x00000044,
        ESME_RSUBMITFAIL = 0x00000045,
        ESME_RINVSRCTON = 0x00000048,
        ESME_RINVSRCNPI = 0x00000049,
        ESME_RINVDSTTON = 0x00000050,
        ESME_RINVDSTNPI = 0x00000051,
        ESME_RINVSYSTYP = 0x00000053,
        ESME_RINVREPFLAG = 0x00000054,
        ESME_RINVNUMMSGS = 0x00000055,
        ESME_RTHROTTLED = 0x00000058,
        ESME_RINVSCHED = 0x00000061,
        ESME_RINVEXPIRY = 0x00000062,
        ESME_RINVDFTMSGID = 0x00000063,
        ESME_RX_T_APPN = 0x00000064,
        ESME_RX_P_APPN = 0x00000065,
        ESME_RX_R_APPN = 0x00000066,
        ESME_RQUERYFAIL = 0x00000067,
        ESME_RINVOPTPARSTREAM = 0x000000C0,
        ESME_ROPTPARNOTALLWD = 0x000000C1,
        ESME_RINVPARLEN = 0x000000C2,
        ESME_RMISSINGOPTPARAM = 0x000000C3,
        ESME_RINVOPTPARAMVAL = 0x000000C4,
        ESME_RDELIVERYFAILURE = 0x000000FE,
        ESME_RUNKNOWNERR = 0x000000FF,

        /// <summary>The client has no open connection.</summary>
        SMPPCLIENT_NOCONN = 0x10000001,
        /// <summary>No response came within the response timeout.</summary>
        SMPPCLIENT_RCVTIMEOUT = 0x10000002,
        /// <summary>The client is connected but not bound.</summary>
        SMPPCLIENT_UNBOUND = 0x10000003,
        /// <summary>The request failed for another reason.</summary>
        SMPPCLIENT_UNKNOWNERROR = 0x10000004,
        /// <summary>The peer answered the request with generic_nack.</summary>
        SMPPCLIENT_GENERIC_NACK = 0x10000005,
        /// <summary>The peer answered the request with a response of another command.</summary>
        SMPPCLIENT_UNEXPRESP = 0x10000006,
    }
}
