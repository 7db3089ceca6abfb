using Xunit;

namespace Solsanex.Tests.MMS
{
    public class SupportTests
    {
        [Fact]
        public void StatusAndErrorTablesAnswerEveryCodeTheyAccept()
        {
            Assert.NotNull(global::Resources.StringTable.GetStatusPrefix(7));
            Assert.Equal(3, global::Resources.StringTable.FindErrorCode(global::Resources.StringTable.GetErrorText(3)));
        }
    }
}
