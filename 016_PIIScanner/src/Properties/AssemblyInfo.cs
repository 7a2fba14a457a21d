using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("PIIScanner")]
[assembly: AssemblyProduct("PIIScanner")]
[assembly: InternalsVisibleTo("PIIScanner.Tests")]
