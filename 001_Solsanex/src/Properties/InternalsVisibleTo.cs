using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Solsanex.Tests")]
