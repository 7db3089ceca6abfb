// Stand-in for the obfuscator's runtime helpers that the shipped build carried and the sources call.
// Nothing here decodes a hidden string: every id gives the placeholder "s" + id, and the bootstrap calls do nothing.
using System.Reflection;

namespace Localization
{
    internal static class StringTable
    {
        internal static string ejz(int id) => "s" + id;

        internal static string GetString(int id) => ejz(id);
    }
}

namespace Bootstrapper
{
    internal static class StaticInitializer
    {
        internal static void kLjw4iIsCLsZtxc4lksN0j() { }

        internal static object enq(object assembly) => ((Assembly)assembly).GetManifestResourceNames();
    }
}

namespace Diagnostics2
{
    internal static class Bootstrap
    {
        internal static void enb() { }

        internal static void Verify() { }

        internal static void Initialize() { }
    }
}
