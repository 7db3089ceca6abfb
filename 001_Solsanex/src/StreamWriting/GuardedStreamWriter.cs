using System.IO;
using System.Text;

namespace StreamWriting
{
	internal class GuardedStreamWriter : StreamWriter
	{
		public GuardedStreamWriter(Stream stream, Encoding encoding) : base(stream, encoding, 1024, true)
		{
		}


		/// <summary>
		/// The base is made to leave the underlying stream open, so disposing flushes the text
		/// but does not close the stream, and the caller keeps ownership of it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
