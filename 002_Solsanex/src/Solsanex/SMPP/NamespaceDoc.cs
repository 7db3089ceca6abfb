/*
 * Constructing this type enforces a license check: the constructor validates a license for its own
 * type through LicenseManager, which uses the provider named in the LicenseProvider attribute. It
 * then runs a startup check and passes the new instance to HD93UXMMPCGCgpRiPVg. Each helper is
 * marked NoInlining, so it stays a separate call.
 */
namespace Solsanex.SMPP
{
	[System.ComponentModel.LicenseProvider(typeof(GuardLicenseProvider))]
    internal partial class NamespaceDoc
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public NamespaceDoc()
        {
            if (ShouldValidateLicense())
            {
                // LicenseManager.Validate throws a LicenseException when no valid license is
                // granted, so construction stops before the later steps run.
                ValidateLicense(ToType(typeof(NamespaceDoc).TypeHandle));
            }
            // Runs only after validation has succeeded.
            RunStartupCheck();
            HD93UXMMPCGCgpRiPVg(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Type ToType(System.RuntimeTypeHandle handle)
        {
            // Turns the handle into the Type object that Validate needs.
            return System.Type.GetTypeFromHandle(handle);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ValidateLicense(System.Type type)
        {
            System.ComponentModel.LicenseManager.Validate(type);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RunStartupCheck()
        {
            StartupServices.StartupHelper.LaWiXvYzHADa8();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool ShouldValidateLicense()
        {
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsLicensingDisabled()
        {
            // Nothing in the constructor reads this value.
            return false;
        }
    }
}
