/*
 * Holds a recipient, subject and SMIL file path; each stays null until set.
 */
namespace MM7ClientDemo.Controls
{
    public class SmilMMSArgs
    {
        public string Recipient { get; set; }
        public string Subject { get; set; }
        public string SmilFilePath { get; set; }
    }
}
