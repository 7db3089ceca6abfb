/*
 * Two mutable static int fields that read zero until some code assigns them.
 */
namespace Solsanex.MMS.MM7
{
	public abstract class DeliveryConditions
	{
		public static int MMSCapableOnly;

		public static int HPLMNOnly;
	}
}
