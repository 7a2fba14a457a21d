using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("IMService.Tests")]
