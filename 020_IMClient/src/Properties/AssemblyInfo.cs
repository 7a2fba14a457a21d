using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("IMClient.Tests")]
