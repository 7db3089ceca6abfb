/*
 * Holds a recipient, subject, message text and image file path; none are validated here.
 */
namespace MM7ClientDemo.Controls
{
    public class SimpleMMSArgs
    {
        public string Recipient { get; set; }
        public string Subject { get; set; }
        public string MessageText { get; set; }
        public string ImageFilePath { get; set; }
    }

}
