using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Solsanex.SMPP.Buffers;
using Solsanex.SMPP.Common;

namespace Solsanex.SMPP.Parameters
{

    /// <summary>
    /// Представляет коллекцию TLV параметров
    /// </summary>
    public class TLVCollection : List<TLV>
    {
        private readonly EncodingMapper _encodingMapper;

        static readonly Dictionary<ushort, RegistrationEntry> _registeredParametersList;
        /// <summary>
        /// Cached so the constructor search and the expression parameter compare against the same
        /// byte[] type.
        /// </summary>
        static Type _byteArrayType = typeof(byte[]);

        #region .ctor

        /// <summary>
        /// Создает новый экземпляр класса <see cref="TLVCollection"/>
        /// </summary>
        public TLVCollection()
        {
            _encodingMapper = EncodingMapper.Default;
        }

        /// <summary>
        /// Создает новый экземпляр класса <see cref="TLVCollection"/>
        /// </summary>
        /// <param name="client">клиентское соединение, от имени которого была создана коллекция</param>
        public TLVCollection(SmppClientBase client)
        {
            // A null client falls back to the default encoding mapping.
            _encodingMapper = client == null ? EncodingMapper.Default : client.EncodingMapper;
        }

        /// <summary>
        /// Создает новый экземпляр класса <see cref="TLVCollection"/>
        /// </summary>
        /// <param name="mapper">Параметры кодировок</param>
        public TLVCollection(EncodingMapper mapper)
        {
            // The mapper is stored as given; the parameterless constructor uses the default one,
            // and text added with a DataCodings needs it.
            _encodingMapper = mapper;
        }

        /// <summary>
        /// Built-in registrations run once per process before first use; callers can override any
        /// of these tags later through RegisterParameter.
        /// </summary>
        static TLVCollection()
        {
            _registeredParametersList = new Dictionary<ushort, RegistrationEntry>();

            RegisterParameter<MessagePayloadParameter>(OptionalTags.MessagePayload);
            RegisterParameter<SARReferenceNumberParamter>(OptionalTags.SARReferenceNumber);
            RegisterParameter<SARSequenceNumberParameter>(OptionalTags.SARSequenceNumber);
            RegisterParameter<SARTotalSegmentsParameter>(OptionalTags.SARTotalSegments);
            RegisterParameter<MoreMessagesToSendParameter>(OptionalTags.MoreMessagesToSend);
            RegisterParameter<MessageStateParameter>(OptionalTags.MessageState);
            RegisterParameter<ReceiptedMessageIdParameter>(OptionalTags.ReceiptedMessageId);
            RegisterParameter<DPFParameter>(OptionalTags.SetDpf);
            RegisterParameter<NetworkErrorCodeParameter>(OptionalTags.NetworkErrorCode);
        }

        #endregion


        #region Indexers

        /// <summary>
        /// Возвращает TLV параметр по указанному индексу
        /// </summary>
        /// <param name="index">Позиция элемента для получения или установки</param>
        /// <returns>Элемент коллекции</returns>
        public new TLV this[int index]
        {
            get
            {
                return base[index];
            }
            set { base[index] = value; }
        }

        /// <summary>
        /// Возвращает первый TLV параметр по указанному тэгу
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <returns>Элемент коллекции</returns>
        public TLV this[UInt16 tag]
        {
            get
            {
                // Only the first field with the tag is returned; later duplicates are never
                // reached through this indexer. Returns null when none matches.
                for (int i = 0; i < Count; i++)
                {
                    TLV param = this[i];
                    if (param.Tag == tag) return param;
                }

                return null;
            }

            // When a field with this tag exists, only its Value is copied into it, so the existing
            // object and its position stay and the passed object is not stored; a null removes it.
            // Otherwise the passed object is appended, unless it is null.
            set
            {
                for (int i = 0; i < Count; i++)
                {
                    TLV param = this[i];
                    if (param.Tag == tag)
                    {
                        if (value == null) RemoveAt(i);
                        else param.Value = value.Value;
                        return;
                    }
                }

                // Иначе - добавляем
                if (value != null) base.Add(value);
            }
        }

