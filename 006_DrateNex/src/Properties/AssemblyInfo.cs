using System.Runtime.CompilerServices;

// The host's C++ half lives in this assembly and calls the internal classes directly; the host
// example in stubs/006_DrateNex and the tests stand in for it.
[assembly: InternalsVisibleTo("GlueHostExample")]
[assembly: InternalsVisibleTo("DrateNex.Tests")]
