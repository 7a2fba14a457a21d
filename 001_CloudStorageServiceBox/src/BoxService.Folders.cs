using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using File = CloudStorageService.Box.API.Json.File;

namespace CloudStorageService.Box
{
    /// <summary>
    /// The folder calls of the Box 2.0 API, which BoxFolder makes through its service.
    /// </summary>
    partial class BoxService
    {
        private static readonly string FoldersURL = BoxAPI.URL + "/folders";

        internal Task<File> GetFolder(string folderId)
        {
            return BoxAPI.GetJson<File>(FoldersURL + "/" + folderId + "?" + BoxAPI.Fields, "GET", null, BoxAPI.FileSerializer, this);
        }

        internal Task<File> RenameFolder(string folderId, string name)
        {
            return BoxAPI.GetJson<File>(FoldersURL + "/" + folderId + "?" + BoxAPI.Fields, "PUT", "{\"name\":\"" + BoxAPI.EscapeJson(name) + "\"}", BoxAPI.FileSerializer, this);
        }

        /// <summary>
        /// Moves the folder into parentFolderId, under a new name when name is given.
        /// </summary>
        internal Task<File> MoveFolder(string folderId, string name, string parentFolderId)
        {
            return BoxAPI.GetJson<File>(FoldersURL + "/" + folderId + "?" + BoxAPI.Fields, "PUT", BoxAPI.ParentBody(name, parentFolderId), BoxAPI.FileSerializer, this);
        }

        internal Task<File> CopyFolder(string folderId, string name, string parentFolderId)
        {
            return BoxAPI.GetJson<File>(FoldersURL + "/" + folderId + "/copy?" + BoxAPI.Fields, "POST", BoxAPI.ParentBody(name, parentFolderId), BoxAPI.FileSerializer, this);
        }

        /// <summary>
        /// Moves the folder to the trash; without recursive Box refuses a folder that has items.
        /// </summary>
        internal Task DeleteFolder(string folderId, bool recursive, CancellationToken cancellationToken)
        {
            return BoxAPI.Delete(FoldersURL + "/" + folderId + "?recursive=" + (recursive ? "true" : "false"), this, cancellationToken);
        }

        /// <summary>
        /// Brings a trashed folder back.
        /// </summary>
        internal Task<File> RestoreFolder(string folderId)
        {
            return BoxAPI.GetJson<File>(FoldersURL + "/" + folderId + "?" + BoxAPI.Fields, "POST", "{}", BoxAPI.FileSerializer, this);
        }

        internal Task<Uri> GetFolderSharedLink(string folderId)
        {
            return BoxAPI.SharedLink(FoldersURL + "/" + folderId, this);
        }

        /// <summary>
        /// Deletes a trashed folder for good.
        /// </summary>
        internal Task TrashFolder(string folderId)
        {
            return BoxAPI.TrashFolder(folderId, this);
        }

        /// <summary>
        /// The folder's items, all pages.
        /// </summary>
        internal Task<FileCollection> ListFolder(string folderId, CancellationToken cancellationToken)
        {
            return BoxAPI.GetAllPages(FoldersURL + "/" + folderId + "/items?" + BoxAPI.Fields, this, cancellationToken);
        }

        internal Task<File> CreateFolder(string name, string parentFolderId, CancellationToken cancellationToken)
        {
            return BoxAPI.GetJson<File>(FoldersURL + "?" + BoxAPI.Fields, "POST", BoxAPI.ParentBody(name, parentFolderId), BoxAPI.FileSerializer, this, cancellationToken);
        }

        internal Task<File> CreateFile(string name, string parentFolderId, long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken)
        {
            return BoxAPI.CreateFile(name, parentFolderId, length, writeAction, this, cancellationToken);
        }
    }
}
