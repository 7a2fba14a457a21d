using System.Runtime.CompilerServices;

// The pane view models are internal; the tests drive them as the pane's views do.
[assembly: InternalsVisibleTo("CloudStoragePicker.Tests")]
