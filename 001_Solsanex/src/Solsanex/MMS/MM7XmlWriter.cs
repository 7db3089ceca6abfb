/*
 * Turns MM7 request and response objects into SOAP envelope XML by extending XmlTextWriter.
 * WriteRequest and WriteResponse open the envelope, with a transaction-ID header when one is
 * given, and the body. They then pick a per-type writer by runtime type and close the body and
 * envelope; responses of the two error types are also wrapped in a SOAP fault. Each per-type
 * writer opens one element in the namespace that the static table maps to this writer's version
 * string, writes its children in a fixed order through shared helpers for version, status,
 * addresses and timestamps, and closes that element. Element and attribute names, SOAP namespaces,
 * prefixes, date formats and exception messages all come by numeric id through LookupString.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using Solsanex.MMS.MM7;

namespace Solsanex.MMS
{
    /// <summary>
    /// Each instance serves one MM7 version, fixed at construction; any number of requests or
    /// responses can go through it, and each gets its own document start and end.
    /// </summary>
    public class MM7XmlWriter : XmlTextWriter
    {
        /// <summary>
        /// Version key for the namespace table, stored as given. It is not checked here; an unknown
        /// key fails only when the first MM7-namespaced element is written.
        /// </summary>
        readonly string _mm7Version;

        /// <summary>
        /// Static and shared by every writer in the process. Writers look it up each time they
        /// write an element, so changes made through AddNamespace also reach writers that already
        /// exist.
        /// </summary>
        internal static readonly Dictionary<string, string> _namespaces = new Dictionary<string, string>
        {
            // The 3GPP TS 23.140 MM7 schema namespaces of the versions the library writes by default.
            { "5.3.0", "http://www.3gpp.org/ftp/Specs/archive/23_series/23.140/schema/REL-5-MM7-1-0" },
            { "6.8.0", "http://www.3gpp.org/ftp/Specs/archive/23_series/23.140/schema/REL-6-MM7-1-4" }
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MM7XmlWriter(System.IO.TextWriter writer, string version)
            : base(writer)
        {
            Bootstrap3.Bootstrapper.cyp();
            // Only this field is set here; the underlying writer is passed to the base class,
            // which owns it.
            _mm7Version = version;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddNamespace(string version, string ns)
        {
            // Adds the version or replaces its namespace, so calling again with the same version
            // keeps only the last namespace. The change is global because the table is static.
            if (_namespaces.ContainsKey(version))
                _namespaces[version] = ns;
            else
                _namespaces.Add(version, ns);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string LookupString(int id)
        {
            // Every literal name this class writes passes through here, so a wrong id changes the
            // XML element or attribute name without any compile error.
            return Resources3.StringTable.cvp(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetCurrentVersionNamespace()
        {
            // Example: a writer built with "6.8.0" gets the REL-6 namespace from the default
            // table; a writer built with "6.5.0" reaches the throw unless AddNamespace registered
            // that key first.
            if (_namespaces.ContainsKey(_mm7Version))
            {
                return _namespaces[_mm7Version];
            }
            else
            {
                // By the time this throws, the XML declaration and the opening envelope elements
                // have usually gone to the underlying writer already, so the output is left
                // incomplete.
                throw new Exception(LookupString(5490));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteTransactionID(string transactionId)
        {
            // The three-argument overload gives the element a prefix and namespace of its own. The
            // MM7 namespace is looked up here too, so an unknown version fails already inside the
            // header.
            WriteStartElement(LookupString(5714), LookupString(3532), GetCurrentVersionNamespace());
            // Adds one prefixed attribute in the namespace that the envelope and body also use,
            // with a fixed value from the table.
            WriteAttributeString(LookupString(5724), LookupString(5734), LookupString(5766), LookupString(5852));
            // The transaction ID is written as escaped text content.
            WriteValue(transactionId);
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteRequest(GenericRequest request)
        {
            // The start call leaves Envelope and Body open. WriteSoapEnvelopeEnd closes exactly
            // those two elements, so the MM7 element written between them must be fully closed on
            // its own.
            WriteSoapEnvelopeStart(request.TransactionID);
            // Chooses the body content by the request's runtime type.
            WriteMM7Request(request);
            WriteSoapEnvelopeEnd();
            // Pushes the finished document into the TextWriter given to the constructor, so the
            // caller can read it right away.
            Flush();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteMM7Request(GenericRequest request)
        {
            // This check runs after WriteSoapEnvelopeStart has already read the transaction ID
            // from the request.
            if (request == null)
                throw new ArgumentNullException(LookupString(5858));

            // Only four request types are known; the tests use `is`, so subclasses of these types
            // are matched too, by the first test that fits.
            if (request is SubmitRequest)
            {
                WriteMM7SubmitRequest((SubmitRequest)request);
            }
            else if (request is DeliverRequest)
            {
                WriteMM7DeliverRequest((DeliverRequest)request);
            }
            else if (request is DeliveryReportRequest)
            {
                WriteMM7DeliveryReportRequest((DeliveryReportRequest)request);
            }
            else if (request is ReadReplyReportRequest)
            {
                WriteMM7ReadReplyReportRequest((ReadReplyReportRequest)request);
            }
            else
                throw new NotSupportedException(LookupString(5876) + request.GetType().FullName);
        }

        /// <summary>
        /// Write response
        /// </summary>
        /// <param name="response">MM7 response</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteResponse(GenericResponse response)
        {
            // The null check comes before any output, so a null response writes nothing at all.
            if (response == null)
                throw new ArgumentNullException(LookupString(5946));

            // Unlike WriteRequest, this method does not call Flush; the caller must flush or close
            // the writer before the output is complete in the TextWriter.
            WriteSoapEnvelopeStart(response.TransactionID);

            // The two error response types are tested first, and only they get the fault wrapper.
            // The other types go straight into the body.
            if (response is VASPErrorResponse)
            {
                // The fault start leaves its innermost element open; the error element is written
                // inside it, and WriteSoapFaultEnd closes the two elements that are still open.
                WriteSoapFaultStart();
                WriteMM7VASPErrorResponse((VASPErrorResponse)response);
                WriteSoapFaultEnd();
            }
            else if (response is RSErrorResponse)
            {
                WriteSoapFaultStart();
                WriteMM7RSErrorResponse((RSErrorResponse)response);
                WriteSoapFaultEnd();
            }
            else if (response is SubmitResponse)
            {
                WriteMM7SubmitResponse((SubmitResponse)response);
            }
            else if (response is DeliverResponse)
            {
                WriteMM7DeliverResponse((DeliverResponse)response);
            }
            else if (response is DeliveryReportResponse)
            {
                WriteMM7DeliveryReportResponse((DeliveryReportResponse)response);
            }
            else if (response is ReadReplyReportResponse)
            {
                WriteMM7ReadReplyReportResponse((ReadReplyReportResponse)response);
            }
            else
            {
                throw new NotSupportedException(LookupString(5876) + response.GetType().FullName);
            }

            // Closes body and envelope, then ends the document.
            WriteSoapEnvelopeEnd();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7SubmitResponse(SubmitResponse response)
        {
            // The two-argument overload puts this element in the MM7 namespace for the writer's
            // version; its children use the single-argument overload and get no namespace argument
            // of their own.
            WriteStartElement(LookupString(2170), GetCurrentVersionNamespace());

            // Writes the version element and, when present, the status block, always ahead of the
            // message ID.
            WriteMM7ResponseStatus(response);

            // The message ID is optional here: a null or empty value writes no element at all.
            if (!string.IsNullOrEmpty(response.MessageID))
            {
                WriteStartElement(LookupString(2446));
                WriteValue(response.MessageID);
                WriteEndElement();
            }

            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7DeliverRequest(DeliverRequest request)
        {
            WriteStartElement(LookupString(2214), GetCurrentVersionNamespace());
            // Writes the version from the request object, followed by the relay server ID. The
            // version here is the message's own value, which can differ from the version that
            // chose the namespace.
            WriteMM7RSRequest(request);

            // Elements appear in the order of these calls, so reordering these blocks reorders the
            // XML.
            if (!string.IsNullOrEmpty(request.LinkedID))
            {
                WriteStartElement(LookupString(5966));
                WriteValue(request.LinkedID);
                WriteEndElement();
            }

            WriteStartElement(LookupString(2490));
            // The sender is always written. An address with no number, RFC 2822 address or short
            // code leaves this element empty.
            WriteMM7Address(request.Sender);
            WriteEndElement();

            WriteStartElement(LookupString(2506));
            // Formatted with the table's date format string; see WriteTimeStampToStream.
            WriteTimeStampToStream(request.TimeStamp);
            WriteEndElement();

            WriteStartElement(LookupString(2750));
            // Priority is always written here as the enum's name, even when it is the None member.
            // The submit request skips that member.
            WriteValue(request.Priority.ToString());
            WriteEndElement();

            if (!string.IsNullOrEmpty(request.Subject))
            {
                WriteStartElement(LookupString(2770));
                WriteValue(request.Subject);
                WriteEndElement();
            }

            // Recipients and its three lists must be non-null, because their counts are read
            // directly. When all three lists are empty, the wrapper element is left out
            // completely.
            if (request.Recipients.To.Count > 0 || request.Recipients.Cc.Count > 0 || request.Recipients.Bcc.Count > 0)
            {
                WriteStartElement(LookupString(2788));
                WriteMM7Recipients(request.Recipients);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ReplyChargingID))
            {
                WriteStartElement(LookupString(5986));
                WriteValue(request.ReplyChargingID);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ContentHref))
            {
                WriteStartElement(LookupString(2812));
                // The attribute value is a fixed prefix from the table joined to ContentHref, so
                // ContentHref must not already carry that prefix.
                WriteAttributeString(LookupString(2830), LookupString(396) + request.ContentHref);
                WriteEndElement();
            }

            // Closes the deliver element opened at the top of this method.
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7Recipients(Recipients recipients)
        {
            // Writes To, then Cc, then Bcc, each address in its own child element. For example, 2
            // To and 1 Bcc give three children in that order. An empty list adds nothing.
            for (int i = 0; i < recipients.To.Count; i++)
            {
                WriteStartElement(LookupString(3178));
                WriteMM7Address(recipients.To[i]);
                WriteEndElement();
            }

            for (int i = 0; i < recipients.Cc.Count; i++)
            {
                WriteStartElement(LookupString(3186));
                WriteMM7Address(recipients.Cc[i]);
                WriteEndElement();
            }

            for (int i = 0; i < recipients.Bcc.Count; i++)
            {
                WriteStartElement(LookupString(3194));
                WriteMM7Address(recipients.Bcc[i]);
                WriteEndElement();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteTimeStampToStream(DateTime time)
        {
            // DateTime.ToString with a format string and no provider uses the current culture for
            // culture-sensitive parts of the pattern. The value is not converted between time
            // zones and is written as stored.
            WriteValue(time.ToString(LookupString(6020)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteMM7RSRequest(RSGenericRequest request)
        {
            // The version element must come before the relay server ID, so this base call has to
            // run first.
            WriteMM7BaseRequest(request);
            WriteStartElement(LookupString(2842));
            // The relay server ID is written unconditionally, even when it has no value.
            WriteValue(request.MMSRelayServerID);
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteMM7BaseRequest(GenericRequest request)
        {
            // Requests add nothing beyond the shared message version, so this only passes the
            // request on.
            WriteMM7BaseMessage(request);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7BaseMessage(GenericMessage message)
        {
            WriteStartElement(LookupString(3404));
            // Takes the version text from the message, not from _mm7Version. For example, a
            // "6.8.0" writer sending a message whose MM7Version is "5.3.0" writes the REL-6
            // namespace with 5.3.0 as the text.
            WriteValue(message.MM7Version);
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7DeliverResponse(DeliverResponse response)
        {
            WriteStartElement(LookupString(2238), GetCurrentVersionNamespace());
            WriteMM7ResponseStatus(response);
            // The service code is the only optional child this response has beyond the status.
            if (!string.IsNullOrEmpty(response.ServiceCode))
            {
                WriteStartElement(LookupString(3378));
                WriteValue(response.ServiceCode);
                WriteEndElement();
            }
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7ReadReplyReportResponse(ReadReplyReportResponse response)
        {
            // Like the other plain responses, this element holds only the version and the optional
            // status.
            WriteStartElement(LookupString(2366), GetCurrentVersionNamespace());
            WriteMM7ResponseStatus(response);
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteMM7DeliveryReportRequest(DeliveryReportRequest request)
        {
            WriteStartElement(LookupString(2262), GetCurrentVersionNamespace());
            // Relay server requests share the version and relay-server-ID prefix before their own
            // fields.
            WriteMM7RSRequest(request);

            // MessageID, Recipient, Sender, Date and MMStatus are always written; the fields after
            // them are written only when set.
            WriteStartElement(LookupString(2446));
            WriteValue(request.MessageID);
            WriteEndElement();

            WriteStartElement(LookupString(2468));
            WriteMM7Address(request.Recipient);
            WriteEndElement();

            WriteStartElement(LookupString(2490));
            WriteMM7Address(request.Sender);
            WriteEndElement();

            WriteStartElement(LookupString(2652));
            // The report's Date property goes through the same date formatting as other
            // timestamps.
            WriteTimeStampToStream(request.Date);
            WriteEndElement();

            WriteStartElement(LookupString(2528));
            // The status enum is written by its member name through ToString, with no XML-name
            // mapping.
            WriteValue(request.MMStatus.ToString());
            WriteEndElement();

            // The None member of the enum means "not set" and leaves the element out.
            if (request.MMStatusExtension != MMStatusExtensionType.None)
            {
                WriteStartElement(LookupString(2664));
                WriteValue(request.MMStatusExtension.ToString());
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.StatusText))
            {
                WriteStartElement(LookupString(2548));
                WriteValue(request.StatusText);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ApplicID))
            {
                WriteStartElement(LookupString(2572));
                WriteValue(request.ApplicID);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ReplyApplicID))
            {
                WriteStartElement(LookupString(2592));
                WriteValue(request.ReplyApplicID);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.AuxApplicInfo))
            {
                WriteStartElement(LookupString(2622));
                WriteValue(request.AuxApplicInfo);
                WriteEndElement();
            }

            // The capabilities element appears only for a non-null object. If that object has
            // neither of its two values set, the element is written empty.
            if (request.UACapabilities != null)
            {
                WriteStartElement(LookupString(2702));
                WriteMM7CapabilitiesType(request.UACapabilities);
                WriteEndElement();
            }

            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7CapabilitiesType(CapabilitiesType capabilities)
        {
            // Each capability child is written only when its string is non-empty.
            if (!string.IsNullOrEmpty(capabilities.UAProf))
            {
                WriteStartElement(LookupString(2734));
                WriteValue(capabilities.UAProf);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(capabilities.TimeStamp))
            {
                // This reuses the timestamp element name, but the capability timestamp is a string
                // written as it is, with no date formatting.
                WriteStartElement(LookupString(2506));
                WriteValue(capabilities.TimeStamp);
                WriteEndElement();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7ReadReplyReportRequest(ReadReplyReportRequest request)
        {
            // Same layout as the delivery report, but with a TimeStamp in place of Date, and with
            // no status extension and no capabilities.
            WriteStartElement(LookupString(2338), GetCurrentVersionNamespace());
            WriteMM7RSRequest(request);

            WriteStartElement(LookupString(2446));
            WriteValue(request.MessageID);
            WriteEndElement();

            WriteStartElement(LookupString(2468));
            WriteMM7Address(request.Recipient);
            WriteEndElement();

            WriteStartElement(LookupString(2490));
            WriteMM7Address(request.Sender);
            WriteEndElement();

            // The time is formatted through WriteTimeStampToStream.
            WriteStartElement(LookupString(2506));
            WriteTimeStampToStream(request.TimeStamp);
            WriteEndElement();

            WriteStartElement(LookupString(2528));
            // Always written, by enum member name.
            WriteValue(request.MMStatus.ToString());
            WriteEndElement();

            if (!string.IsNullOrEmpty(request.StatusText))
            {
                WriteStartElement(LookupString(2548));
                WriteValue(request.StatusText);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ApplicID))
            {
                WriteStartElement(LookupString(2572));
                WriteValue(request.ApplicID);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ReplyApplicID))
            {
                WriteStartElement(LookupString(2592));
                WriteValue(request.ReplyApplicID);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.AuxApplicInfo))
            {
                WriteStartElement(LookupString(2622));
                WriteValue(request.AuxApplicInfo);
                WriteEndElement();
            }

            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7DeliveryReportResponse(DeliveryReportResponse response)
        {
            // Holds the version and the optional status only.
            WriteStartElement(LookupString(2300), GetCurrentVersionNamespace());
            WriteMM7ResponseStatus(response);
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7RSErrorResponse(RSErrorResponse response)
        {
            // This error element goes inside the fault detail opened by WriteSoapFaultStart, yet
            // it still carries the MM7 namespace.
            WriteStartElement(LookupString(2394), GetCurrentVersionNamespace());
            WriteMM7ResponseStatus(response);
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7VASPErrorResponse(VASPErrorResponse response)
        {
            // Same structure as the relay-server error, with a different element name.
            WriteStartElement(LookupString(2418), GetCurrentVersionNamespace());
            WriteMM7ResponseStatus(response);
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteSoapFaultStart()
        {
            // The fault element gets the same namespace URI that the envelope uses.
            WriteStartElement(LookupString(2156), LookupString(5766));

            // The two fixed child elements get literal text from the table through WriteString,
            // which escapes it.
            WriteStartElement(LookupString(3428));
            WriteString(LookupString(6088));
            WriteEndElement();

            WriteStartElement(LookupString(3450));
            WriteString(LookupString(6112));
            WriteEndElement();

            // Left open on purpose; the error element goes inside it, and WriteSoapFaultEnd closes
            // it.
            WriteStartElement(LookupString(3500));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteSoapFaultEnd()
        {
            // Closes the detail element and then the fault, matching the two elements
            // WriteSoapFaultStart left open.
            WriteEndElement();
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteSoapEnvelopeStart(string transactionId)
        {
            // Writes the XML declaration. This must be the first call on the writer for each
            // document.
            WriteStartDocument();
            // The envelope is opened with an explicit prefix, which declares its namespace there.
            // Later elements in that namespace can then reuse the prefix.
            WriteStartElement(LookupString(5724), LookupString(6140), LookupString(5766));

            // Only a null ID leaves out the header; an empty string still writes the header with
            // an empty transaction element.
            if (transactionId != null)
            {
                WriteStartElement(LookupString(2128), LookupString(5766));
                WriteTransactionID(transactionId);
                WriteEndElement();
            }

            // Body is left open for the message writer and is closed by WriteSoapEnvelopeEnd.
            WriteStartElement(LookupString(2144), LookupString(5766));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteSoapEnvelopeEnd()
        {
            // Closes body, then envelope; WriteEndDocument then finishes the document, so the body
            // content must already be closed.
            WriteEndElement();
            WriteEndElement();
            WriteEndDocument();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7Version(GenericMessage message)
        {
            // Writes the same element as WriteMM7BaseMessage, with the version taken from the
            // message.
            WriteStartElement(LookupString(3404));
            WriteValue(message.MM7Version);
            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7ResponseStatus(GenericResponse response)
        {
            // The version is always written first; the status follows only when there is one.
            WriteMM7Version(response);

            // A null Status leaves the response with the version element alone.
            if (response.Status != null)
            {
                WriteStartElement(LookupString(3516));
                WriteMM7Status(response.Status);
                WriteEndElement();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7Status(ResponseStatus status)
        {
            WriteStartElement(LookupString(3562));
            // The status code is always written; StatusText and Details are each written only when
            // non-empty.
            WriteValue(status.StatusCode);
            WriteEndElement();

            if (!string.IsNullOrEmpty(status.StatusText))
            {
                WriteStartElement(LookupString(2548));
                WriteValue(status.StatusText);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(status.Details))
            {
                WriteStartElement(LookupString(3586));
                WriteValue(status.Details);
                WriteEndElement();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteMM7SubmitRequest(SubmitRequest request)
        {
            WriteStartElement(LookupString(2192), GetCurrentVersionNamespace());
            // Submit requests have no relay server ID, so only the version comes before the sender
            // block.
            WriteMM7Version(request);

            // A non-null sender identification always gets its wrapper, even when none of its
            // parts is set.
            if (request.SenderIdentification != null)
            {
                WriteStartElement(LookupString(3204));
                WriteMM7SenderID(request.SenderIdentification);
                WriteEndElement();
            }

            // These are the same three loops as in WriteMM7Recipients, written inline; Recipients
            // and its lists must be non-null.
            if (request.Recipients.To.Count > 0 || request.Recipients.Cc.Count > 0 || request.Recipients.Bcc.Count > 0)
            {
                WriteStartElement(LookupString(2788));

                for (var i = 0; i < request.Recipients.To.Count; i++)
                {
                    WriteStartElement(LookupString(3178));
                    WriteMM7Address(request.Recipients.To[i]);
                    WriteEndElement();
                }

                for (var i = 0; i < request.Recipients.Cc.Count; i++)
                {
                    WriteStartElement(LookupString(3186));
                    WriteMM7Address(request.Recipients.Cc[i]);
                    WriteEndElement();
                }

                for (var i = 0; i < request.Recipients.Bcc.Count; i++)
                {
                    WriteStartElement(LookupString(3194));
                    WriteMM7Address(request.Recipients.Bcc[i]);
                    WriteEndElement();
                }

                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ServiceCode))
            {
                WriteStartElement(LookupString(3378));
                WriteValue(request.ServiceCode);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.LinkedID))
            {
                WriteStartElement(LookupString(5966));
                WriteValue(request.LinkedID);
                WriteEndElement();
            }

            // The message class and timestamp are always written; the class is written by enum
            // member name.
            WriteStartElement(LookupString(2878));
            WriteValue(request.MessageClass.ToString());
            WriteEndElement();

            WriteStartElement(LookupString(2506));
            WriteValue(request.TimeStamp.ToString(LookupString(6020)));
            WriteEndElement();

            // Both null and DateTime.MinValue count as "not set", so a default DateTime leaves out
            // the expiry element.
            if (request.ExpiryDate.HasValue && request.ExpiryDate.Value != DateTime.MinValue)
            {
                WriteStartElement(LookupString(6160));
                WriteValue(request.ExpiryDate.Value.ToString(LookupString(6020)));
                WriteEndElement();
            }

            // The earliest delivery time follows the same not-set rule as the expiry date.
            if (request.EarliestDeliveryTime.HasValue && request.EarliestDeliveryTime.Value != DateTime.MinValue)
            {
                WriteStartElement(LookupString(6184));
                WriteValue(request.EarliestDeliveryTime.Value.ToString(LookupString(6020)));
                WriteEndElement();
            }

            WriteStartElement(LookupString(2906));
            // The delivery report element is always written, using the Indicator type's explicit
            // conversion to bool.
            WriteValue((bool)request.DeliveryReport);
            WriteEndElement();

            // An indicator is left out when it is null or equal to Indicator.Null. Otherwise its
            // ToString text is written in lower case.
            if (request.ReadReply != null && request.ReadReply != Indicator.Null)
            {
                WriteStartElement(LookupString(6228));
                WriteValue(request.ReadReply.ToString().ToLower());
                WriteEndElement();
            }

            // The reply-charging element appears only when the indicator converts to true, and its
            // one attribute is the formatted ReplyDeadline.
            if ((bool)request.ReplyCharging)
            {
                WriteStartElement(LookupString(2938));
                WriteAttributeString(LookupString(3104), request.ReplyDeadline.ToString(LookupString(6020)));
                WriteEndElement();
            }

            // Unlike the deliver request, priority is omitted when it is the None member.
            if (request.Priority != Priorities.None)
            {
                WriteStartElement(LookupString(2750));
                WriteValue(request.Priority.ToString());
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.Subject))
            {
                WriteStartElement(LookupString(2770));
                WriteValue(request.Subject);
                WriteEndElement();
            }

            // The Empty member means "not set", and any other member is written by name.
            if (request.ChargedParty != ChargedParty.Empty)
            {
                WriteStartElement(LookupString(6250));
                WriteValue(request.ChargedParty.ToString());
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ChargedPartyID))
            {
                WriteStartElement(LookupString(6278));
                WriteValue(request.ChargedPartyID);
                WriteEndElement();
            }

            // Written as an xs:boolean through the bool conversion, unlike ReadReply, which goes
            // through lowercased ToString.
            if (request.DistributionIndicator != null && request.DistributionIndicator != Indicator.Null)
            {
                WriteStartElement(LookupString(2996));
                WriteValue((bool)request.DistributionIndicator);
                WriteEndElement();
            }

            // Only null leaves this out. An empty array still writes an empty wrapper. For
            // example, {1, 2} writes two child elements holding 1 and 2, in array order.
            if (request.DeliveryCondition != null)
            {
                WriteStartElement(LookupString(3042));

                int[] conditions = request.DeliveryCondition;
                for (var i = 0; i < conditions.Length; i++)
                {
                    WriteStartElement(LookupString(3170));
                    WriteValue(conditions[i]);
                    WriteEndElement();
                }

                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ApplicID))
            {
                WriteStartElement(LookupString(2572));
                WriteValue(request.ApplicID);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ReplyApplicID))
            {
                WriteStartElement(LookupString(2592));
                WriteValue(request.ReplyApplicID);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.AuxApplicInfo))
            {
                WriteStartElement(LookupString(2622));
                WriteValue(request.AuxApplicInfo);
                WriteEndElement();
            }

            // ContentClass is the only enum here written through its XML name mapping, not through
            // ToString; the None member leaves it out.
            if (request.ContentClass != ContentClass.None)
            {
                WriteStartElement(LookupString(2968));
                WriteValue(Metadata.EnumMetadata.GetXmlEnumValue(request.ContentClass));
                WriteEndElement();
            }

            if (request.DRMContent != null && request.DRMContent != Indicator.Null)
            {
                WriteStartElement(LookupString(3080));
                WriteValue((bool)request.DRMContent);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(request.ContentHref))
            {
                WriteStartElement(LookupString(2812));
                // Same prefixed href as in the deliver request. The element is written only when
                // ContentHref is non-empty, so the adaptations attribute never appears without it.
                WriteAttributeString(LookupString(2830), LookupString(396) + request.ContentHref);

                // The adaptations attribute follows the same null and Indicator.Null rule as the
                // other indicators, written in lower case.
                if (request.Adaptations != null && request.Adaptations != Indicator.Null)
                    WriteAttributeString(LookupString(3134), request.Adaptations.ToString().ToLower());

                WriteEndElement();
            }

            WriteEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteMM7SenderID(SenderID senderId)
        {
            // Each sender part is optional and written only when set. Leaving all three out gives
            // an empty sender identification element.
            if (!string.IsNullOrEmpty(senderId.VASPID))
            {
                WriteStartElement(LookupString(3248));
                WriteValue(senderId.VASPID);
                WriteEndElement();
            }

            if (!string.IsNullOrEmpty(senderId.VASID))
            {
                WriteStartElement(LookupString(3264));
                WriteValue(senderId.VASID);
                WriteEndElement();
            }

            if (senderId.SenderAddress != null)
            {
                WriteStartElement(LookupString(3278));

                // For one version string from the table, the sender address is written as the
                // plain text of its ToString. For every other version, it is written as the
                // structured address element.
                if (_mm7Version == LookupString(3626))
                    WriteValue(senderId.SenderAddress.ToString());
                else
                    WriteMM7Address(senderId.SenderAddress);

                WriteEndElement();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void WriteMM7Address(Address address)
        {
            // Only one form is written, in the order number, RFC 2822 address, short code. An
            // address with a number and an email writes just the number, and one with none of the
            // three writes nothing.
            if (!string.IsNullOrEmpty(address.Number))
            {
                WriteStartElement(LookupString(3308));
                // The display-only attribute appears only when the flag is true. It is written
                // through bool.ToString in lower case, as the xs:boolean "true".
                if (address.DisplayOnly.GetValueOrDefault(false))
                    WriteAttributeString(LookupString(6310), address.DisplayOnly.ToString().ToLower());
                WriteValue(address.Number);
                WriteEndElement();
            }
            else if (!string.IsNullOrEmpty(address.RFC2822Address))
            {
                WriteStartElement(LookupString(3324));
                // Same display-only rule as the number branch: a null or false flag leaves out the
                // attribute.
                if (address.DisplayOnly.GetValueOrDefault(false))
                    WriteAttributeString(LookupString(6310), address.DisplayOnly.ToString().ToLower());
                WriteValue(address.RFC2822Address);
                WriteEndElement();
            }
            else if (!string.IsNullOrEmpty(address.ShortCode))
            {
                WriteStartElement(LookupString(3356));
                // The short code comes last and is used only when both earlier forms are empty.
                if (address.DisplayOnly.GetValueOrDefault(false))
                    WriteAttributeString(LookupString(6310), address.DisplayOnly.ToString().ToLower());
                WriteValue(address.ShortCode);
                WriteEndElement();
            }
        }
    }
}
