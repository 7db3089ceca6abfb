/*
 * Holds a message's user data headers as a list, with typed lookup and byte conversions. Headers
 * built from an identifier and bytes go through HeaderFactory, so the choice of header type stays
 * in one place. Whole header blocks convert implicitly to and from byte arrays by calling
 * SmppReader and SmppWriter.
 */
using System.Collections.Generic;
using Solsanex.SMPP.Common;
using System.Runtime.CompilerServices;
using HeaderDecoding;

namespace Solsanex.SMPP.Headers
{
    public class UserDataHeaderCollection : List<UserDataHeader>
    {

        /// <summary>
        /// Matches by runtime type, so subclasses of T are included. The result is a new list in
        /// collection order, and it is empty when nothing matches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<T> Of<T>() where T : UserDataHeader
        {
            var items = new List<T>();
            foreach (var item in this)
            {
                if (item is T)
                    items.Add(item as T);
            }
            return items;
        }

        /// <summary>
        /// Hides List.Add rather than overriding it, so this method runs only when the variable's
        /// static type is this collection; calls made through a List&lt;UserDataHeader&gt;
        /// reference go to the base method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public new void Add(UserDataHeader header)
        {
            base.Add(header);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(InformationElementIdentifiers iei, byte[] data)
        {
            base.Add(HeaderFactory.CreateHeader(iei, data));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(byte iei, byte[] data)
        {
            base.Add(HeaderFactory.CreateHeader(iei, data));
        }

        /// <summary>
        /// Lets a raw header byte array be assigned directly where a collection is expected, with
        /// all parsing left to SmppReader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator UserDataHeaderCollection(byte[] bytes)
        {
            return Solsanex.SMPP.Common.SmppReader.ReadUserDataHeaders(bytes);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator byte[] (UserDataHeaderCollection headers)
        {
            return Solsanex.SMPP.Common.SmppWriter.SerializeHeaders(headers);
        }

    }
}
