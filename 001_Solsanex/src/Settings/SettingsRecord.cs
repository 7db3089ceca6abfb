namespace Settings {
    using System;
    using System.Diagnostics;

    using Authentication;
    using Resources3;
    using Bootstrap3;
    using Bootstrap4;

    /// <summary>
    /// Fields are written only through the protected setters, so derived types control every
    /// change.
    /// </summary>
    internal abstract class SettingsRecord : LicenseBase {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] string key;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] string value;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] string section;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] string path;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] string owner;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] string label;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] string comment;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] string source;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] string target;

        /// <summary>
        /// Static setup runs once, before first use of the type.
        /// </summary>
        static SettingsRecord() {
            InitializeStatics();
        }

        /// <summary>
        /// Runtime setup runs before any derived constructor can parse settings.
        /// </summary>
        protected SettingsRecord() {
            InitializeRuntime();
        }

        public string Key => this.key;
        protected void SetKey(string value) {
            this.key = value;
        }

        public string Value => this.value;
        protected void SetValue(string value) {
            this.value = value;
        }

        public string Section => this.section;
        protected void SetSection(string value) {
            this.section = value;
        }

        public string Path => this.path;
        protected void SetPath(string value) {
            this.path = value;
        }

        public string Owner => this.owner;
        protected void SetOwner(string value) {
            this.owner = value;
        }

        public string Label => this.label;
        protected void SetLabel(string value) {
            this.label = value;
        }

        public string Comment => this.comment;
        protected void SetComment(string value) {
            this.comment = value;
        }

        public string Source => this.source;
        protected void SetSource(string value) {
            this.source = value;
        }

        public string Target => this.target;
        protected void SetTarget(string value) {
            this.target = value;
        }

        public override string GetProductName() {
            return (string)LookupString(1304);
        }

        /// <summary>
        /// Fields not named in the input keep whatever they held before, so a second call only
        /// overwrites the names it carries.
        /// </summary>
        protected void ParseSettings(string settings) {
            // The looked-up text is removed everywhere before splitting, so it can never reach a
            // name or value. A null argument throws here.
            string cleaned = settings.Replace((string)LookupString(2094), string.Empty);
            // Splitting on every comma means no value can contain a comma; empty parts have no
            // separator and are skipped.
            string[] parts = cleaned.Split(new char[] { ',' });

            for (int k = 0; k < parts.Length; ++k) {
                string s = parts[k];
                // Only the first separator counts, so the value may itself hold the separator; a
                // part without one is skipped and leaves every field unchanged.
                int separator = s.IndexOf((string)LookupString(27044), StringComparison.InvariantCulture);
                if (separator < 0)
                    continue;

                string name = s.Substring(0, separator).Trim();
                // Assumes the separator is one character; the value starts right after it, and
                // both name and value are trimmed of surrounding white space.
                string text = s.Substring(separator + 1).Trim();

                // Names match exactly and case-sensitively; an unknown name is ignored, and a
                // repeated name keeps its last value.
                if (name == (string)LookupString(5946))
                    SetComment(text);
                else if (name == (string)LookupString(29516))
                    SetKey(text);
                else if (name == (string)LookupString(29460))
                    SetSection(text);
                else if (name == (string)LookupString(29532))
                    SetSource(text);
                else if (name == (string)LookupString(29488))
                    SetPath(text);
                else if (name == (string)LookupString(29474))
                    SetValue(text);
                else if (name == (string)LookupString(29508))
                    SetTarget(text);
                else if (name == (string)LookupString(29498))
                    SetLabel(text);
                else if (name == (string)LookupString(29440))
                    SetOwner(text);
            }
        }

        public override string ToString() {
            // The product name and encoded value fill the stored format string in that order.
            return string.Format((string)LookupString(29396), GetProductName(), GetEncodedValue());
        }

        internal static void InitializeRuntime() {
            Bootstrapper.cyp();
        }

        internal static object LookupString(int id) {
            return StringTable.cvp(id);
        }

        internal static void InitializeStatics() {
            RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
        }
    }
}
