namespace Solsanex.SMPP.PDU
{
    using System;
    using Solsanex.SMPP.Common;
    using Solsanex.SMPP.Encodings;
    using Solsanex.SMPP.Headers;
    using Solsanex.SMPP.Parameters;
    using SmsEncoding;
    using EncodingModels;
    using CodingContracts;
    using ParameterContracts;
    using UserDataContracts;

    /// <summary>
    /// Расширения SmppPDU для работы с сообщениями.
    /// </summary>
    public static class SmppMessageExtension
    {
        /// <summary>
        /// Возвращает байты сообщения заголовков и данных.
        /// </summary>
        /// <param name="pdu">объект SubmitSm/DeliverSm/DataSm/etc</param>
        /// <returns></returns>
        internal static byte[] GetShortMessageBytes<T>(this T pdu) where T : SmppPDU
        {
            // The null check happens first so that the caller gets an ArgumentNullException with
            // the parameter name rather than a NullReferenceException.
            if( pdu == null )
                throw new ArgumentNullException( "pdu", "The PDU is null" );

            // получаем данные из пользовательских данных
            var userData = (pdu as IUserDataHolder)?.UserData;

            // An empty ShortMessage counts as absent, so the bytes then come from message_payload.
            if( userData != null && userData.ShortMessage != null && userData.ShortMessage.Length > 0 )
            {
                var msg = userData.ShortMessage;

                // для GSM кодировки необходимо добавлять заполнитель
                if( userData.Headers.Count > 0 )
                {
                    var encodings = pdu.CreateEncoding();

                    // The fill bits apply only to packed GSM 7-bit text that follows a user data
                    // header, so that the septets start on a septet boundary.
                    if( encodings.PrimaryEncoding is GSMPackedEncoding )
                    {
                        // The headers are serialized again only to find their length in octets.
                        var headerLength = SmppWriter.SerializeHeaders( userData.Headers ).Length;

                        // размер заполнителя подбирается в зависимости от размера заголовка чтобы осталось нужное количество свободных бит для полей
                        var paddingLength = Convert.ToByte( ( 7 - ( headerLength * 8 ) % 7 ) % 7 );

                        msg = GSMPackedEncoding.GetByteArray( paddingLength, msg );
                    }
                }

                // Without headers, or for any other encoding, ShortMessage is returned unchanged.
                return msg;
            }

            // This is null when the PDU holds no parameters or has no message_payload.
            return (pdu as IParameterHolder)?.Parameters[OptionalTags.MessagePayload];
        }

        internal static EncodingPair CreateEncoding<T>(this T pdu) where T : SmppPDU
        {
            if( pdu == null )
                throw new ArgumentNullException( "pdu", "The PDU is null" );

            // The default mapper is used when the PDU carries no encodings of its own.
            var mapper = pdu.GetEncodings() ?? EncodingMapper.Default;

            var resolver = new EncodingResolver( mapper );

            var userHeaders = (pdu as IUserDataHolder)?.UserData?.Headers;
            // A PDU that has no data coding is decoded as DataCodings.Default.
            var dataCoding = (pdu as IDataCodingProvider)?.DataCoding ?? DataCodings.Default;

            // The headers are passed along because they can change which encoding is chosen.
            return resolver.ResolveEncoding( dataCoding, userHeaders );
        }

        /// <summary>
        /// Returns user message string using current EncodingMapper.
        /// </summary>
        /// <param name="pdu"></param>
        /// <param name="mapper"></param>
        /// <returns></returns>
        public static string GetMessageText(this SmppPDU pdu, EncodingMapper mapper)
        {
            // The mapper must not be null, since it is dereferenced without a check.
            return mapper.GetMessageText(pdu);
        }
    }
}
