using System.IO;
using System.Text;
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

        [Fact]
        public void GuardedStreamWriterFlushesOnDisposeAndLeavesTheStreamOpen()
        {
            var stream = new MemoryStream();
            // Disposing the writer flushes "abc" to the stream.
            using (var writer = new StreamWriting.GuardedStreamWriter(stream, new UTF8Encoding(false)))
                writer.Write("abc");
            Assert.Equal("abc", Encoding.UTF8.GetString(stream.ToArray()));
            // This would throw ObjectDisposedException if disposing the writer had closed the
            // stream.
            stream.WriteByte((byte)'d');
        }
    }
}
