using System.Runtime.CompilerServices;

// The tests reach the logic beneath the controllers (e.g. the tile layout of TileCalculator).
[assembly: InternalsVisibleTo("Welbetor.Tests")]
