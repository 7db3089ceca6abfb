using System.Runtime.CompilerServices;

// The tests reach the internal licence and Digest code that no public call runs yet.
[assembly: InternalsVisibleTo("Solsanex.Tests")]
