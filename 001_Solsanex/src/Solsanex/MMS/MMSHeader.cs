/*
 * Holds one message header's values, such as addresses, dates, flags, enum codes and identifiers,
 * as settable properties with no validation. It also keeps two static tables that map integer
 * codes to strings. The static constructor runs two bootstrap calls first, then fills fieldNames
 * with codes 0 through 75 and valueNames with fourteen scattered codes. Each string is fetched
 * from Resources3.StringTable by a numeric id. GetFieldName and GetValueName only read these
 * tables and return null for a code that is not present, so callers must handle a missing name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Solsanex.MMS
{
  public class MMSHeader
  {
    #region Properties
    /// <summary>
    /// Each backing field is hidden from debugger variable windows, so inspecting an instance shows
    /// only the public properties and not every value twice.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string bcc;

    /// <summary>
    /// Every property below stores and returns its value exactly as given, with no checks. A string
    /// left unset stays null.
    /// </summary>
    public string Bcc { get => bcc; set { bcc = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string cc;

    public string Cc { get => cc; set { cc = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string contentLocation;

    public string ContentLocation { get => contentLocation; set { contentLocation = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MMSContentType contentType;

    public MMSContentType ContentType { get => contentType; set { contentType = value; } }

    /// <summary>
    /// A DateTime that is never set keeps DateTime.MinValue. Callers cannot tell "unset" apart from
    /// a real minimum date. Expiry and DeliveryTime behave the same way.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DateTime date;

    public DateTime Date { get => date; set { date = value; } }

    /// <summary>
    /// The bool flags default to false until they are assigned.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool deliveryReport;

    public bool DeliveryReport { get => deliveryReport; set { deliveryReport = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DateTime deliveryTime;

    public DateTime DeliveryTime { get => deliveryTime; set { deliveryTime = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private DateTime expiry;

    public DateTime Expiry { get => expiry; set { expiry = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string from;

    public string From { get => from; set { from = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MM7.MessageClass messageClass;

    public MM7.MessageClass MessageClass { get => messageClass; set { messageClass = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string messageId;

    public string MessageID { get => messageId; set { messageId = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private MessageTypes messageType;

    public MessageTypes MessageType { get => messageType; set { messageType = value; } }

    /// <summary>
    /// The version is kept as two independent shorts. Nothing checks their range or ties one to the
    /// other.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private short mmsVersionMajor;

    public short MMSVersionMajor { get => mmsVersionMajor; set { mmsVersionMajor = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private short mmsVersionMinor;

    public short MMSVersionMinor { get => mmsVersionMinor; set { mmsVersionMinor = value; } }

    /// <summary>
    /// MessageSize is a long and is never checked for a negative value.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private long messageSize;

    public long MessageSize { get => messageSize; set { messageSize = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Priorities priority;

    public Priorities Priority { get => priority; set { priority = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool readReply;

    public bool ReadReply { get => readReply; set { readReply = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool reportAllowed;

    public bool ReportAllowed { get => reportAllowed; set { reportAllowed = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private ResponseStatuses responseStatus;

    public ResponseStatuses ResponseStatus { get => responseStatus; set { responseStatus = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string responseText;

    public string ResponseText { get => responseText; set { responseText = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private bool senderVisibility;

    public bool SenderVisibility { get => senderVisibility; set { senderVisibility = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private Status status;

    public Status Status { get => status; set { status = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string subject;

    public string Subject { get => subject; set { subject = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string to;

    public string To { get => to; set { to = value; } }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)] private string transactionId;

    public string TransactionId { get => transactionId; set { transactionId = value; } }
    #endregion

    #region Statics
    /// <summary>
    /// Keys are filled once in the static constructor and only read afterwards by GetFieldName.
    /// </summary>
    private static Dictionary<int, string> fieldNames;
    /// <summary>
    /// The keys are not contiguous, for example 3 to 12, 17, 106, 1000 and 2026. Lookup must go by
    /// key, not by position.
    /// </summary>
    private static Dictionary<int, string> valueNames;
    #endregion

    #region Methods
    /// <summary>
    /// The runtime runs a static constructor once, before the type is first used. If any call in it
    /// throws, later uses of MMSHeader fail with a TypeInitializationException.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static MMSHeader()
    {
      // Both bootstrap calls run before the first string is read from the table. Moving the fills
      // above them would change that order.
      InitializeRuntime();
      InitializeLibrary();
      fieldNames = new Dictionary<int, string>();
      // Some entries call StringTable.cvp directly and others go through ResolveValue.
      // ResolveValue returns that same call's result typed as object. Because the direct calls
      // assign cvp's result straight to a string, the cast succeeds, and both forms yield the same
      // string for the same id.
      fieldNames[0] = (string)ResolveValue(21146);
      fieldNames[1] = (string)ResolveValue(21156);
      fieldNames[2] = (string)ResolveValue(10164);
      fieldNames[3] = (string)ResolveValue(7028);
      fieldNames[4] = (string)ResolveValue(9830);
      fieldNames[5] = (string)ResolveValue(21172);
      fieldNames[6] = (string)ResolveValue(21198);
      fieldNames[7] = (string)ResolveValue(21234);
      fieldNames[8] = Resources3.StringTable.cvp(18506);
      fieldNames[9] = (string)ResolveValue(18622);
      fieldNames[10] = (string)ResolveValue(21262);
      fieldNames[11] = (string)ResolveValue(21310);
      fieldNames[12] = (string)ResolveValue(21336);
      fieldNames[13] = (string)ResolveValue(21370);
      fieldNames[14] = (string)ResolveValue(21412);
      fieldNames[15] = (string)ResolveValue(21456);
      fieldNames[16] = (string)ResolveValue(21502);
      fieldNames[17] = (string)ResolveValue(21532);
      fieldNames[18] = (string)ResolveValue(21574);
      fieldNames[19] = (string)ResolveValue(21644);
      fieldNames[20] = (string)ResolveValue(18556);
      fieldNames[21] = (string)ResolveValue(18686);
      fieldNames[22] = Resources3.StringTable.cvp(21686);
      fieldNames[23] = Resources3.StringTable.cvp(21750);
      fieldNames[24] = (string)ResolveValue(21806);
      fieldNames[25] = (string)ResolveValue(21888);
      fieldNames[26] = (string)ResolveValue(8040);
      fieldNames[27] = (string)ResolveValue(21974);
      fieldNames[28] = Resources3.StringTable.cvp(22034);
      fieldNames[29] = (string)ResolveValue(9632);
      fieldNames[30] = (string)ResolveValue(10756);
      fieldNames[31] = Resources3.StringTable.cvp(17390);
      fieldNames[32] = (string)ResolveValue(13498);
      fieldNames[33] = (string)ResolveValue(18162);
      fieldNames[34] = (string)ResolveValue(22052);
      fieldNames[35] = (string)ResolveValue(698);
      fieldNames[36] = Resources3.StringTable.cvp(22118);
      fieldNames[37] = (string)ResolveValue(22200);
      fieldNames[38] = (string)ResolveValue(22284);
      fieldNames[39] = (string)ResolveValue(22370);
      fieldNames[40] = (string)ResolveValue(918);
      fieldNames[41] = (string)ResolveValue(22404);
      fieldNames[42] = (string)ResolveValue(22458);
      fieldNames[43] = (string)ResolveValue(22520);
      fieldNames[44] = (string)ResolveValue(22576);
      fieldNames[45] = (string)ResolveValue(22636);
      fieldNames[46] = (string)ResolveValue(22670);
      fieldNames[47] = (string)ResolveValue(22720);
      fieldNames[48] = Resources3.StringTable.cvp(22754);
      fieldNames[49] = Resources3.StringTable.cvp(22804);
      fieldNames[50] = (string)ResolveValue(22838);
      fieldNames[51] = (string)ResolveValue(606);
      fieldNames[52] = (string)ResolveValue(22888);
      fieldNames[53] = (string)ResolveValue(22938);
      fieldNames[54] = (string)ResolveValue(23000);
      fieldNames[55] = (string)ResolveValue(12872);
      fieldNames[56] = (string)ResolveValue(23080);
      fieldNames[57] = (string)ResolveValue(23160);
      fieldNames[58] = (string)ResolveValue(23240);
      fieldNames[59] = (string)ResolveValue(23310);
      fieldNames[60] = (string)ResolveValue(23356);
      fieldNames[61] = (string)ResolveValue(8158);
      fieldNames[62] = Resources3.StringTable.cvp(23398);
      fieldNames[63] = (string)ResolveValue(23464);
      fieldNames[64] = (string)ResolveValue(23548);
      fieldNames[65] = (string)ResolveValue(23612);
      fieldNames[66] = (string)ResolveValue(23670);
      fieldNames[67] = Resources3.StringTable.cvp(23736);
      fieldNames[68] = (string)ResolveValue(23798);
      fieldNames[69] = (string)ResolveValue(23872);
      fieldNames[70] = Resources3.StringTable.cvp(23934);
      fieldNames[71] = (string)ResolveValue(23990);
      fieldNames[72] = (string)ResolveValue(24046);
      fieldNames[73] = (string)ResolveValue(24112);
      fieldNames[74] = (string)ResolveValue(24178);
      fieldNames[75] = Resources3.StringTable.cvp(24250);
      // Insertion order does not affect Dictionary lookup. Every key is assigned once, so the
      // indexer never overwrites an earlier entry.
      valueNames = new Dictionary<int, string>();
      valueNames[2026] = (string)ResolveValue(20842);
      valueNames[1000] = (string)ResolveValue(20854);
      valueNames[8] = (string)ResolveValue(20984);
      valueNames[7] = (string)ResolveValue(20960);
      valueNames[6] = Resources3.StringTable.cvp(20936);
      valueNames[5] = Resources3.StringTable.cvp(20912);
      valueNames[4] = Resources3.StringTable.cvp(20888);
      valueNames[3] = (string)ResolveValue(21126);
      valueNames[106] = (string)ResolveValue(20792);
      valueNames[10] = (string)ResolveValue(21032);
      valueNames[9] = (string)ResolveValue(21008);
      valueNames[11] = Resources3.StringTable.cvp(21056);
      valueNames[12] = (string)ResolveValue(21080);
      valueNames[17] = (string)ResolveValue(21104);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetFieldName(int field)
    {
      // This uses two lookups, ContainsKey then the indexer, so an unknown code returns null
      // instead of throwing KeyNotFoundException. For example, 3 returns the string for id 7028,
      // while 76 or -1 returns null.
      if (fieldNames.ContainsKey(field)) {
        return fieldNames[field];
      }
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetValueName(int value)
    {
      // This follows the same pattern as GetFieldName. For example, 2026 returns the string for id
      // 20842, while 2025 returns null.
      if (valueNames.ContainsKey(value)) {
        return valueNames[value];
      }
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InitializeLibrary()
    {
      // This only forwards to Bootstrap3.Bootstrapper. The static constructor calls it second,
      // after InitializeRuntime.
      Bootstrap3.Bootstrapper.cyp();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void InitializeRuntime()
    {
      // This only forwards to Bootstrap4.RuntimeBootstrap. It is the first call the static
      // constructor makes.
      Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static object ResolveValue(int id)
    {
      // The result is returned as object, so every caller in the static constructor casts it back
      // to string.
      return Resources3.StringTable.cvp(id);
    }
    #endregion
  }
}
