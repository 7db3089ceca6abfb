/*
 * Pairs a recipient with a file path; nothing here checks either value.
 */
namespace MM7ClientDemo.Controls
{
    public class MMSFileArgs
    {
        public string Recipient { get; set; }
        public string FilePath { get; set; }
    }
}
