using System.Runtime.CompilerServices;

// The tests reach the document library's internal writers, converters and buffers.
[assembly: InternalsVisibleTo("Synetors.Tests")]
