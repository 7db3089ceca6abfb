namespace App.PassThrough {

    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Identity transform for content that needs no encoding. Encode and Decode return the same
    /// array instance, not a copy, so callers that modify the result also modify their input.
    /// </summary>
    [Serializable]
    internal class IdentityCodec : Solsanex.MMS.Codec.IByteTransform {

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static IdentityCodec() => Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IdentityCodec() {
            PrepareRuntime();
        }

        // Returns the bytes unchanged
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] Encode(byte[] data) {
            return data;
        }

        // Returns the bytes unchanged
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] Decode(byte[] data) {
            return data;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public string Label() {
            return Resources3.StringTable.cvp(27880);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void PrepareRuntime() {
            Bootstrap3.Bootstrapper.cyp();
        }
    }
}
