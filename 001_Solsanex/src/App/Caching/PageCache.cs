namespace App.Caching {
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Globalization;

    [Serializable]
    internal sealed class PageCache {
        private Dictionary<string, ActivatorSpec> entries;

        private static object instance;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static PageCache() => InitializeRuntime();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize() {
            Bootstrap3.Bootstrapper.cyp();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private PageCache() {
            Initialize();
            RegisterDefaults();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveString(int id) {
            return Resources3.StringTable.cvp(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PageCache GetInstance()
        {
            // Two threads calling this together may each build an instance, but only the first one
            // stored is kept and returned to both.
            if (instance == null)
            {
                System.Threading.Interlocked.CompareExchange(ref instance, new PageCache(), null);
            }
            return (PageCache)instance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterDefaults()
        {
            // The dictionary is created here rather than at declaration, so every lock on entries
            // depends on RegisterDefaults having run first.
            entries = new Dictionary<string, ActivatorSpec>();
            lock (entries)
            {
                entries.Add(ResolveString(27760) as string, new ActivatorSpec(typeof(Versioning.ReleaseVersion)));
                entries.Add(ResolveString(26732) as string, new ActivatorSpec(typeof(MimeParsing.ContentTypeHeader)));
                entries.Add(ResolveString(26996) as string, new ActivatorSpec(typeof(Configuration.SettingsStore)));
                entries.Add(ResolveString(26846) as string, new ActivatorSpec(typeof(Captions.CaptionedItem)));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Type ToType(System.RuntimeTypeHandle handle){
            return System.Type.GetTypeFromHandle(handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasHeader(string name)
        {
            bool result;
            lock (entries)
            {
                result = entries.ContainsKey((string)ToLowerWithCulture(name, new CultureInfo((string)ResolveString(27254))));
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerWithCulture(object text, object culture) => ((string)text).ToLower((CultureInfo)culture);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreEqual(object left, object right)=> (string)left == (string)right;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Mime.Headers.MimeHeader CreateHeader(string name)
        {
            ActivatorSpec spec = null;
            lock (entries)
            {
                // The name is lower-cased with the same culture as AddEntry, so any casing of a
                // registered name is found.
                if (!entries.TryGetValue((string)ToLowerWithCulture(name, new CultureInfo((string)ResolveString(27254))), out spec))
                {
                    // Unknown names never fail; they fall back to a generic header carrying the
                    // requested name.
                    return new Mime.Headers.HeaderEntry(name);
                }
            }
            // The instance is created outside the lock; the spec is only read here, so a
            // concurrent RemoveEntry cannot affect a header already being built.
            return (Mime.Headers.MimeHeader)Activator.CreateInstance(spec.type, spec.arguments, (object[])null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddEntry(object name, object e, Type type, object arguments)
        {
            if (instance == null)
            {
                System.Threading.Interlocked.CompareExchange(ref instance, new PageCache(), null);
            }
            ActivatorSpec spec =
                new ActivatorSpec(type, (object[])arguments);
            lock (((PageCache)instance).entries)
            {
                ((PageCache)instance).entries.Add((string)ToLowerWithCulture(name, new CultureInfo((string)ResolveString(27254))), spec);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveEntry(object name)
        {
            if (instance == null)
            {
                System.Threading.Interlocked.CompareExchange(ref instance, new PageCache(), null);
            }
            // The lower-cased copy is used for the protection check and for Remove below, so any
            // casing of a registered name removes it.
            string key = ((string)name).ToLower(new CultureInfo((string)ResolveString(27254)));
            if (key != null)
            {
                // Built-in names are refused before the lock is taken, so a protected entry is
                // never removed even briefly.
                bool isProtected = AreEqual(key, ResolveString(26846))
                    || key == (string)ResolveString(26732)
                    || key == (string)ResolveString(26996)
                    || AreEqual(key, ResolveString(27788));
                if (isProtected)
                {
                    throw new ArgumentException((string)ResolveString(27800));
                }
            }
            lock (((PageCache)instance).entries)
            {
                ((PageCache)instance).entries.Remove(key);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime() {
            Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
