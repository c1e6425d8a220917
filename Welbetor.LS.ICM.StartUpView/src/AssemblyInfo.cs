using System.Runtime.CompilerServices;

// The tests read the command line through CQ1ArgumentsManagerCreator (internal).
[assembly: InternalsVisibleTo("Welbetor.Tests")]
