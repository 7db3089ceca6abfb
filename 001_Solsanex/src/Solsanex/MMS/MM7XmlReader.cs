/*
 * Reads an XML stream and turns it into one GenericMessage subclass, choosing the type from the
 * name of the first element inside a particular wrapper element. ReadMessage scans the whole
 * document, keeps the text of a transaction-id element, and hands off to a reader for each message
 * type once it meets the wrapper. Each reader records the depth of its start element, reads
 * forward until the cursor climbs back to that depth, fills fields from the descendant elements it
 * recognises, and ignores the rest. Fields that several message types share go through small
 * helpers that return true when they used up the current element. All element and attribute names
 * come from LookupString ids rather than literals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Solsanex.MMS.MM7;

namespace Solsanex.MMS
{
    /// <summary>
    /// Subclassing XmlTextReader lets every helper work on one forward-only cursor through Read,
    /// Depth, LocalName, ReadString and GetAttribute. The helpers therefore run in the same order
    /// as the elements appear in the document, and each one leaves the cursor where the next should
    /// start.
    /// </summary>
    public class MM7XmlReader : XmlTextReader
    {
        public MM7XmlReader(Stream stream) : base(stream)
        {
            // With no resolver, external resources referenced by the document are not fetched.
            this.XmlResolver = null;
            // A document that contains a DOCTYPE makes Read throw XmlException instead of
            // processing the DTD.
            this.DtdProcessing = DtdProcessing.Prohibit;
            // Dropping whitespace nodes means a Read from a start tag lands straight on the next
            // element or text. The "skip anything that isn't an element" checks in the loops
            // depend on this.
            this.WhitespaceHandling = WhitespaceHandling.None;
        }

        /// <summary>
        /// Returns the last message parsed, with the most recent transaction id attached, or null
        /// if no wrapper element is found or its first child has an unknown name.
        /// </summary>
        public GenericMessage ReadMessage()
        {
            GenericMessage message = null;
            string transactionId = null;
            // The loop uses >= rather than >, so siblings at the starting depth are processed too.
            // On a freshly built reader Depth is 0, so the scan runs to the end of the document.
            int depth = Depth;
            while (Read() && Depth >= depth)
            {
                if (NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                string name = LocalName;
                if (name == null)
                {
                    continue;
                }

                // The transaction id is only applied to a message parsed later in the loop, so
                // this element has to come before the wrapper element in the document.
                if (name == LookupString(2128))
                {
                    transactionId = ReadTransactionId();
                    continue;
                }

                if (name != LookupString(2144))
                {
                    continue;
                }

                // Moves to the next element after the wrapper's start tag, normally its first
                // child, skipping text and comments. The message type is decided by that child's
                // name alone.
                MoveToNextElement();
                string messageName = LocalName;
                // Dispatch on the child's local name. A name that is not listed creates nothing,
                // and message keeps whatever an earlier pass set.
                if (messageName == LookupString(2192))
                {
                    message = ReadSubmitRequest();
                }
                else if (messageName == LookupString(2170))
                {
                    message = ReadSubmitResponse();
                }
                else if (messageName == LookupString(2214))
                {
                    message = ReadDeliverRequest();
                }
                else if (messageName == LookupString(2238))
                {
                    message = ReadDeliverResponse();
                }
                else if (messageName == LookupString(2262))
                {
                    message = ReadDeliveryReportRequest();
                }
                else if (messageName == LookupString(2300))
                {
                    message = ReadDeliveryReportResponse();
                }
                else if (messageName == LookupString(2338))
                {
                    message = ReadReadReplyReportRequest();
                }
                else if (messageName == LookupString(2366))
                {
                    message = ReadReadReplyReportResponse();
                }
                else if (messageName == LookupString(2394))
                {
                    // Both error response types share one generic reader. The element name decides
                    // which concrete type is built.
                    message = ReadErrorResponse<RSErrorResponse>();
                }
                else if (messageName == LookupString(2418))
                {
                    message = ReadErrorResponse<VASPErrorResponse>();
                }
                else if (messageName == LookupString(2156))
                {
                    message = ReadFault();
                }

                if (message != null)
                {
                    // Runs after the type reader returns. For example, a transaction element
                    // placed after the wrapper is read but never copied onto the message already
                    // built.
                    message.TransactionID = transactionId;
                }
            }

            return message;
        }

        /// <summary>
        /// Builds a read-reply report from the descendants of the current element. Elements with
        /// unknown names are skipped, but the loop still walks their children, so a known name
        /// nested deeper is matched too.
        /// </summary>
        private ReadReplyReportRequest ReadReadReplyReportRequest()
        {
            ReadReplyReportRequest request = new ReadReplyReportRequest();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                // Non-element nodes, and elements the shared relay helper has already consumed,
                // are not checked against the names below.
                if (NodeType != XmlNodeType.Element || ReadRelayRequestElement(request))
                {
                    continue;
                }

                string name = LocalName;
                if (name == LookupString(2446))
                {
                    request.MessageID = ReadString();
                }
                else if (name == LookupString(2468))
                {
                    request.Recipient = ReadAddress();
                }
                else if (name == LookupString(2490))
                {
                    request.Sender = ReadAddress();
                }
                else if (name == LookupString(2506))
                {
                    // An empty timestamp element becomes DateTime.MinValue instead of leaving the
                    // property unset.
                    request.TimeStamp = ReadDateTime().GetValueOrDefault(DateTime.MinValue);
                }
                else if (name == LookupString(2528))
                {
                    // Enum.Parse is case-sensitive here and throws ArgumentException for a name
                    // the enum lacks. A numeric string is accepted and cast even if no member has
                    // that value.
                    request.MMStatus = (ReadStatus)Enum.Parse(typeof(ReadStatus), ReadString());
                }
                else if (name == LookupString(2548))
                {
                    request.StatusText = ReadString();
                }
                else if (name == LookupString(2572))
                {
                    request.ApplicID = ReadString();
                }
                else if (name == LookupString(2592))
                {
                    request.ReplyApplicID = ReadString();
                }
                else if (name == LookupString(2622))
                {
                    request.AuxApplicInfo = ReadString();
                }
            }

            return request;
        }

        /// <summary>
        /// Same walk as the read-reply reader, with a delivery-status enum, a status extension and
        /// nested capabilities added.
        /// </summary>
        private DeliveryReportRequest ReadDeliveryReportRequest()
        {
            DeliveryReportRequest request = new DeliveryReportRequest();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element || ReadRelayRequestElement(request))
                {
                    continue;
                }

                string name = LocalName;
                if (name == LookupString(2446))
                {
                    request.MessageID = ReadString();
                }
                else if (name == LookupString(2468))
                {
                    request.Recipient = ReadAddress();
                }
                else if (name == LookupString(2490))
                {
                    request.Sender = ReadAddress();
                }
                else if (name == LookupString(2652))
                {
                    // An empty date element becomes DateTime.MinValue.
                    request.Date = ReadDateTime().GetValueOrDefault(DateTime.MinValue);
                }
                else if (name == LookupString(2528))
                {
                    request.MMStatus = (DeliveryStatus)Enum.Parse(typeof(DeliveryStatus), ReadString());
                }
                else if (name == LookupString(2664))
                {
                    // The extension is parsed with the same strict Enum.Parse rules as the status,
                    // so an unknown value throws.
                    request.MMStatusExtension = (MMStatusExtensionType)Enum.Parse(typeof(MMStatusExtensionType), ReadString());
                }
                else if (name == LookupString(2548))
                {
                    request.StatusText = ReadString();
                }
                else if (name == LookupString(2572))
                {
                    request.ApplicID = ReadString();
                }
                else if (name == LookupString(2592))
                {
                    request.ReplyApplicID = ReadString();
                }
                else if (name == LookupString(2622))
                {
                    request.AuxApplicInfo = ReadString();
                }
                else if (name == LookupString(2702))
                {
                    // ReadCapabilities consumes the whole nested element, so the outer loop
                    // resumes after it.
                    request.UACapabilities = ReadCapabilities();
                }
            }

            return request;
        }

        /// <summary>
        /// Returns null both for an empty element and for one whose first child node is not text,
        /// such as a nested element.
        /// </summary>
        private DateTime? ReadDateTime()
        {
            if (!this.IsEmptyElement)
            {
                this.Read();
                if (this.NodeType == XmlNodeType.Text)
                {
                    // ReadContentAsDateTime parses the text as an xs:dateTime and moves past it.
                    // Text in the wrong format throws FormatException.
                    return new DateTime?(this.ReadContentAsDateTime());
                }
            }

            return default(DateTime?);
        }

        /// <summary>
        /// Collects the profile and timestamp children. Any other child is ignored.
        /// </summary>
        private CapabilitiesType ReadCapabilities()
        {
            CapabilitiesType capabilities = new CapabilitiesType();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                string name = LocalName;
                if (name == LookupString(2734))
                {
                    capabilities.UAProf = ReadString();
                }
                else if (name == LookupString(2506))
                {
                    // This timestamp is kept as the raw string. Everywhere else a timestamp is
                    // parsed into a DateTime.
                    capabilities.TimeStamp = ReadString();
                }
            }

            return capabilities;
        }

        /// <summary>
        /// Builds a deliver request. Shared relay and version fields are handled by
        /// ReadRelayRequestElement before the type-specific names are tried.
        /// </summary>
        private DeliverRequest ReadDeliverRequest()
        {
            DeliverRequest request = new DeliverRequest();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element || ReadRelayRequestElement(request))
                {
                    continue;
                }

                string name = LocalName;
                if (name == LookupString(2506))
                {
                    // TimeStamp is only overwritten when the element has text, so an empty element
                    // keeps the value set by the DeliverRequest constructor.
                    DateTime? timeStamp = ReadDateTime();
                    if (timeStamp.HasValue)
                    {
                        request.TimeStamp = timeStamp.Value;
                    }
                }
                else if (name == LookupString(2750))
                {
                    request.Priority = (Priorities)Enum.Parse(typeof(Priorities), ReadString());
                }
                else if (name == LookupString(2770))
                {
                    request.Subject = ReadString();
                }
                else if (name == LookupString(2788))
                {
                    request.Recipients = ReadRecipients();
                }
                else if (name == LookupString(2490))
                {
                    request.Sender = ReadAddress();
                }
                else if (name == LookupString(5966))
                {
                    request.LinkedID = ReadString();
                }
                else if (name == LookupString(5986))
                {
                    request.ReplyChargingID = ReadString();
                }
                else if (name == LookupString(2812))
                {
                    // GetAttribute returns null when the attribute is absent. In that case
                    // ContentHref stays null and the Replace below is skipped.
                    request.ContentHref = GetAttribute(LookupString(2830));
                    if (request.ContentHref != null)
                    {
                        // String.Replace removes every occurrence of the looked-up string,
                        // wherever it appears in the href, not only at the start.
                        request.ContentHref = request.ContentHref.Replace(LookupString(396), "");
                    }
                }
            }

            return request;
        }

        /// <summary>
        /// Returns true only when the current element was the relay server id and has been read.
        /// Callers use that to skip their own name checks.
        /// </summary>
        private bool ReadRelayRequestElement(RSGenericRequest request)
        {
            if (ReadRequestElement(request))
            {
                return false;
            }

            // ReadString moves the cursor to the end of this element, so the caller's next Read
            // continues with its sibling.
            if (LocalName == LookupString(2842))
            {
                request.MMSRelayServerID = ReadString();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a submit request. Shared version and sender-identification elements go through
        /// ReadVaspRequestElement first, and unknown names are ignored.
        /// </summary>
        private SubmitRequest ReadSubmitRequest()
        {
            SubmitRequest request = new SubmitRequest();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element || ReadVaspRequestElement(request))
                {
                    continue;
                }

                string name = LocalName;
                if (name == LookupString(2770))
                {
                    request.Subject = ReadString();
                }
                else if (name == LookupString(2788))
                {
                    request.Recipients = ReadRecipients();
                }
                else if (name == LookupString(2750))
                {
                    request.Priority = (Priorities)Enum.Parse(typeof(Priorities), ReadString());
                }
                else if (name == LookupString(2506))
                {
                    DateTime? timeStamp = ReadDateTime();
                    if (timeStamp.HasValue)
                    {
                        request.TimeStamp = timeStamp.Value;
                    }
                }
                else if (name == LookupString(2572))
                {
                    request.ApplicID = ReadString();
                }
                else if (name == LookupString(2592))
                {
                    request.ReplyApplicID = ReadString();
                }
                else if (name == LookupString(2622))
                {
                    request.AuxApplicInfo = ReadString();
                }
                else if (name == LookupString(2878))
                {
                    request.MessageClass = (MessageClass)Enum.Parse(typeof(MessageClass), ReadString());
                }
                else if (name == LookupString(2906))
                {
                    request.DeliveryReport = Indicator.Parse(ReadString());
                }
                else if (name == LookupString(2938))
                {
                    // The reply deadline is an attribute on the reply-charging element, not a
                    // child, so it is read before anything moves the cursor.
                    string replyDeadline = GetAttribute(LookupString(3104));
                    if (replyDeadline != null)
                    {
                        // RoundtripKind keeps the Kind the text implies: a trailing Z gives Utc,
                        // an offset gives Local, and no zone gives Unspecified.
                        request.ReplyDeadline = XmlConvert.ToDateTime(replyDeadline, XmlDateTimeSerializationMode.RoundtripKind);
                    }

                    // Reply charging is switched on whenever the element is present, whether or
                    // not it carries a deadline.
                    request.ReplyCharging = Indicator.True;
                }
                else if (name == LookupString(2968))
                {
                    request.ContentClass = (ContentClass)Metadata.EnumMetadata.ParseEnumValue(typeof(ContentClass), ReadString());
                }
                else if (name == LookupString(2996))
                {
                    request.DistributionIndicator = Indicator.Parse(ReadString());
                }
                else if (name == LookupString(3042))
                {
                    // Returns an array of integers; an empty element yields an empty array rather
                    // than null.
                    request.DeliveryCondition = ReadDeliveryCondition();
                }
                else if (name == LookupString(3080))
                {
                    request.DRMContent = Indicator.Parse(ReadString());
                }
                else if (name == LookupString(3378))
                {
                    request.ServiceCode = ReadString();
                }
                else if (name == LookupString(5966))
                {
                    request.LinkedID = ReadString();
                }
                else if (name == LookupString(6160))
                {
                    // Unlike TimeStamp, ExpiryDate is nullable, so an empty element sets it back
                    // to null.
                    request.ExpiryDate = ReadDateTime();
                }
                else if (name == LookupString(6184))
                {
                    request.EarliestDeliveryTime = ReadDateTime();
                }
                else if (name == LookupString(6228))
                {
                    request.ReadReply = Indicator.Parse(ReadString());
                }
                else if (name == LookupString(6250))
                {
                    request.ChargedParty = (ChargedParty)Enum.Parse(typeof(ChargedParty), ReadString());
                }
                else if (name == LookupString(6278))
                {
                    request.ChargedPartyID = ReadString();
                }
                else if (name == LookupString(2812))
                {
                    // The writer puts the prefix in front of the href, so it is taken off here as
                    // for the deliver request.
                    request.ContentHref = GetAttribute(LookupString(2830))?.Replace(LookupString(396), "");
                    // Adaptations is only set when its attribute is present. Otherwise the
                    // SubmitRequest default is kept.
                    string adaptations = GetAttribute(LookupString(3134));
                    if (adaptations != null)
                    {
                        request.Adaptations = Indicator.Parse(adaptations);
                    }
                }
            }

            return request;
        }

        /// <summary>
        /// Collects the integer content of each matching child, in document order. For example, two
        /// children holding 1 and 3 give [1, 3].
        /// </summary>
        private int[] ReadDeliveryCondition()
        {
            List<int> values = new List<int>();
            // Returning early here matters: for an empty element, Read would move onto the next
            // sibling and the loop test would end the walk with the caller's cursor already past
            // it.
            if (IsEmptyElement)
            {
                return values.ToArray();
            }

            int depth = Depth;
            while (Read() && Depth > depth)
            {
                // Only children with the looked-up name count. Any other child, and any text
                // directly inside, is skipped.
                if (NodeType != XmlNodeType.Element || LocalName != LookupString(3170))
                {
                    continue;
                }

                if (!IsEmptyElement)
                {
                    Read();
                    if (NodeType == XmlNodeType.Text)
                    {
                        // ReadContentAsInt throws FormatException for non-integer text. An empty
                        // child adds nothing rather than a zero.
                        values.Add(ReadContentAsInt());
                    }
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Appends each To, Cc and Bcc child to its list in document order. A repeated element adds
        /// another address instead of replacing the earlier one.
        /// </summary>
        private Recipients ReadRecipients()
        {
            Recipients recipients = new Recipients();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                string name = LocalName;
                if (name == LookupString(3178))
                {
                    recipients.To.Add(ReadAddress());
                }
                else if (name == LookupString(3186))
                {
                    recipients.Cc.Add(ReadAddress());
                }
                else if (name == LookupString(3194))
                {
                    recipients.Bcc.Add(ReadAddress());
                }
            }

            return recipients;
        }

        /// <summary>
        /// Returns true only when the sender-identification element was consumed. Like the relay
        /// helper, it tries the shared request fields first.
        /// </summary>
        private bool ReadVaspRequestElement(VASPGenericRequest request)
        {
            if (ReadRequestElement(request))
            {
                return false;
            }

            if (LocalName == LookupString(3204))
            {
                request.SenderIdentification = ReadSenderIdentification();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Requests add no fields of their own at this level, so this only forwards to the
        /// message-level check.
        /// </summary>
        private bool ReadRequestElement(GenericRequest request)
        {
            return ReadMessageElement(request);
        }

        /// <summary>
        /// Fills VASPID, VASID and the sender address from the children. An empty element returns
        /// an all-default SenderID.
        /// </summary>
        private SenderID ReadSenderIdentification()
        {
            SenderID sender = new SenderID();
            // Same early return as ReadDeliveryCondition, so an empty element does not pull the
            // cursor onto its sibling.
            if (IsEmptyElement)
            {
                return sender;
            }

            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                string name = LocalName;
                if (name == LookupString(3248))
                {
                    sender.VASPID = ReadString();
                }
                else if (name == LookupString(3264))
                {
                    sender.VASID = ReadString();
                }
                else if (name == LookupString(3278))
                {
                    sender.SenderAddress = ReadAddress();
                }
            }

            return sender;
        }

        /// <summary>
        /// Accepts an address either as typed child elements or as bare text. For example, an
        /// element with no children and text 12345 gives Number = "12345".
        /// </summary>
        private Address ReadAddress()
        {
            Address address = new Address();
            if (IsEmptyElement)
            {
                return address;
            }

            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType == XmlNodeType.Element)
                {
                    string name = LocalName;
                    // The display-only attribute is read from each child element, not from the
                    // address element itself. The last child that carries it decides the value.
                    string displayOnly = GetAttribute(LookupString(6310));
                    if (displayOnly != null)
                    {
                        // bool.Parse accepts "true" or "False" in any case, with surrounding
                        // whitespace, but throws FormatException for "1" or "0".
                        address.DisplayOnly = bool.Parse(displayOnly);
                    }
                    if (name == LookupString(3308))
                    {
                        address.Number = ReadString();
                    }
                    else if (name == LookupString(3324))
                    {
                        address.RFC2822Address = ReadString();
                    }
                    else if (name == LookupString(3356))
                    {
                        address.ShortCode = ReadString();
                    }
                }
                else if (NodeType == XmlNodeType.Text)
                {
                    // Only text sitting directly under the address element reaches this branch,
                    // because ReadString above has already consumed the text of typed children.
                    address.Number = Value;
                }
            }

            return address;
        }

        /// <summary>
        /// Takes the status through ReadResponseElement and the message id. Any other element is
        /// ignored.
        /// </summary>
        private SubmitResponse ReadSubmitResponse()
        {
            SubmitResponse response = new SubmitResponse();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element || ReadResponseElement(response))
                {
                    continue;
                }

                if (LocalName == LookupString(2446))
                {
                    response.MessageID = ReadString();
                }
            }

            return response;
        }

        /// <summary>
        /// Takes the status and the service code only.
        /// </summary>
        private DeliverResponse ReadDeliverResponse()
        {
            DeliverResponse response = new DeliverResponse();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element || ReadResponseElement(response))
                {
                    continue;
                }

                if (LocalName == LookupString(3378))
                {
                    response.ServiceCode = ReadString();
                }
            }

            return response;
        }

        /// <summary>
        /// This response has no fields beyond the shared status, so every element is just offered
        /// to ReadResponseElement.
        /// </summary>
        private DeliveryReportResponse ReadDeliveryReportResponse()
        {
            DeliveryReportResponse response = new DeliveryReportResponse();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType == XmlNodeType.Element)
                {
                    ReadResponseElement(response);
                }
            }

            return response;
        }

        /// <summary>
        /// Same as the delivery report response: only the status is taken.
        /// </summary>
        private ReadReplyReportResponse ReadReadReplyReportResponse()
        {
            ReadReplyReportResponse response = new ReadReplyReportResponse();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType == XmlNodeType.Element)
                {
                    ReadResponseElement(response);
                }
            }

            return response;
        }

        /// <summary>
        /// The version element is the only field common to every message type. Returns true when it
        /// was read.
        /// </summary>
        private bool ReadMessageElement(GenericMessage message)
        {
            if (LocalName == LookupString(3404))
            {
                message.MM7Version = ReadString();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parses a fault. When its detail wraps an RS or VASP error response, that error response
        /// is returned instead of a SoapFaultResponse.
        /// </summary>
        private GenericMessage ReadFault()
        {
            SoapFaultResponse fault = new SoapFaultResponse();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                // Names are lowercased before comparison. Element names here match in any letter
                // case, but a table string containing capitals could never match.
                string name = LocalName.ToLower();
                if (name == LookupString(3428))
                {
                    fault.faultcode = ReadString();
                }
                else if (name == LookupString(3450))
                {
                    fault.faultstring = ReadString();
                }
                else if (name == LookupString(3476))
                {
                    fault.faultactor = ReadString();
                }
                else if (name == LookupString(3500))
                {
                    // Steps into the detail element to its first child element. That child's name
                    // decides how the detail is read.
                    MoveToNextElement();
                    string detailName = LocalName;
                    if (detailName == LookupString(2394))
                    {
                        // Returning here drops any faultcode, faultstring or faultactor already
                        // collected, and leaves the rest of the fault unread.
                        return ReadErrorResponse<RSErrorResponse>();
                    }

                    if (detailName == LookupString(2418))
                    {
                        return ReadErrorResponse<VASPErrorResponse>();
                    }

                    if (detailName == LookupString(3516))
                    {
                        fault.Status = ReadResponseStatus();
                    }
                    else
                    {
                        // Any other detail child is kept only as the text ReadString returns for
                        // it.
                        fault.detail = ReadString();
                    }
                }
            }

            return fault;
        }

        /// <summary>
        /// Returns the text of the first matching child of the current element, or null once the
        /// element ends without one.
        /// </summary>
        private string ReadTransactionId()
        {
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType == XmlNodeType.Element && LocalName == LookupString(3532))
                {
                    // The cursor is left on the matched child's end tag, so ReadMessage's loop
                    // carries on through the rest of the enclosing element.
                    return ReadString();
                }
            }

            return null;
        }

        /// <summary>
        /// Builds either error response type. Only the status element is read from its children.
        /// </summary>
        private T ReadErrorResponse<T>() where T : GenericErrorResponse, new()
        {
            // Activator.CreateInstance<T>() builds the instance the same way new T() would.
            T response = Activator.CreateInstance<T>();
            int depth = this.Depth;
            while (this.Read() && this.Depth > depth)
            {
                if (this.NodeType == XmlNodeType.Element)
                {
                    this.ReadResponseElement<T>(response);
                }
            }

            return response;
        }

        /// <summary>
        /// Returns true when the status element was read, so callers skip their own name checks for
        /// it.
        /// </summary>
        private bool ReadResponseElement<T>(T response) where T : GenericResponse, new()
        {
            if (LocalName == LookupString(3516))
            {
                response.Status = ReadResponseStatus();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a status from its code, text and details children. Other children are ignored.
        /// </summary>
        private ResponseStatus ReadResponseStatus()
        {
            ResponseStatus status = new ResponseStatus();
            int depth = Depth;
            while (Read() && Depth > depth)
            {
                if (NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                string name = LocalName;
                if (name == LookupString(3562))
                {
                    // int.Parse uses the current culture and throws FormatException for
                    // non-numeric text, so a bad code aborts the whole parse.
                    status.StatusCode = int.Parse(ReadString());
                }
                else if (name == LookupString(2548))
                {
                    status.StatusText = ReadString();
                }
                else if (name == LookupString(3586))
                {
                    status.Details = ReadString();
                }
            }

            return status;
        }

        /// <summary>
        /// Reads at least once and stops on the next element. At end of input Read returns false
        /// and NodeType becomes None, which ends the loop instead of spinning.
        /// </summary>
        private void MoveToNextElement()
        {
            do
            {
                Read();
            }
            while (NodeType != XmlNodeType.None && NodeType != XmlNodeType.Element);
        }

        /// <summary>
        /// Every element and attribute name in the reader goes through this lookup. The same id is
        /// used wherever the same field is read: 2446 feeds MessageID in three readers, and 2548
        /// feeds StatusText in three places.
        /// </summary>
        private static string LookupString(int id)
        {
            return Resources3.StringTable.cvp(id);
        }
    }
}
