using System.IO;
using System.Text;

namespace StreamWriting
{
	internal class GuardedStreamWriter : StreamWriter
	{
		public GuardedStreamWriter(Stream stream, Encoding encoding) : base(stream, encoding)
		{
		}


		/// <summary>
		/// Disposing passes false to the base, so the managed cleanup path that would close the
		/// underlying stream is skipped and the caller keeps ownership of it.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(false);
		}
	}
}
