using System;
using System.Collections.Generic;
using System.IO;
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
    /// Finds picker entries by path among the roots a pane shows: each root the pane lists is
    /// added, and the first root that holds a path answers for it.
    /// </summary>
    public class PickerEntryParser
    {
        public static readonly PickerEntryParser WpfParser = new PickerEntryParser();

        readonly List<IParserRootFolderCluster> _clusters = new List<IParserRootFolderCluster>();

        /// <summary>
        /// A root that is no cluster (null) is not added.
        /// </summary>
        public void AddParser(IParserRootFolderCluster cluster)
        {
            if (cluster == null)
                return;
            lock (_clusters)
                if (!_clusters.Contains(cluster))
                    _clusters.Add(cluster);
        }

        public void RemoveParser(IParserRootFolderCluster cluster)
        {
            lock (_clusters)
                _clusters.Remove(cluster);
        }

        public void ClearParsers()
        {
            lock (_clusters)
                _clusters.Clear();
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
            IParserRootFolderCluster[] clusters;
            lock (_clusters)
                clusters = _clusters.ToArray();
            return Task<IPickerEntry>.Factory.StartNewTCS(tcs => ParseFrom(clusters, 0, owner, path, tcs));
        }

        static void ParseFrom(IParserRootFolderCluster[] clusters, int index, IntPtr owner, string path, TaskCompletionSource<IPickerEntry> tcs)
        {
            if (string.IsNullOrEmpty(path) || index == clusters.Length)
            {
                tcs.TrySetException(new CloudFileNotFoundException(path));
                return;
            }
            clusters[index].Parse(owner, path).ContinueWithTCS(tcs, entry =>
            {
                if (entry != null)
                    tcs.TrySetResult(entry);
                else
                    ParseFrom(clusters, index + 1, owner, path, tcs);
            });
        }
    }
}
