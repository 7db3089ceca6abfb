/*
 * Abstract contract: product name, encoded value, and a normalized license instance.
 */
namespace Authentication
{
    internal abstract class LicenseBase
    {
        public abstract string GetProductName();
        public abstract string GetEncodedValue();
        public abstract LicenseBase Normalize();
    }
}
