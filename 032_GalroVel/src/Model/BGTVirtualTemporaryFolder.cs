/*
 * A virtual folder showing the user's temporary directories: the Temp folder under local
 * application data, labelled System, and the folders named by the TEMP and TMP environment
 * variables. GetFolders builds this list anew on each call and skips duplicates. LoadChildEntries
 * loads the children one at a time, starting each load from the previous one's completion and
 * passing along the running index. When all are done, it publishes the non-empty folders as
 * Entries. No files are hash-ignored here.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Reflection;
using GalroVel.DAL;
using GalroVel.Logger;
using GalroVel.CommonUtils;
using GalroVel.Data.Model;

namespace GalroVel.Model
{
    /// <summary>
    /// 임시폴더들을(%Temp%, %Tmp%) 보여주는 가상폴더
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)] 
    class BGTVirtualTemporaryFolder : BGTVirtualFolder
    {
        private const string FOLDERNAME_SYSTEM = "System";
        private const string FOLDERNAME_TEMP = "TEMP";
        private const string FOLDERNAME_TMP = "TMP";

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="name"></param>
        /// <param name="recurse"></param>
        public BGTVirtualTemporaryFolder(string name, bool recurse, bool isScanZip) : 
            base(name, recurse, isScanZip, BGTFolderType.VirtualTemporary)
        {
        }

        /// <summary>
        /// 시스템, Temp, Tmp 동적생성 
        /// </summary>
        protected override List<BaseBGTFolder> GetFolders(BGToolConfigData data)
        {
            var folders = new List<BaseBGTFolder>();
            var systemTempPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp");
            AddChild(folders, FOLDERNAME_SYSTEM, systemTempPath);
            // The trailing separator is trimmed so that a path such as C:\Temp\ equals C:\Temp in
            // AddChild's duplicate check.
            var envTempPath = Environment.GetEnvironmentVariable(FOLDERNAME_TEMP).TrimEnd(Path.DirectorySeparatorChar);
            AddChild(folders, FOLDERNAME_TEMP, envTempPath);
            var envTmpPath = Environment.GetEnvironmentVariable(FOLDERNAME_TMP).TrimEnd(Path.DirectorySeparatorChar);
            AddChild(folders, FOLDERNAME_TMP, envTmpPath);
            return folders;
        }

        /// <summary>
        /// 부모 추가
        /// </summary>
        /// <param name="entries"></param>
        /// <param name="name"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool AddChild(List<BaseBGTFolder> entries, string name, string path)
        {
            // An empty path adds nothing, and neither does a folder whose name or path matches one
            // already listed. Example: when TEMP and TMP point to the same directory, only TEMP is
            // added. Only the System folder gets SystemTempRoot; the others get EnvTempRoot.
            if (!String.IsNullOrEmpty(path))
            {
                foreach (var entry in entries)
                {
                    if (entry.Name == name || entry.FullPath == path) return false;
                }
                entries.Add(new BGTLocalFolder(this, name, path, Recurse, name == FOLDERNAME_SYSTEM ? BGTFolderType.SystemTempRoot : BGTFolderType.EnvTempRoot, IsScanZip));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Load Entries
        /// </summary>
        public override Task<int> LoadChildEntries(ItemList files, int startIndex, BGToolConfigData configData)
        {
            // tcs is passed down the chain of per-folder loads, and TrySetResult is called only
            // when the chain reaches its end.
            return TaskFactoryExtension.StartNewTCS(Task<int>.Factory, tcs =>
            {
                ClearChildren();
                int currentIndex = startIndex;
                BaseBGTFolder[] tempFolders = this.GetFolders(configData).ToArray();
                var entries = new BGTEntries();
                LoadChildEntiresByIndex(tcs, tempFolders, 0, files, startIndex, entries, currentIndex, configData);
            });
        }

        private void LoadChildEntiresByIndex(
            TaskCompletionSource<int> tcs,
            BaseBGTFolder[] tempFolders,
            int folderIndex,
            ItemList files,
            int startIndex,
            BGTEntries entries,
            int curIndex,
            BGToolConfigData configData)
        {
            // Past the last folder, the gathered list is copied to LastAccessedEntries and
            // published as Entries, and the running index becomes the result.
            if (folderIndex >= tempFolders.Length)
            {
                // Complete (LoadChildEntiresByIndex)
                LastAccessedEntries.CopyFrom(entries);
                Entries = entries;
                tcs.TrySetResult(curIndex);
                return;
            }
            BaseBGTFolder folder = tempFolders[folderIndex];
            // The next folder starts only after this one's load finishes. The value handed to the
            // continuation becomes both startIndex and curIndex for the next folder.
            folder.LoadChildEntries(files, startIndex, configData).ContinueWithTCS(tcs,
                currentIndex =>
                {
                    // Folders left empty after loading are not shown.
                    if (folder.Entries.Count > 0)
                    {
                        entries.Add(folder);
                    }
                    // Next Index
                    folderIndex++;
                    this.LoadChildEntiresByIndex(tcs, tempFolders, folderIndex, files, currentIndex, entries, currentIndex, configData);
                });
        }

        /// <summary>
        /// Get Hash-ignored files
        /// </summary>
        public override List<string> GetHashIgnoredFiles(BGToolConfigData configData)
        {
            // Returns an empty list, so temporary folders never skip files by hash.
            return new List<string>();
        }
    }
}
