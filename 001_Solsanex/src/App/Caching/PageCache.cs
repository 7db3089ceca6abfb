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
        internal static object ResolveString(int b) {
            return Resources3.StringTable.cvp(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PageCache GetInstance()
        {
            PageCache result;
            // Two threads calling this together may each build an instance, but only the first one
            // stored is kept and returned to both.
            bool flag = instance == null;
            if (flag)
            {
                System.Threading.Interlocked.CompareExchange(ref instance, new PageCache(), null);
            }
            result = (PageCache)instance;
            return result;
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
        internal static System.Type ToType(System.RuntimeTypeHandle b){
            return System.Type.GetTypeFromHandle(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasPage(string b)
        {
            Dictionary<string, ActivatorSpec> obj = entries;
            bool result;
            lock (obj)
            {
                result = entries.ContainsKey((string)ToLowerWithCulture(b, new CultureInfo((string)ResolveString(27254))));
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerWithCulture(object b, object e) => ((string)b).ToLower((CultureInfo)e);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreEqual(object b, object e)=> (string)b == (string)e;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Mime.Headers.MimeHeader CreatePage(string b)
        {
            ActivatorSpec dc = null;
            lock (entries)
            {
                // The name is lower-cased with the same culture as AddEntry, so any casing of a
                // registered name is found.
                bool flag = entries.TryGetValue((string)ToLowerWithCulture(b, new CultureInfo((string)ResolveString(27254))), out dc);
                if (!flag)
                {
                    // Unknown names never fail; they fall back to a generic header carrying the
                    // requested name.
                    return new Mime.Headers.HeaderEntry(b);
                }
            }
            // The instance is created outside the lock; the spec is only read here, so a
            // concurrent RemoveEntry cannot affect a header already being built.
            return (Mime.Headers.MimeHeader)Activator.CreateInstance(dc.type, dc.arguments, (object[])null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void AddEntry(object b, object e, Type i, object o)
        {
            bool flag = instance == null;
            if (flag)
            {
                System.Threading.Interlocked.CompareExchange(ref instance, new PageCache(), null);
            }
            ActivatorSpec dc =
                new ActivatorSpec(i, (object[])o);
            Dictionary<string, ActivatorSpec> expr_22 = ((PageCache)instance).entries;
            lock (expr_22)
            {
                ((PageCache)instance).entries.Add((string)ToLowerWithCulture(b, new CultureInfo((string)ResolveString(27254))), dc);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveEntry(object b)
        {
            bool flag = instance == null;
            if (flag)
            {
                System.Threading.Interlocked.CompareExchange(ref instance, new PageCache(), null);
            }
            // The lower-cased copy is used for the protection check and for Remove below, so any
            // casing of a registered name removes it.
            string obj = ((string)b).ToLower(new CultureInfo((string)ResolveString(27254)));
            if (obj != null)
            {
                // Built-in names are refused before the lock is taken, so a protected entry is
                // never removed even briefly.
                bool isProtected = AreEqual(obj, ResolveString(26846))
                    || obj == (string)ResolveString(26732)
                    || obj == (string)ResolveString(26996)
                    || AreEqual(obj, ResolveString(27788));
                if (isProtected)
                {
                    throw new ArgumentException((string)ResolveString(27800));
                }
            }
            Dictionary<string, ActivatorSpec> expr_93 = ((PageCache)instance).entries;
            lock (expr_93)
            {
                ((PageCache)instance).entries.Remove(obj);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime() {
            Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
