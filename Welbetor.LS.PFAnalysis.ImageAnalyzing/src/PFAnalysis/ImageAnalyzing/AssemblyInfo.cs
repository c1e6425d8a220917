using System.Runtime.CompilerServices;

// The tests reach the protocol compiler's rules beneath the analyser (whose image processor needs WPF).
[assembly: InternalsVisibleTo("Welbetor.Tests")]
