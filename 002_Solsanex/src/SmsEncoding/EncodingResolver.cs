/*
 * Picks the text encodings for an SMPP message body from its data coding value and optional user
 * data headers. ResolveEncoding starts from the mapper's encoding, or the default encoding when no
 * mapper is given, and adds a GSM packed form for seven-bit codings. National language shift
 * headers can then replace both encodings with GSM encodings built from the chosen character
 * tables.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Solsanex.SMPP.Common;
using Solsanex.SMPP.Headers;
using Solsanex.SMPP.Encodings;
using EncodingModels;


namespace SmsEncoding
{
    internal class EncodingResolver
    {
        private readonly EncodingMapper map;

        public EncodingResolver(EncodingMapper map)
        {
            this.map = map;
        }

        ///<summary>Return the encodings to use for data represented by a DataCoding tag value (from SMPP Submit or Deliver messages). </summary>
        public EncodingPair ResolveEncoding(DataCodings dataCoding, UserDataHeaderCollection headers = null)
        {
            Encoding encoding = Encoding.GetEncoding(0);

            if (map != null)
            {
                encoding = map.GetMappedEncoding(dataCoding);
            }

            // Both start as the same object, so codings that are not seven-bit get an identical
            // primary and packed encoding unless shift headers change them.
            EncodingPair container = new EncodingPair { PrimaryEncoding = encoding, PackedEncoding = encoding };

            if (IsSevenBitCoding(dataCoding))
            {
                if (container.PrimaryEncoding is GSMEncoding)
                {
                    // Reuses the mapped GSM encoding so that packing follows its tables; any other
                    // mapped encoding gets a GSMPackedEncoding built with no arguments.
                    container.PackedEncoding = new GSMPackedEncoding(container.PrimaryEncoding as GSMEncoding);
                }
                else
                {
                    container.PackedEncoding = new GSMPackedEncoding();
                }
            }

            bool hasHeaders = headers != null && headers.Count > 0;
            if (!hasHeaders)
            {
                // With no headers there are no national language tables to apply, so the pair
                // above is the result.
                return container;
            }

            char[] alphabet = null;
            char[] extensionAlphabet = null;

            //  Choose an extension alphabet from the last single shift header
            List<NationalLanguageSingleShift> singleShifts = headers.Of<NationalLanguageSingleShift>();
            if (singleShifts != null && singleShifts.Count > 0)
            {
                // Only the last single shift header counts; a language outside the three cases
                // leaves the extension table null.
                NationalLanguageSingleShift lastSingleShift = singleShifts[singleShifts.Count - 1];
                switch (lastSingleShift.Language)
                {
                    case NationalLanguage.Default:
                        extensionAlphabet = new BasicCharsetMap().ExtensionSet;
                        break;
                    case NationalLanguage.Turkish:
                        extensionAlphabet = new TurkishCharsetMap().ExtensionSet;
                        break;
                    case NationalLanguage.Spanish:
                        extensionAlphabet = new SpanishCharsetMap().ExtensionSet;
                        break;
                }
            }

            //  Choose an alphabet from the last locking shift header
            List<NationalLanguageLockingShift> lockingShifts = headers.Of<NationalLanguageLockingShift>();
            if (lockingShifts != null && lockingShifts.Count > 0)
            {
                // Same rule as for single shifts: the last header wins, and an unlisted language
                // leaves the main table null.
                NationalLanguageLockingShift lastLockingShift = lockingShifts[lockingShifts.Count - 1];
                switch (lastLockingShift.Language)
                {
                    case NationalLanguage.Default:
                        alphabet = new BasicCharsetMap().CharacterSet;
                        break;
                    case NationalLanguage.Turkish:
                        alphabet = new TurkishCharsetMap().CharacterSet;
                        break;
                    case NationalLanguage.Spanish:
                        alphabet = new SpanishCharsetMap().CharacterSet;
                        break;
                }
            }

            //  Create encodings using chosen alphabets
            if (alphabet != null || extensionAlphabet != null)
            {
                BasicCharsetMap basicMap = new BasicCharsetMap();

                container.PrimaryEncoding = new GSMEncoding(alphabet ?? basicMap.CharacterSet, extensionAlphabet ?? basicMap.ExtensionSet);
                container.PackedEncoding = new GSMPackedEncoding(alphabet ?? basicMap.CharacterSet, extensionAlphabet ?? basicMap.ExtensionSet);
            }

            return container;
        }

        internal static bool IsSevenBitCoding(DataCodings dataCoding)
        {
            // True only when neither the OctetUnspecified nor the UCS2 bits are set, so a value
            // carrying either bit counts as not seven-bit.
            return ((dataCoding & (DataCodings.OctetUnspecified | DataCodings.UCS2)) == 0);
        }
    }
}
