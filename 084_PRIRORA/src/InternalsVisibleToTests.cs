using System.Runtime.CompilerServices;

// The browse handling that picks drivers for browsed devices is internal to this assembly.
[assembly: InternalsVisibleTo("NetworkIO.Tests")]