        /// <summary>
        /// Возвращает первый TLV параметр по указанному тэгу
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <returns>Значение параметра</returns>
        public byte[] this[OptionalTags tag]
        {
            get
            {
                TLV parameter = this[Convert.ToUInt16(tag)];
                if (parameter == null) return null;

                // The cast assumes the stored value is a byte array.
                return (byte[])parameter.Value;
            }

            set
            {
                TLV parameter = null;
                // A null value builds no field, so a null is passed on to the tag indexer.
                if (value != null) parameter = new TLV(tag, value);

                this[Convert.ToUInt16(tag)] = parameter;
            }
        }

        #endregion

        /// <summary>
        /// Добавляет TLV в коллекцию
        /// </summary>
        /// <param name="tlv"></param>
        public new void Add(TLV tlv)
        {
            base.Add(tlv);
        }

        /// <summary>
        /// Добавляет новый параметр с данными val
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <param name="val">Значение параметра</param>
        public void Add(UInt16 tag, byte[] val)
        {
            // Goes through CreateTlv so a registered tag yields its specialised field type even
            // when added from raw bytes.
            var parameter = CreateTlv(tag, val);
            Add(parameter);
        }

        /// <summary>
        /// Добавляет новый параметр с данными val
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <param name="val">Значение параметра</param>
        public void Add(OptionalTags tag, byte[] val)
        {
            var parameter = CreateTlv((ushort)tag, val);
            Add(parameter);
        }

        /// <summary>
        /// Добавляет новый параметр с данными val
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <param name="val">Значение параметра</param>
        public void Add(OptionalTags tag, Int32 val)
        {
            // The number is turned into bytes by PduWriter; for example a UInt16 gives a two-byte
            // value and an Int32 a four-byte one.
            byte[] data = PduWriter.GetBytesInt32(val);
            Add(tag, data);
        }

        /// <summary>
        /// Добавляет новый параметр с данными val
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <param name="val">Значение параметра</param>
        public void Add(OptionalTags tag, UInt32 val)
        {
            byte[] data = PduWriter.GetBytesUInt32(val);
            Add(tag, data);
        }

        /// <summary>
        /// Добавляет новый параметр с данными val
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <param name="val">Значение параметра</param>
        public void Add(OptionalTags tag, UInt16 val)
        {
            byte[] data = PduWriter.GetBytesUInt16(val);
            Add(tag, data);
        }

        /// <summary>
        /// Добавляет новый параметр с данными val
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <param name="val">Значение параметра</param>
        public void Add(OptionalTags tag, Byte val)
        {
            // A single byte becomes a one-byte value.
            Add(tag, new byte[] { val });
        }

        /// <summary>
        /// Добавляет новый параметр с данными val
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <param name="val">Значение параметра</param>
        /// <param name="dataCoding">Кодировка передаваемой строки</param>
        public void Add(OptionalTags tag, String val, DataCodings dataCoding)
        {
            Encoding encoding = _encodingMapper.GetMappedEncoding(dataCoding);

            Add(tag, val, encoding);
        }

        /// <summary>
        /// Добавляет новый параметр с данными val
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <param name="val">Значение параметра</param>
        public void Add(OptionalTags tag, String val)
        {
            // Code page 0 asks the framework for the system default encoding, so the bytes depend
            // on the machine running the code.
            Add(tag, val, Encoding.GetEncoding(0));
        }

        /// <summary>
        /// Добавляет новый параметр с данными val
        /// </summary>
        /// <param name="tag">Тэг параметра</param>
        /// <param name="val">Значение параметра</param>
        /// <param name="encoding">Кодировка передаваемой строки</param>
        public void Add(OptionalTags tag, String val, Encoding encoding)
        {
            // The text is written as a C string by PduWriter, in the chosen encoding.
            byte[] data = PduWriter.EncodeCString(val, encoding);
            Add(tag, data);
        }


