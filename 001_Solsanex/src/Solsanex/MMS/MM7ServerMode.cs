/*
 * Selects the MM7 side to run as; MMSC is zero, the default.
 */
namespace Solsanex.MMS
{
    public enum MM7ServerMode
    {
        MMSC, VASP
    }
}
