namespace Solsanex.MMS
{
    /// <summary>
    /// Values are 0, 1 and 8, not a dense sequence, so casts must not assume contiguity.
    /// </summary>
    public enum AuthenticationSchemes
    {
        // Summary:
        //     No authentication is allowed.
        None = 0,
        // Summary:
        //     Digest authentication is allowed.
        Digest = 1,
        // Summary:
        //     Basic authentication is allowed.
        Basic = 8,
    }
}
