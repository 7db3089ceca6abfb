namespace Solsanex.SMPP
{
    using Solsanex.SMPP.Builders;
    using DataSmBuilders;
    using DeliverSmBuilders;
    using App.Messaging;
    using Submission;
    using WapPushBuilders;

    /// <summary>
    /// The SMS class provides quick creation SMPP commands such as DataSm and DeliverSm
    /// </summary>
    public class SMS
    {
        /// <summary>
        /// Gets the builder for deliver_sm command
        /// </summary>
        public static IDeliverSmBuilder ForDeliver()
        {
            // Each call returns a new builder, so callers never share builder state between
            // messages.
            return new DeliverSmBuilder();
        }

        /// <summary>
        /// Gets the builder for data_sm command
        /// </summary>
        public static IDataSmBuilder ForData()
        {
            return new DataSmBuilder();
        }

        /// <summary>
        /// Gets the builder for submit_sm command
        /// </summary>
        public static ISubmitSmBuilder ForSubmit()
        {
            return new SubmitSmBuilder();
        }

        /// <summary>
        /// Gets the builder for submit_multi command
        /// </summary>
        public static ISubmitMultiBuilder ForSubmitMulti()
        {
            // A separate builder is returned for submit_multi because it targets several
            // recipients at once.
            return new SubmitMultiBuilder();
        }

        /// <summary>
        /// Gets the builder for wap push submit_sm command
        /// </summary>
        public static IWapPushBuilder ForWapPush()
        {
            // WAP push goes out as a submit_sm command but has a builder type of its own.
            return new WapPushBuilder();
        }
    }
}
