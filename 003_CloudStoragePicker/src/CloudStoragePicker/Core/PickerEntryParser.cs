using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CloudStoragePicker
{
    /// <summary>
    /// A root the parser asks to find an entry by its readable path (PickerEntryExtension.
    /// GenerateReadblePath); null where the path is not below the root.
    /// </summary>
    public interface IParserRootFolderCluster
    {
        Task<IPickerEntry> Parse(IntPtr owner, string path);
    }

    /// <summary>
    /// One root the parser asks.
    /// </summary>
    public class Parser
    {
        readonly IParserRootFolderCluster _rootFolderCluster;

        public Parser(IParserRootFolderCluster rootFolderCluster)
        {
            _rootFolderCluster = rootFolderCluster;
        }

        public IParserRootFolderCluster RootFolderCluster { get { return _rootFolderCluster; } }

        public Task<IPickerEntry> Parse(IntPtr owner, string path)
        {
            return _rootFolderCluster.Parse(owner, path);
        }
    }

    /// <summary>
    /// Finds picker entries by path among the roots a pane shows: each root the pane lists is
    /// added, and the first root that holds a path answers for it.
    /// </summary>
    public class PickerEntryParser
    {
        public static readonly PickerEntryParser WpfParser = new PickerEntryParser();

        readonly List<Parser> _parsers = new List<Parser>();

        /// <summary>
        /// The roots' parsers, in the order the roots were added.
        /// </summary>
        public Parser[] Parsers
        {
            get
            {
                lock (_parsers)
                    return _parsers.ToArray();
            }
        }

        /// <summary>
        /// A root that is no cluster (null) is not added, nor one added before.
        /// </summary>
        public void AddParser(IParserRootFolderCluster cluster)
        {
            if (cluster == null)
                return;
            lock (_parsers)
                if (!_parsers.Any(p => p.RootFolderCluster == cluster))
                    _parsers.Add(new Parser(cluster));
        }

        public void RemoveParser(IParserRootFolderCluster cluster)
        {
            lock (_parsers)
                _parsers.RemoveAll(p => p.RootFolderCluster == cluster);
        }

        public void ClearParsers()
        {
            lock (_parsers)
                _parsers.Clear();
        }

        /// <summary>
        /// The entry a shortcut file points at.
        /// </summary>
        public Task<IPickerEntry> ParseLink(IntPtr owner, IPickerFile linkFile)
        {
            return Parse(owner, linkFile.TargetSystemPath);
        }

        /// <summary>
        /// The entry at the path; faults with CloudFileNotFoundException where no root holds it.
        /// </summary>
        public Task<IPickerEntry> Parse(IntPtr owner, string path)
        {
            var parsers = Parsers;
            return Task<IPickerEntry>.Factory.StartNewTCS(tcs => ParseFrom(parsers, 0, owner, path, tcs));
        }

        static void ParseFrom(Parser[] parsers, int index, IntPtr owner, string path, TaskCompletionSource<IPickerEntry> tcs)
        {
            if (string.IsNullOrEmpty(path) || index == parsers.Length)
            {
                tcs.TrySetException(new CloudFileNotFoundException(path));
                return;
            }
            parsers[index].Parse(owner, path).ContinueWithTCS(tcs, entry =>
            {
                if (entry != null)
                    tcs.TrySetResult(entry);
                else
                    ParseFrom(parsers, index + 1, owner, path, tcs);
            });
        }
    }
}
