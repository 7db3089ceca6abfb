namespace MM7ClientDemo.Controls
{
    /// <summary>
    /// MMSCActionsControl fills this with trimmed sender and recipient text.
    /// </summary>
    public class DeliveryReportArgs
    {
        public string SenderAddress { get; set; }
        public string Recipient { get; set; }
    }
}
