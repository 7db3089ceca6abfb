using System.Runtime.CompilerServices;

// The tests reach the internal licence, Digest and MIME code that no public call runs yet.
[assembly: InternalsVisibleTo("Solsanex.Tests")]
