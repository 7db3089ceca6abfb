using System;
using System.Collections.Generic;
using System.Globalization;

using Solsanex.MMS.Codec;
using Resources3;

namespace PageCaching {
    /// <summary>
    /// This class is an implementaion of the 'Singleton' pattern.
    /// </summary>
    sealed class PageCache {
        /// <summary>
        /// Holds the transforms keyed by label lower-cased with the key culture, so labels
        /// differing only in case share one entry.
        /// </summary>
        private readonly Dictionary<string, IByteTransform> entries;

        /// <summary>
        /// This is the only instance of the class
        /// </summary>
        static object singleton;

        /// <summary>
        /// Fills the registry with the three transforms once. They go straight into entries, as
        /// Store would create the singleton again while this one is still being built.
        /// </summary>
        private PageCache() {
          CultureInfo culture = new CultureInfo(StringTable.cvp(26660));
          entries = new Dictionary<string, IByteTransform>();
          foreach (IByteTransform item in new IByteTransform[] { new App.Encoding.Base64Codec(), new Codecs.TextCodec(), new App.PassThrough.IdentityCodec() }) {
            entries[item.Label().ToLower(culture)] = item;
          }
        }
        
        /// <summary>
        /// Member returning the only instance of the class
        /// </summary>
        /// <returns>The only instance of the class</returns>
        public static PageCache GetInstance() {
          // The instance is created lazily on the first call; two threads both seeing null may
          // each create one, but only the first one stored is kept and returned to both.
          if (singleton == null) {
            System.Threading.Interlocked.CompareExchange(ref singleton, new PageCache(), null);
          }

          return (PageCache)singleton;
        }

        /// <summary>
        /// The method to add an item or replace the item stored under the same label
        /// </summary>
        /// <param name="item">The item to add</param>
        public void Store(IByteTransform item) {
          CultureInfo culture;

          // Only the static instance is set up here; items are stored into this object's own
          // entries.
          if (singleton == null) {
            singleton = new PageCache();
            
          }
          // the culture used for the keys
          culture = new CultureInfo(StringTable.cvp(26660));

          // check whether the item has been added already
          if (entries.ContainsKey(item.Label().ToLower(culture)) == false) {
            // add the new item
            entries.Add(item.Label().ToLower(culture), item);
          } else {
            // An existing label is replaced rather than rejected, so storing twice keeps only the
            // latest item.
            entries[item.Label().ToLower(culture)] = item;
          }
        }

        /// <summary>
        /// The method to remove previously added item by its name
        /// </summary>
        /// <param name="name">The name of the item to remove</param>
        public void Remove(string name) {
          CultureInfo culture;

          // the culture used for the keys
          culture = new CultureInfo(StringTable.cvp(26660));
   
          // The two protected names are checked after lower-casing, so any casing of them is
          // refused and removal silently does nothing.
          if (name.ToLower(culture) == StringTable.cvp(1178) || name.ToLower(culture) == StringTable.cvp(26810)) {
            return;
          }

          if (singleton == null) {
            singleton = new PageCache();
            
          }

          // check whether the item has been added already
          if (entries.ContainsKey(name.ToLower(culture)) == true) {
            // Removing an unknown name is a no-op rather than an error.
            entries.Remove(name.ToLower(culture));
          }
        }

        /// <summary>
        /// The method to get the item by it's name
        /// </summary>
        /// <param name="name">The name of the item to get</param>
        /// <returns>The item found. Or null if no item found.</returns>
        public IByteTransform Lookup(string name) {
          IByteTransform result;
          CultureInfo culture;
          
          bool found;

          // Like Store and Remove, this lowers with the key culture, so the key matches the
          // stored one whatever the current culture.
          culture = new CultureInfo(StringTable.cvp(26660));
          found = entries.ContainsKey(name.ToLower(culture));
          if (found) {
            result = entries[name.ToLower(culture)];
          } else {
            // A missing name yields null; callers must check before use.
            result = null;
          }

          return result;
        }
    }
}
