// Stand-in for the obfuscator's runtime helpers that the shipped build carried and the sources call.
// Nothing here decodes a hidden string: every id gives the placeholder "s" + id, and the bootstrap calls do nothing.
using System.Reflection;

namespace Resources3
{
    internal static class StringTable
    {
        internal static string cvp(int id) => "s" + id;

        internal static string GetString(int id) => cvp(id);
    }
}

namespace Bootstrap3
{
    internal static class Bootstrapper
    {
        internal static void cyp() { }
    }
}

namespace Bootstrap4
{
    internal static class RuntimeBootstrap
    {
        internal static void kLjw4iIsCLsZtxc4lksN0j() { }

        internal static object czf(object assembly) => ((Assembly)assembly).GetManifestResourceNames();
    }
}
