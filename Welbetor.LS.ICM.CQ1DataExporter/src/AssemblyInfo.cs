using System.Runtime.CompilerServices;

// The exporter's argument reader is internal; the tests drive it directly.
[assembly: InternalsVisibleTo("Welbetor.Tests")]
