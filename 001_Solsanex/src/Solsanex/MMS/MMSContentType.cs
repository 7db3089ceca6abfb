/*
 * Keeps a process-wide table that maps file-name extensions to content-type strings, and builds
 * content-type objects from it. The static constructor fills that table once, feeding pairs of
 * string-table entries through RegisterFileExtension into MapFileExtension, which either adds a
 * key or overwrites it. CreateFromFile takes a path, pulls out its extension with
 * Path.GetExtension and looks it up. It throws when no usable value is found; otherwise it returns
 * a new instance, adding a charset when the media type matches the entry the Text property also
 * uses. The instance members are plain stored properties, and the static properties each hand out
 * a fresh preset instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Solsanex.MMS
{
    /// <summary>
    /// Each instance is a mutable set of header parameters that nothing ties together, so any
    /// combination of values is accepted, including all defaults. Besides the properties, the type
    /// owns the static extension map and the small helpers that read the string table.
    /// </summary>
    public class MMSContentType
    {
        /// <summary>
        /// Every backing field carries DebuggerBrowsableState.Never, so debugger variable windows
        /// hide it; inspect values through the matching public property instead. A new instance
        /// starts with every string null, Quality 0.0, Type 0, Padding 0, MaxAge 0 and Secure
        /// false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mediaType;

        /// <summary>
        /// Stored as a double with no range check, so whatever the setter receives is kept
        /// unchanged, including negative values or NaN.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double quality;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string charset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string level;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int type;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string filename;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string differences;

        /// <summary>
        /// Held as a short, so a caller assigning from an int must cast, and values outside -32768
        /// to 32767 cannot be stored.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short padding;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string type2;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string start;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string startInfo;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string comment;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string domain;

        /// <summary>
        /// An int with no bound check; 0 is the default and negative values are stored as given.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int maxAge;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string path;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool secure;

        /// <summary>
        /// Shared by every caller for the life of the process. The static constructor creates it
        /// before the first registration, so any static member that touches it finds it non-null
        /// once the type has initialized. Keys use the default string comparer, which is ordinal
        /// and case-sensitive: ".ABC" and ".abc" are separate entries.
        /// </summary>
        private static Dictionary<string, string> extensionMap;

        private static MMSContentType instance;

        /// <summary>
        /// Every property accessor is marked NoInlining, so the JIT keeps each get and set as a
        /// real call. The accessors only read or write their backing field, with no validation or
        /// conversion.
        /// </summary>
        public string MediaType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return mediaType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                mediaType = value;
            }
        }

        public double Quality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return quality;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                quality = value;
            }
        }

        /// <summary>
        /// Null on a new instance; among the static members, only CreateFromFile fills it, and only
        /// for one media type.
        /// </summary>
        public string Charset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return charset;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                charset = value;
            }
        }

        public string Level
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return level;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                level = value;
            }
        }

        public int Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return type;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                type = value;
            }
        }

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return name;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Only stored here; CreateFromFile does not set it, even though it receives a full path.
        /// </summary>
        public string Filename
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return filename;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                filename = value;
            }
        }

        public string Differences
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return differences;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                differences = value;
            }
        }

        public short Padding
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return padding;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                padding = value;
            }
        }

        /// <summary>
        /// A string kept apart from the int Type property; setting one never changes the other.
        /// </summary>
        public string Type2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return type2;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                type2 = value;
            }
        }

        public string Start
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return start;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                start = value;
            }
        }

        public string StartInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return startInfo;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                startInfo = value;
            }
        }

        public string Comment
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return comment;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                comment = value;
            }
        }

        public string Domain
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return domain;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                domain = value;
            }
        }

        public int MaxAge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return maxAge;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                maxAge = value;
            }
        }

        public string Path
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return path;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                path = value;
            }
        }

        public bool Secure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return secure;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                secure = value;
            }
        }

        /// <summary>
        /// Leaves every field at its default after the bootstrap call. By this point the static
        /// constructor has already run, because creating an instance forces type initialization
        /// first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MMSContentType()
        {
            Bootstrap3.Bootstrapper.cyp();
        }

        /// <summary>
        /// Sets only MediaType, and every other field keeps its default. A null or empty mediaType
        /// is stored without complaint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MMSContentType(string mediaType)
        {
            // The same bootstrap call the parameterless constructor makes, done before anything is
            // assigned.
            Bootstrap3.Bootstrapper.cyp();
            // Goes through the property setter, so the value is stored only after the bootstrap
            // call above has returned.
            MediaType = mediaType;
        }

        /// <summary>
        /// Runs once, before the first use of any member of the type. If any step here throws, the
        /// runtime marks the type as failed and every later access raises
        /// TypeInitializationException. One bad table entry would therefore disable CreateFromFile,
        /// MapFileExtension and all the factory properties for the whole process.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static MMSContentType()
        {
            // Both bootstrap steps, this one and Initialize, finish before the dictionary exists,
            // so no registration below runs until they return.
            Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
            Initialize();
            // Must come before the first registration. MapFileExtension calls ContainsKey on this
            // field, and a null map there would throw NullReferenceException and fail type
            // initialization.
            extensionMap = new Dictionary<string, string>();
            // Each registration passes the extension key first and the content-type value second,
            // both fetched from the shared string table by number. RegisterFileExtension only
            // casts the two objects to string and forwards them to MapFileExtension.
            RegisterFileExtension(LookupString(6336), LookupString(6348));
            RegisterFileExtension(LookupString(6370), LookupString(6382));
            RegisterFileExtension(LookupString(6406), LookupString(6418));
            // Several keys can share one value entry, as this line reuses the value from the line
            // above. The map stores each key separately, so overriding one extension later leaves
            // the others that share its value untouched.
            RegisterFileExtension(LookupString(6470), LookupString(6418));
            // Calling MapFileExtension directly with cast strings has the same effect as
            // RegisterFileExtension, so the two forms are interchangeable throughout this list.
            MapFileExtension((string)LookupString(6482), (string)LookupString(6498));
            RegisterFileExtension(LookupString(6542), LookupString(6498));
            // Resources3.StringTable.cvp is the call LookupString itself makes, so mixing it with
            // LookupString within one pair changes nothing about what is stored.
            RegisterFileExtension(LookupString(6558), Resources3.StringTable.cvp(6498));
            RegisterFileExtension(Resources3.StringTable.cvp(6574), LookupString(6586));
            RegisterFileExtension(Resources3.StringTable.cvp(6662), LookupString(6418));
            RegisterFileExtension(LookupString(6674), LookupString(6684));
            RegisterFileExtension(LookupString(6732), Resources3.StringTable.cvp(6744));
            MapFileExtension((string)LookupString(6772), (string)LookupString(6786));
            RegisterFileExtension(LookupString(6810), LookupString(6786));
            MapFileExtension((string)LookupString(6824), Resources3.StringTable.cvp(6852));
            RegisterFileExtension(LookupString(6912), LookupString(6924));
            RegisterFileExtension(LookupString(6948), LookupString(6418));
            RegisterFileExtension(LookupString(6960), Resources3.StringTable.cvp(6972));
            RegisterFileExtension(LookupString(7004), Resources3.StringTable.cvp(6418));
            // Pairs whose value is entry 7028, such as this one and those at 348, 352 and 364, map
            // to the media type the Text property sets. CreateFromFile adds a charset for these
            // extensions.
            RegisterFileExtension(LookupString(7016), LookupString(7028));
            RegisterFileExtension(LookupString(7052), LookupString(6972));
            RegisterFileExtension(LookupString(7064), LookupString(6972));
            RegisterFileExtension(Resources3.StringTable.cvp(7076), Resources3.StringTable.cvp(7090));
            // Order matters only when two pairs produce the same key string. MapFileExtension
            // overwrites, so the pair registered later in this list decides the stored value.
            MapFileExtension((string)LookupString(7134), (string)LookupString(7144));
            RegisterFileExtension(Resources3.StringTable.cvp(7170), LookupString(7182));
            RegisterFileExtension(LookupString(7216), Resources3.StringTable.cvp(7228));
            RegisterFileExtension(LookupString(7274), LookupString(7028));
            RegisterFileExtension(LookupString(7286), LookupString(7302));
            RegisterFileExtension(LookupString(7344), LookupString(6418));
            RegisterFileExtension(LookupString(7356), LookupString(7368));
            RegisterFileExtension(LookupString(7390), LookupString(7028));
            RegisterFileExtension(LookupString(7398), LookupString(6418));
            RegisterFileExtension(LookupString(7410), LookupString(7424));
            RegisterFileExtension(Resources3.StringTable.cvp(7488), LookupString(7500));
            RegisterFileExtension(LookupString(7562), LookupString(7574));
            RegisterFileExtension(LookupString(7612), LookupString(6418));
            MapFileExtension(Resources3.StringTable.cvp(7624), (string)LookupString(7640));
            RegisterFileExtension(LookupString(7694), LookupString(7706));
            RegisterFileExtension(LookupString(7750), LookupString(7762));
            MapFileExtension((string)LookupString(7788), (string)LookupString(7028));
            MapFileExtension(Resources3.StringTable.cvp(7800), Resources3.StringTable.cvp(7812));
            RegisterFileExtension(LookupString(7842), LookupString(7856));
            RegisterFileExtension(LookupString(7896), LookupString(7028));
            RegisterFileExtension(Resources3.StringTable.cvp(7908), LookupString(7920));
            RegisterFileExtension(LookupString(7972), LookupString(7984));
            RegisterFileExtension(Resources3.StringTable.cvp(8028), Resources3.StringTable.cvp(8040));
            RegisterFileExtension(LookupString(8096), Resources3.StringTable.cvp(8108));
            MapFileExtension((string)LookupString(8146), Resources3.StringTable.cvp(8158));
            RegisterFileExtension(LookupString(8178), LookupString(6418));
            RegisterFileExtension(LookupString(8190), LookupString(6418));
            RegisterFileExtension(Resources3.StringTable.cvp(8202), LookupString(8214));
            RegisterFileExtension(LookupString(8262), LookupString(6418));
            RegisterFileExtension(LookupString(8280), Resources3.StringTable.cvp(8040));
            RegisterFileExtension(Resources3.StringTable.cvp(8292), LookupString(7368));
            RegisterFileExtension(LookupString(8304), Resources3.StringTable.cvp(8214));
            RegisterFileExtension(Resources3.StringTable.cvp(8316), Resources3.StringTable.cvp(918));
            RegisterFileExtension(Resources3.StringTable.cvp(8332), LookupString(8344));
            MapFileExtension((string)LookupString(8396), (string)LookupString(918));
            RegisterFileExtension(LookupString(8422), LookupString(8434));
            RegisterFileExtension(Resources3.StringTable.cvp(8454), Resources3.StringTable.cvp(8466));
            RegisterFileExtension(LookupString(8506), LookupString(8520));
            RegisterFileExtension(LookupString(8620), LookupString(8634));
            MapFileExtension((string)LookupString(8780), Resources3.StringTable.cvp(8466));
            RegisterFileExtension(Resources3.StringTable.cvp(8792), LookupString(8806));
            RegisterFileExtension(LookupString(8906), Resources3.StringTable.cvp(8920));
            RegisterFileExtension(Resources3.StringTable.cvp(9066), LookupString(6418));
            MapFileExtension((string)LookupString(9078), (string)LookupString(918));
            MapFileExtension((string)LookupString(9090), (string)LookupString(9102));
            RegisterFileExtension(LookupString(9140), LookupString(9152));
            RegisterFileExtension(Resources3.StringTable.cvp(9182), LookupString(6418));
            RegisterFileExtension(LookupString(9194), LookupString(8214));
            RegisterFileExtension(LookupString(9206), LookupString(9218));
            RegisterFileExtension(LookupString(9250), LookupString(6418));
            RegisterFileExtension(LookupString(9262), LookupString(6418));
            RegisterFileExtension(LookupString(9274), Resources3.StringTable.cvp(6684));
            RegisterFileExtension(LookupString(9286), Resources3.StringTable.cvp(9298));
            RegisterFileExtension(LookupString(9328), Resources3.StringTable.cvp(9340));
            RegisterFileExtension(Resources3.StringTable.cvp(9378), Resources3.StringTable.cvp(6418));
            RegisterFileExtension(LookupString(9390), Resources3.StringTable.cvp(918));
            RegisterFileExtension(LookupString(9416), Resources3.StringTable.cvp(9428));
            RegisterFileExtension(LookupString(9470), Resources3.StringTable.cvp(9482));
            RegisterFileExtension(LookupString(9526), Resources3.StringTable.cvp(6418));
            RegisterFileExtension(Resources3.StringTable.cvp(9538), LookupString(9550));
            RegisterFileExtension(LookupString(9582), LookupString(9594));
            RegisterFileExtension(LookupString(9620), LookupString(9632));
            MapFileExtension(Resources3.StringTable.cvp(9654), Resources3.StringTable.cvp(9668));
            RegisterFileExtension(Resources3.StringTable.cvp(9708), Resources3.StringTable.cvp(9718));
            RegisterFileExtension(LookupString(9758), Resources3.StringTable.cvp(7028));
            RegisterFileExtension(Resources3.StringTable.cvp(9766), LookupString(9778));
            MapFileExtension((string)LookupString(9816), Resources3.StringTable.cvp(9830));
            RegisterFileExtension(LookupString(9856), LookupString(9868));
            RegisterFileExtension(LookupString(9918), Resources3.StringTable.cvp(6418));
            MapFileExtension(Resources3.StringTable.cvp(9930), (string)LookupString(6418));
            MapFileExtension((string)LookupString(9942), (string)LookupString(9954));
            RegisterFileExtension(LookupString(9994), LookupString(10006));
            RegisterFileExtension(Resources3.StringTable.cvp(10058), LookupString(10070));
            RegisterFileExtension(LookupString(10104), LookupString(10116));
            RegisterFileExtension(LookupString(10152), LookupString(10164));
            RegisterFileExtension(LookupString(10186), LookupString(10164));
            RegisterFileExtension(LookupString(10200), LookupString(10212));
            RegisterFileExtension(LookupString(10248), LookupString(10164));
            MapFileExtension((string)LookupString(10260), (string)LookupString(10272));
            MapFileExtension((string)LookupString(10300), Resources3.StringTable.cvp(6418));
            RegisterFileExtension(LookupString(10312), LookupString(10324));
            RegisterFileExtension(Resources3.StringTable.cvp(10346), LookupString(10358));
            MapFileExtension(Resources3.StringTable.cvp(10402), (string)LookupString(6418));
            RegisterFileExtension(Resources3.StringTable.cvp(10414), Resources3.StringTable.cvp(10426));
            RegisterFileExtension(LookupString(10488), LookupString(10426));
            RegisterFileExtension(LookupString(10500), LookupString(10512));
            RegisterFileExtension(LookupString(10538), Resources3.StringTable.cvp(10550));
            RegisterFileExtension(LookupString(10602), LookupString(6418));
            RegisterFileExtension(LookupString(10616), LookupString(10628));
            RegisterFileExtension(LookupString(10680), LookupString(10628));
            RegisterFileExtension(Resources3.StringTable.cvp(10692), LookupString(10706));
            RegisterFileExtension(LookupString(10732), LookupString(6418));
            MapFileExtension(Resources3.StringTable.cvp(10744), (string)LookupString(10756));
            RegisterFileExtension(LookupString(10780), LookupString(10756));
            MapFileExtension(Resources3.StringTable.cvp(10794), Resources3.StringTable.cvp(10756));
            RegisterFileExtension(Resources3.StringTable.cvp(10806), LookupString(10816));
            RegisterFileExtension(Resources3.StringTable.cvp(10868), LookupString(10880));
            RegisterFileExtension(Resources3.StringTable.cvp(10908), LookupString(10924));
            RegisterFileExtension(LookupString(10966), Resources3.StringTable.cvp(10978));
            RegisterFileExtension(LookupString(11028), LookupString(6418));
            MapFileExtension(Resources3.StringTable.cvp(11040), (string)LookupString(11052));
            RegisterFileExtension(LookupString(11084), Resources3.StringTable.cvp(11052));
            RegisterFileExtension(LookupString(11096), LookupString(6418));
            RegisterFileExtension(LookupString(11108), LookupString(11120));
            MapFileExtension((string)LookupString(11174), (string)LookupString(11120));
            RegisterFileExtension(LookupString(11186), LookupString(11198));
            MapFileExtension(Resources3.StringTable.cvp(11222), Resources3.StringTable.cvp(11234));
            RegisterFileExtension(LookupString(11268), Resources3.StringTable.cvp(11280));
            MapFileExtension((string)LookupString(11330), (string)LookupString(11352));
            RegisterFileExtension(Resources3.StringTable.cvp(11406), Resources3.StringTable.cvp(7028));
            MapFileExtension(Resources3.StringTable.cvp(11418), (string)LookupString(11430));
            RegisterFileExtension(Resources3.StringTable.cvp(11478), LookupString(6418));
            RegisterFileExtension(Resources3.StringTable.cvp(11490), LookupString(11500));
            MapFileExtension((string)LookupString(11548), (string)LookupString(9218));
            RegisterFileExtension(LookupString(11560), Resources3.StringTable.cvp(9218));
            RegisterFileExtension(LookupString(11576), LookupString(11588));
            RegisterFileExtension(LookupString(11610), LookupString(11588));
            RegisterFileExtension(LookupString(11624), LookupString(6418));
            RegisterFileExtension(LookupString(11636), Resources3.StringTable.cvp(11648));
            MapFileExtension(Resources3.StringTable.cvp(11688), (string)LookupString(918));
            RegisterFileExtension(LookupString(11700), LookupString(11712));
            RegisterFileExtension(Resources3.StringTable.cvp(11758), Resources3.StringTable.cvp(11770));
            RegisterFileExtension(LookupString(11804), Resources3.StringTable.cvp(11820));
            RegisterFileExtension(LookupString(11858), Resources3.StringTable.cvp(11198));
            RegisterFileExtension(LookupString(11870), LookupString(11882));
            RegisterFileExtension(LookupString(11906), LookupString(11198));
            RegisterFileExtension(Resources3.StringTable.cvp(11918), LookupString(11198));
            RegisterFileExtension(Resources3.StringTable.cvp(11930), LookupString(11198));
            RegisterFileExtension(LookupString(11944), LookupString(11198));
            RegisterFileExtension(Resources3.StringTable.cvp(11956), LookupString(11968));
            MapFileExtension((string)LookupString(12024), (string)LookupString(11198));
            RegisterFileExtension(LookupString(12038), Resources3.StringTable.cvp(12048));
            MapFileExtension((string)LookupString(12096), (string)LookupString(6418));
            RegisterFileExtension(LookupString(12108), LookupString(6418));
            RegisterFileExtension(LookupString(12120), LookupString(11120));
            RegisterFileExtension(LookupString(12132), Resources3.StringTable.cvp(12144));
            RegisterFileExtension(LookupString(12202), LookupString(12212));
            RegisterFileExtension(LookupString(12256), LookupString(6972));
            MapFileExtension(Resources3.StringTable.cvp(12268), (string)LookupString(9218));
            RegisterFileExtension(LookupString(12280), LookupString(6418));
            MapFileExtension((string)LookupString(12292), (string)LookupString(12304));
            RegisterFileExtension(LookupString(12338), Resources3.StringTable.cvp(12350));
            RegisterFileExtension(LookupString(12380), LookupString(12392));
            RegisterFileExtension(LookupString(12438), LookupString(12450));
            RegisterFileExtension(LookupString(12492), LookupString(12450));
            RegisterFileExtension(LookupString(12506), LookupString(12450));
            RegisterFileExtension(LookupString(12524), LookupString(12450));
            MapFileExtension((string)LookupString(12544), Resources3.StringTable.cvp(12450));
            RegisterFileExtension(LookupString(12562), Resources3.StringTable.cvp(12450));
            MapFileExtension((string)LookupString(12580), (string)LookupString(12594));
            RegisterFileExtension(Resources3.StringTable.cvp(12672), LookupString(12684));
            MapFileExtension((string)LookupString(12724), (string)LookupString(12736));
            RegisterFileExtension(Resources3.StringTable.cvp(12780), LookupString(12792));
            RegisterFileExtension(LookupString(12860), LookupString(12872));
            RegisterFileExtension(Resources3.StringTable.cvp(12920), LookupString(12872));
            RegisterFileExtension(LookupString(12932), LookupString(12944));
            RegisterFileExtension(LookupString(13010), LookupString(13022));
            RegisterFileExtension(Resources3.StringTable.cvp(13080), Resources3.StringTable.cvp(13092));
            RegisterFileExtension(Resources3.StringTable.cvp(13142), LookupString(6418));
            RegisterFileExtension(Resources3.StringTable.cvp(13154), Resources3.StringTable.cvp(6418));
            RegisterFileExtension(Resources3.StringTable.cvp(13166), Resources3.StringTable.cvp(13178));
            RegisterFileExtension(LookupString(13212), LookupString(6418));
            RegisterFileExtension(Resources3.StringTable.cvp(13224), LookupString(6418));
            MapFileExtension((string)LookupString(13236), (string)LookupString(12736));
            // Like every pair here, this one is stored exactly as given. CreateFromFile looks up
            // the raw result of Path.GetExtension, which includes the leading dot and the original
            // letter case, so a key only matches if its string has that same form.
            RegisterFileExtension(LookupString(13248), LookupString(13260));
            RegisterFileExtension(LookupString(13312), LookupString(13324));
            RegisterFileExtension(Resources3.StringTable.cvp(13380), LookupString(13392));
            RegisterFileExtension(LookupString(13438), Resources3.StringTable.cvp(13392));
            RegisterFileExtension(LookupString(13450), LookupString(13392));
            MapFileExtension((string)LookupString(13462), Resources3.StringTable.cvp(13392));
            MapFileExtension((string)LookupString(13474), (string)LookupString(13392));
            MapFileExtension(Resources3.StringTable.cvp(13486), (string)LookupString(13498));
            RegisterFileExtension(LookupString(13520), LookupString(13532));
            MapFileExtension((string)LookupString(13582), (string)LookupString(13498));
            RegisterFileExtension(LookupString(13594), LookupString(13606));
            RegisterFileExtension(Resources3.StringTable.cvp(13668), LookupString(13682));
            RegisterFileExtension(LookupString(13794), Resources3.StringTable.cvp(13808));
            RegisterFileExtension(LookupString(13950), LookupString(13964));
            RegisterFileExtension(LookupString(14070), LookupString(14082));
            MapFileExtension(Resources3.StringTable.cvp(14132), (string)LookupString(13606));
            RegisterFileExtension(LookupString(14144), LookupString(14158));
            RegisterFileExtension(LookupString(14272), LookupString(14286));
            MapFileExtension((string)LookupString(14430), (string)LookupString(13606));
            RegisterFileExtension(Resources3.StringTable.cvp(14442), LookupString(14456));
            RegisterFileExtension(Resources3.StringTable.cvp(14576), LookupString(14590));
            RegisterFileExtension(LookupString(14740), LookupString(14752));
            RegisterFileExtension(Resources3.StringTable.cvp(14800), LookupString(6418));
            MapFileExtension((string)LookupString(14812), Resources3.StringTable.cvp(6418));
            MapFileExtension((string)LookupString(14824), Resources3.StringTable.cvp(6684));
            MapFileExtension((string)LookupString(14834), (string)LookupString(6418));
            RegisterFileExtension(LookupString(14846), Resources3.StringTable.cvp(6418));
            MapFileExtension((string)LookupString(14858), (string)LookupString(6418));
            RegisterFileExtension(LookupString(14870), Resources3.StringTable.cvp(14882));
            RegisterFileExtension(LookupString(14936), LookupString(11770));
            RegisterFileExtension(LookupString(14946), LookupString(14958));
            MapFileExtension((string)LookupString(15020), Resources3.StringTable.cvp(6418));
            MapFileExtension(Resources3.StringTable.cvp(15032), Resources3.StringTable.cvp(15042));
            RegisterFileExtension(LookupString(15086), LookupString(15042));
            RegisterFileExtension(Resources3.StringTable.cvp(15098), LookupString(6418));
            RegisterFileExtension(LookupString(15110), LookupString(15122));
            RegisterFileExtension(LookupString(15162), LookupString(15172));
            MapFileExtension(Resources3.StringTable.cvp(15220), Resources3.StringTable.cvp(15232));
            RegisterFileExtension(LookupString(15258), LookupString(15268));
            RegisterFileExtension(LookupString(15328), LookupString(11588));
            MapFileExtension(Resources3.StringTable.cvp(15340), (string)LookupString(15354));
            RegisterFileExtension(LookupString(15396), Resources3.StringTable.cvp(15408));
            RegisterFileExtension(LookupString(15466), Resources3.StringTable.cvp(15478));
            RegisterFileExtension(LookupString(15512), LookupString(15524));
            MapFileExtension((string)LookupString(15554), (string)LookupString(15566));
            RegisterFileExtension(LookupString(15618), LookupString(15630));
            MapFileExtension((string)LookupString(15662), Resources3.StringTable.cvp(6418));
            RegisterFileExtension(LookupString(15674), LookupString(15692));
            MapFileExtension((string)LookupString(15764), (string)LookupString(15782));
            RegisterFileExtension(LookupString(15864), LookupString(15878));
            RegisterFileExtension(LookupString(15900), Resources3.StringTable.cvp(15910));
            RegisterFileExtension(LookupString(15946), LookupString(15960));
            RegisterFileExtension(LookupString(16000), LookupString(16012));
            RegisterFileExtension(LookupString(16058), LookupString(16072));
            RegisterFileExtension(Resources3.StringTable.cvp(16178), LookupString(16192));
            RegisterFileExtension(LookupString(16328), LookupString(16340));
            MapFileExtension((string)LookupString(16366), (string)LookupString(6418));
            RegisterFileExtension(LookupString(16378), LookupString(16340));
            RegisterFileExtension(LookupString(16390), LookupString(16340));
            RegisterFileExtension(LookupString(16402), LookupString(7144));
            RegisterFileExtension(Resources3.StringTable.cvp(16414), LookupString(6418));
            RegisterFileExtension(LookupString(16426), LookupString(12792));
            RegisterFileExtension(LookupString(16438), LookupString(16450));
            RegisterFileExtension(Resources3.StringTable.cvp(16502), LookupString(16514));
            MapFileExtension((string)LookupString(16568), Resources3.StringTable.cvp(16580));
            RegisterFileExtension(LookupString(16636), LookupString(16648));
            RegisterFileExtension(Resources3.StringTable.cvp(16716), LookupString(16728));
            MapFileExtension((string)LookupString(16784), Resources3.StringTable.cvp(16804));
            MapFileExtension(Resources3.StringTable.cvp(16850), Resources3.StringTable.cvp(16868));
            RegisterFileExtension(LookupString(16912), LookupString(16924));
            RegisterFileExtension(LookupString(16986), LookupString(15354));
            RegisterFileExtension(LookupString(16994), Resources3.StringTable.cvp(17006));
            RegisterFileExtension(LookupString(17044), LookupString(17056));
            MapFileExtension((string)LookupString(17094), (string)LookupString(17106));
            MapFileExtension((string)LookupString(17144), (string)LookupString(17158));
            RegisterFileExtension(LookupString(17204), LookupString(17158));
            MapFileExtension((string)LookupString(17224), Resources3.StringTable.cvp(17236));
            RegisterFileExtension(LookupString(17288), LookupString(17302));
            RegisterFileExtension(LookupString(17366), Resources3.StringTable.cvp(6418));
            RegisterFileExtension(LookupString(17378), LookupString(17390));
            RegisterFileExtension(LookupString(17414), Resources3.StringTable.cvp(17390));
            MapFileExtension(Resources3.StringTable.cvp(17428), (string)LookupString(6418));
            RegisterFileExtension(LookupString(17440), LookupString(15354));
            RegisterFileExtension(LookupString(17450), Resources3.StringTable.cvp(17462));
            RegisterFileExtension(LookupString(17514), LookupString(17526));
            RegisterFileExtension(LookupString(17580), Resources3.StringTable.cvp(6418));
            RegisterFileExtension(LookupString(17592), Resources3.StringTable.cvp(7028));
            MapFileExtension(Resources3.StringTable.cvp(17604), (string)LookupString(6418));
            RegisterFileExtension(LookupString(17616), LookupString(17628));
            RegisterFileExtension(LookupString(17650), LookupString(17666));
            RegisterFileExtension(LookupString(17708), LookupString(17720));
            RegisterFileExtension(LookupString(17750), LookupString(17762));
            RegisterFileExtension(LookupString(17790), LookupString(7028));
            MapFileExtension((string)LookupString(17802), Resources3.StringTable.cvp(17814));
            RegisterFileExtension(LookupString(17880), LookupString(918));
            RegisterFileExtension(Resources3.StringTable.cvp(17892), Resources3.StringTable.cvp(17904));
            RegisterFileExtension(LookupString(17950), LookupString(17904));
            RegisterFileExtension(LookupString(17962), Resources3.StringTable.cvp(17904));
            RegisterFileExtension(Resources3.StringTable.cvp(17974), LookupString(17988));
            RegisterFileExtension(LookupString(18034), Resources3.StringTable.cvp(17904));
            RegisterFileExtension(LookupString(18046), LookupString(17904));
            RegisterFileExtension(Resources3.StringTable.cvp(18058), Resources3.StringTable.cvp(17904));
            RegisterFileExtension(LookupString(18070), Resources3.StringTable.cvp(18082));
            MapFileExtension((string)LookupString(18104), (string)LookupString(18116));
            RegisterFileExtension(LookupString(18148), Resources3.StringTable.cvp(18162));
            MapFileExtension(Resources3.StringTable.cvp(18202), Resources3.StringTable.cvp(18214));
            RegisterFileExtension(LookupString(18266), LookupString(18214));
            RegisterFileExtension(LookupString(18278), LookupString(18214));
            MapFileExtension((string)LookupString(18290), (string)LookupString(18300));
            RegisterFileExtension(LookupString(18330), LookupString(18342));
            RegisterFileExtension(LookupString(18374), Resources3.StringTable.cvp(18386));
            RegisterFileExtension(LookupString(18430), Resources3.StringTable.cvp(18442));
            RegisterFileExtension(LookupString(18494), LookupString(18506));
            RegisterFileExtension(LookupString(18542), LookupString(18556));
            RegisterFileExtension(LookupString(18608), LookupString(18622));
            RegisterFileExtension(LookupString(18670), LookupString(18686));
            MapFileExtension((string)LookupString(18750), (string)LookupString(18762));
            MapFileExtension((string)LookupString(18794), (string)LookupString(18806));
            RegisterFileExtension(LookupString(18838), Resources3.StringTable.cvp(18850));
            RegisterFileExtension(Resources3.StringTable.cvp(18882), LookupString(18894));
            RegisterFileExtension(LookupString(18938), LookupString(18214));
            RegisterFileExtension(LookupString(18950), LookupString(18962));
            RegisterFileExtension(Resources3.StringTable.cvp(19008), Resources3.StringTable.cvp(9550));
            RegisterFileExtension(LookupString(19020), LookupString(9550));
            RegisterFileExtension(LookupString(19032), LookupString(918));
            RegisterFileExtension(LookupString(19046), LookupString(19058));
            RegisterFileExtension(LookupString(19090), LookupString(19098));
            RegisterFileExtension(LookupString(19140), LookupString(9550));
            RegisterFileExtension(Resources3.StringTable.cvp(19152), LookupString(19166));
            RegisterFileExtension(LookupString(19210), LookupString(19222));
            MapFileExtension(Resources3.StringTable.cvp(19284), (string)LookupString(19298));
            RegisterFileExtension(LookupString(19344), Resources3.StringTable.cvp(19356));
            MapFileExtension((string)LookupString(19390), (string)LookupString(7028));
            RegisterFileExtension(LookupString(19402), LookupString(19414));
            RegisterFileExtension(LookupString(19466), LookupString(19480));
            RegisterFileExtension(LookupString(19576), Resources3.StringTable.cvp(19414));
            RegisterFileExtension(LookupString(19588), LookupString(19414));
            MapFileExtension((string)LookupString(19600), (string)LookupString(19414));
            RegisterFileExtension(LookupString(19612), LookupString(19626));
            MapFileExtension(Resources3.StringTable.cvp(19736), (string)LookupString(19750));
            RegisterFileExtension(LookupString(19846), Resources3.StringTable.cvp(19860));
            RegisterFileExtension(LookupString(19994), LookupString(19414));
            RegisterFileExtension(LookupString(20006), LookupString(20020));
            RegisterFileExtension(LookupString(20122), LookupString(20136));
            RegisterFileExtension(LookupString(20276), LookupString(19414));
            RegisterFileExtension(Resources3.StringTable.cvp(20288), LookupString(918));
            MapFileExtension((string)LookupString(20300), (string)LookupString(9550));
            MapFileExtension(Resources3.StringTable.cvp(20312), Resources3.StringTable.cvp(20324));
            RegisterFileExtension(LookupString(20358), LookupString(20370));
            MapFileExtension(Resources3.StringTable.cvp(20434), (string)LookupString(918));
            RegisterFileExtension(LookupString(20446), Resources3.StringTable.cvp(918));
            RegisterFileExtension(LookupString(20458), Resources3.StringTable.cvp(918));
            RegisterFileExtension(LookupString(20470), LookupString(918));
            RegisterFileExtension(Resources3.StringTable.cvp(20484), Resources3.StringTable.cvp(6418));
            RegisterFileExtension(Resources3.StringTable.cvp(20496), LookupString(6418));
            RegisterFileExtension(LookupString(20508), LookupString(20520));
            RegisterFileExtension(LookupString(20562), LookupString(20570));
            // After this last pair the map is complete. Later calls to the public MapFileExtension
            // can still add keys or replace any value set here.
            RegisterFileExtension(LookupString(20618), LookupString(20630));
        }

        /// <summary>
        /// Upserts one pair: a new key is added, and an existing key has its value replaced, so
        /// repeated calls for the same extension keep only the last content type. A null extension
        /// makes the Dictionary throw ArgumentNullException. A null or empty contentType is
        /// accepted here, but CreateFromFile then throws for that extension. The map is shared
        /// process-wide, and this method takes no lock around the write.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void MapFileExtension(string extension, string contentType)
        {
            // The ContainsKey test chooses between Add, which would throw ArgumentException on an
            // existing key, and the indexer, which overwrites.
            if (!extensionMap.ContainsKey(extension))
            {
                extensionMap.Add(extension, contentType);
            }
            else
            {
                // Replaces the earlier value in place, so the number of entries stays the same.
                extensionMap[extension] = contentType;
            }
        }

        /// <summary>
        /// Builds a content type from a path by its extension alone; the file is never opened and
        /// need not exist. Trace: for "docs\\a.b.XYZ", Path.GetExtension returns ".XYZ" (the last
        /// dot onward, case kept), and that must match a key exactly because the map is
        /// case-sensitive. A path with no extension yields an empty string that is looked up like
        /// any other key. A null path yields null, and ContainsKey then throws
        /// ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MMSContentType CreateFromFile(string filepath)
        {
            string key = (string)GetFileExtension(filepath);
            // Stays null unless the lookup below succeeds, so an unknown extension reaches the
            // emptiness check as null.
            string value = null;
            // Checking first and then indexing avoids the KeyNotFoundException that the indexer
            // alone would throw for a missing key.
            if (extensionMap.ContainsKey(key))
            {
                value = extensionMap[key];
            }
            // Two cases end here: an unregistered extension, and one registered with a null or
            // empty value. In both the caller gets an ArgumentNullException.
            if (IsEmptyString(value))
            {
                // The extension is placed between two table strings. For an empty extension the
                // message simply has nothing between them.
                throw new ArgumentNullException((string)ConcatStrings(LookupString(20690), key, LookupString(20784)));
            }
            // A fresh instance on every call, so callers may change the result without affecting
            // the map or other results.
            MMSContentType contentType = new MMSContentType();
            contentType.MediaType = value;
            // AreEqual uses ordinal, case-sensitive string equality. It compares against the same
            // table entry the Text property assigns, so only a media type that matches it exactly
            // gets a charset.
            if (AreEqual(GetMediaType(contentType), LookupString(7028)))
            {
                // Only Charset is added; every other field of the result stays at its default.
                SetCharset(contentType, LookupString(20792));
            }
            return contentType;
        }

        /// <summary>
        /// Each read builds and returns a new instance with only MediaType set. Two reads therefore
        /// give two independent objects, and changing one never affects a later read.
        /// </summary>
        public static MMSContentType MultipartRelated
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                MMSContentType contentType = new MMSContentType();
                SetMediaType(contentType, LookupString(606));
                return contentType;
            }
        }

        /// <summary>
        /// Follows the same pattern as MultipartRelated with a different table entry, returning a
        /// new object on every read.
        /// </summary>
        public static MMSContentType MultipartMixed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                MMSContentType contentType = new MMSContentType();
                SetMediaType(contentType, LookupString(698));
                return contentType;
            }
        }

        /// <summary>
        /// Assigns through the property directly instead of using SetMediaType, with the same
        /// outcome. Its media type is the entry CreateFromFile compares against, yet this property
        /// leaves Charset null.
        /// </summary>
        public static MMSContentType Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                MMSContentType contentType = new MMSContentType();
                contentType.MediaType = Resources3.StringTable.cvp(7028);
                return contentType;
            }
        }

        /// <summary>
        /// Also builds a new object per read, and its Charset stays null because only
        /// CreateFromFile adds one.
        /// </summary>
        public static MMSContentType Smil
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                MMSContentType result = new MMSContentType();
                SetMediaType(result, LookupString(20806));
                return result;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsInstanceNull()
        {
            return instance == null;
        }

        /// <summary>
        /// Returns the static field as it currently stands, so the result may be null; callers that
        /// cannot accept null can test IsInstanceNull first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static MMSContentType GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Called from the static constructor before the map is built, making the same bootstrap
        /// call the instance constructors make.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
            Bootstrap3.Bootstrapper.cyp();
        }

        /// <summary>
        /// Returns the table entry typed as object, and callers cast it to string where a string is
        /// needed. An entry that is not a string would fail that cast with InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object LookupString(int id)
        {
            return Resources3.StringTable.cvp(id);
        }

        /// <summary>
        /// Takes object arguments so the static constructor can pass LookupString results without
        /// casting at each call. Null arguments pass through the casts unchanged and are then
        /// treated as MapFileExtension treats null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RegisterFileExtension(object extension, object contentType)
        {
            MapFileExtension((string)extension, (string)contentType);
        }

        /// <summary>
        /// Thin wrapper over System.IO.Path.GetExtension: "a.txt" gives ".txt", "a" gives an empty
        /// string, and null gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileExtension(object filepath)
        {
            return System.IO.Path.GetExtension((string)filepath);
        }

        /// <summary>
        /// True for null as well as for an empty string, so CreateFromFile treats a missing mapping
        /// and an empty stored value the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsEmptyString(object value)
        {
            return string.IsNullOrEmpty((string)value);
        }

        /// <summary>
        /// string.Concat treats a null argument as empty, so a null piece is left out of the result
        /// instead of causing an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        /// <summary>
        /// The cast throws InvalidCastException for anything other than an MMSContentType, and
        /// reading the property of a null argument throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMediaType(object contentType)
        {
            return ((MMSContentType)contentType).MediaType;
        }

        /// <summary>
        /// Casts both sides to string and uses the string == operator, which is ordinal and
        /// case-sensitive. It is true when both sides are null and false when only one is.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreEqual(object left, object right)
        {
            return (string)left == (string)right;
        }

        /// <summary>
        /// Sets Charset through the property on the given instance; within this class only
        /// CreateFromFile calls it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCharset(object contentType, object value)
        {
            ((MMSContentType)contentType).Charset = (string)value;
        }

        /// <summary>
        /// Shared setter used by MultipartRelated, MultipartMixed and Smil. Text, CreateFromFile
        /// and the one-argument constructor set MediaType through the property directly, with the
        /// same result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMediaType(object contentType, object value)
        {
            ((MMSContentType)contentType).MediaType = (string)value;
        }
    }
}