        /// <summary>
        /// Возвращает все параметре из коллекции указанного типа
        /// </summary>
        /// <typeparam name="T">Тип параметра</typeparam>
        public IEnumerable<T> Of<T>() where T : TLV
        {
            // Filters by runtime type, so only fields built by a registered factory, or added as
            // that type, match a specialised T; asking for TLV returns every field.
            foreach (var tlv in this)
            {
                if (tlv is T) yield return (T)tlv;
            }
        }


        #region Static

        /// <summary>
        /// Регистрирует TLV параметр, который будет производить разбор указанного номера параметра
        /// </summary>
        /// <typeparam name="TParameter">Тип TLV параметра, разбирающего байты в параметр SMPP</typeparam>
        /// <param name="tag">Номер параметра</param>
        public static void RegisterParameter<TParameter>(OptionalTags tag) where TParameter : TLV
        {
            RegisterParameter<TParameter>((ushort)tag);
        }

        /// <summary>
        /// Регистрирует TLV параметр, который будет производить разбор указанного номера параметра
        /// </summary>
        /// <typeparam name="TParameter">Тип TLV параметра, разбирающего байты в параметр SMPP</typeparam>
        /// <param name="tag">Номер параметра</param>
        public static void RegisterParameter<TParameter>(ushort tag) where TParameter : TLV
        {
            Type paramType = typeof(TParameter);

            // The registry is static and shared by every collection, so writes and reads both lock
            // on the dictionary itself.
            lock (_registeredParametersList)
            {
                // Indexer assignment replaces any earlier registration for the same tag; the last
                // registration wins.
                _registeredParametersList[tag] = new RegistrationEntry { ParameterType = paramType, Factory = BuildParameterFactory(paramType) };
            }
        }


        /// <summary>
        /// Compiles a delegate for the constructor that takes exactly one byte[] argument, so
        /// creating a field later costs a delegate call, not a reflection invoke. Only declared
        /// constructors are searched, so a single-argument byte[] constructor inherited from a base
        /// type is not found.
        /// </summary>
        static Func<byte[], TLV> BuildParameterFactory(Type parameterType)
        {
            ConstructorInfo constructorInfo = parameterType.GetTypeInfo().DeclaredConstructors
                    .FirstOrDefault(constructor => (constructor.GetParameters().Length == 1)
                        && (constructor.GetParameters()[0].ParameterType == _byteArrayType));

            // Registration fails at once when no such constructor exists, rather than later when a
            // packet with that tag is parsed.
            if (constructorInfo == null) throw new ArgumentException(string.Format("Тип {0} не помечен атрибутом ConstructableParameterAttribute и не имеет подходящего конструктора.", parameterType.FullName));

            var param = System.Linq.Expressions.Expression.Parameter(_byteArrayType, "data");
            var newExpr = System.Linq.Expressions.Expression.New(constructorInfo, param); // new Parameter(data);
            // The cast to TLV lets one delegate type serve every registered field type.
            var castExpr = System.Linq.Expressions.Expression.Convert(newExpr, typeof(TLV)); // (TLV)new Parameter(data);

            var lambda = System.Linq.Expressions.Expression.Lambda<Func<byte[], TLV>>(castExpr, param);

            return lambda.Compile();
        }


        internal static TLV CreateTlv(ushort tag, object data)
        {
            // Если есть подходящий зарегистрированный обработчик - создаем используя его
            lock (_registeredParametersList)
            {
                // A registered tag is built by its compiled factory instead of a plain TLV, so
                // readers get the specialised field object; the tag is stamped afterwards because
                // the factory only receives the bytes.
                if (_registeredParametersList.TryGetValue(tag, out var registeredParameter))
                {
                    TLV parameter = registeredParameter.Factory((byte[])data);
                    if (parameter != null) parameter.Tag = tag;
                    return parameter;
                }
            }

            // Unregistered tags fall back to a plain TLV holding the raw bytes, so unknown fields
            // are kept rather than dropped.
            return new TLV(tag, (byte[])data);
        }

        #endregion

        /// <summary>
        /// Keeps the registered type next to its compiled factory for one tag.
        /// </summary>
        private class RegistrationEntry
        {
            public Type ParameterType;
            public Func<byte[], TLV> Factory;
        }

    }
}
