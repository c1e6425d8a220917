using System.Runtime.CompilerServices;

// The bridge's connection manager is internal; the tests drive it directly.
[assembly: InternalsVisibleTo("Welbetor.Tests")]
