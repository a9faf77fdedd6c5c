using System.Runtime.CompilerServices;

// The snapshot host updaters are internal to this assembly.
[assembly: InternalsVisibleTo("NetworkIO.Tests")]
