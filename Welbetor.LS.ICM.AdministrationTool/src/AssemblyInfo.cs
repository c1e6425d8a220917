using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Welbetor.Tests")]
