/*
 * Wraps SSH.NET SFTP operations as tasks that are settled through task completion sources: login,
 * stat, listing, folder and file creation, rename, delete, recursive removal, copy, upload and
 * download. Every operation except Login first waits for the connected client from SFTPService. It
 * then runs the blocking SSH.NET call inside that continuation and settles its completion source
 * with a result, a cancellation or an exception. Most failures go through HandleException, which
 * turns SSH.NET, socket and IO errors into the Cloud* exception types. RemoveDirectory and Upload
 * are built on ListDetails, DeleteFile and CreateFile, so those calls nest inside one another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using SecureStringOperations;
using Renci.SshNet;
using Renci.SshNet.Common;
using Renci.SshNet.Sftp;

namespace CloudStorageService.SFTP
{
    /// <summary>
    /// Holds no state of its own. Each method gets its connection from the SFTPService passed in.
    /// </summary>
    internal static class SFTPAPI
    {
        /// <summary>
        /// 登录SFTP并创建链接
        /// </summary>
        public static Task<SftpClient> Login(string ftpSite, string username, MelveRix password, int port, ProxyTypes proxyType, string proxyHost, int proxyPort, string proxyUserName, MelveRix proxyPassword)
        {
            // The returned task follows tcs, which is set from the background task below. The
            // caller's task therefore finishes only once Connect has succeeded or failed.
            return Task<SftpClient>.Factory.StartNewTCS(tcs =>
            {
                // A missing proxy password becomes an empty SecureString, so FromBase64 still has
                // a value to decode.
                MelveRix front = proxyPassword ?? new MelveRix(new SecureString());

                // Both authentication methods go to the same connection, so the client can log in
                // with either the password or a key file named "rsa.key", looked up relative to
                // the process working directory. Passwords arrive Base64-encoded inside
                // MelveRix and are decoded to plain strings here.
                ConnectionInfo info = new ConnectionInfo(ftpSite, port, username, proxyType, proxyHost, proxyPort, proxyUserName, front.FromBase64().ToString(),
                    new PasswordAuthenticationMethod(username, password.FromBase64().ToString()),
                    new PrivateKeyAuthenticationMethod(username, File.Exists("rsa.key") ? new[] { new PrivateKeyFile("rsa.key") } : new PrivateKeyFile[0]));

                // The client is only built here. No network traffic happens until Connect.
                SftpClient sftpClient = new SftpClient(info);

                // Connect blocks, so it runs on a separate task. On success the connected client
                // becomes the login result.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        sftpClient.Connect();
                        tcs.TrySetResult(sftpClient);
                    }
                    catch (Exception e)
                    {
                        // For example, rejected credentials surface as SshAuthenticationException
                        // and reach the caller as CloudUnauthorizedAccessException.
                        HandleException(tcs, e);
                    }
                });
            });
        }

        /// <summary>
        /// 获取文件/文件夹的属性
        /// </summary>
        public static Task<SFTPFileInfo> LoadOne(string fileId, SFTPService service)
        {
            return Task<SFTPFileInfo>.Factory.StartNewTCS(tcs =>
            {
                // The trailing HandleException also covers failures in obtaining the client
                // itself, so both paths produce the same Cloud* exceptions.
                service.GetSftpClient().ContinueWithExceptionHandlerTCS(tcs, sftpClient =>
                {
                    try
                    {
                        // Get reads the attributes of a file or folder path. A missing path raises
                        // SftpPathNotFoundException, which is mapped to
                        // CloudFileNotFoundException.
                        SftpFile file = sftpClient.Get(fileId);
                        tcs.TrySetResult(new SFTPFileInfo(file));
                    }
                    catch (Exception e)
                    {
                        HandleException(tcs, e);
                    }
                }, HandleException);
            });
        }

        /// <summary>
        /// Lists the direct children of one folder, not recursively. The cancellation token is
        /// checked only once, before the listing request.
        /// </summary>
        public static Task<SFTPFileInfo[]> ListDetails(string folderId, SFTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<SFTPFileInfo[]>.Factory.StartNewTCS(tcs =>
            {
                service.GetSftpClient().ContinueWithExceptionHandlerTCS(tcs, sftpClient =>
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled();
                    }

                    try
                    {
                        IEnumerable<SftpFile> SFTPclient = sftpClient.ListDirectory(folderId);
                        var files = SFTPclient;
                        List<SFTPFileInfo> results = new List<SFTPFileInfo>();

                        foreach (var item in files)
                        {
                            // Skipping the self and parent entries keeps callers such as
                            // RemoveDirectory from recursing into the folder itself or into its
                            // parent.
                            if (item.Name  != "." && item.Name != ".." )
                            {
                                // Only regular files and directories are reported. The library
                                // counts a symbolic link as a regular file too, so links are
                                // listed as files.
                                if (item.IsRegularFile || item.IsDirectory)
                                {
                                    results.Add(new SFTPFileInfo(item));
                                }
                               
                            }
                            
                        }

                        // An empty folder gives an empty array, not null. RemoveDirectory uses its
                        // count to decide whether there is anything to wait for.
                        tcs.TrySetResult(results.ToArray());
                    }
                    catch (Exception e)
                    {
                        HandleException(tcs, e);
                    }
                }, HandleException);
            });
        }

        public static Task Createfolder(string folderId, SFTPService service)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                service.GetSftpClient().ContinueWithExceptionHandlerTCS(tcs,sftpClient =>
                {
                    try
                    {
                        sftpClient.CreateDirectory(folderId);
                        tcs.TrySetResult();
                    }
                    catch (Exception e)
                    {
                        HandleException(tcs, e);
                    }
                }, HandleException);
            });
        }

        public static Task Rename(string oldname,string newName, SFTPService service)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                service.GetSftpClient().ContinueWithExceptionHandlerTCS(tcs, sftpClient =>
                {
                    try
                    {
                        // Both arguments are full remote paths, and the server carries out the
                        // rename in one request.
                        sftpClient.RenameFile(oldname, newName);
                        tcs.TrySetResult();
                    }
                    catch (Exception e)
                    {
                        HandleException(tcs, e);
                    }
                }, HandleException);
            });
        }

        public static Task DeleteFile(string fileId, SFTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                service.GetSftpClient().ContinueWithExceptionHandlerTCS(tcs, sftpClient =>
                {
                    try
                    {
                        sftpClient.Delete(fileId);
                        tcs.TrySetResult();
                    }
                    catch (Exception e)
                    {
                        HandleException(tcs, e);
                    }
                }, HandleException);
            });
        }

        /// <summary>
        /// Cancellation is checked before any client access, so a cancelled child removal touches
        /// nothing on the server.
        /// </summary>
        public static Task RemoveDirectory(string folderId, SFTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    tcs.TrySetCanceled();
                    return;
                }
                service.GetSftpClient().ContinueWithExceptionHandlerTCS(tcs, sftpClient =>
               {
                   // Directory removal is recursive: the folder's children are listed first, files
                   // are deleted and subfolders removed in parallel, and the folder itself is
                   // deleted only after all of them complete. Links go first, each removed as
                   // itself: a delete by its path would remove the file it points to instead.
                   foreach (var link in sftpClient.ListDirectory(folderId))
                       if (link.IsSymbolicLink)
                           link.Delete();
                   // The listing itself runs without a token. Cancellation is passed only to the
                   // child deletions and removals.
                   SFTPAPI.ListDetails(folderId, service, default(CancellationToken)).ContinueWithTCS(tcs, detailsList =>
                   {
                       var taskList = new List<Task>();
                       foreach (var item in detailsList)
                       {
                           if (!item.IsDir)
                           {
                               // Child paths are built by joining with "/". For example, folder
                               // "/data/logs" and item "a.txt" give "/data/logs/a.txt".
                               taskList.Add(SFTPAPI.DeleteFile(folderId + "/" + item.Name, service, cancellationToken));
                           }
                           else
                           {
                               taskList.Add(SFTPAPI.RemoveDirectory(folderId + "/" + item.Name, service, cancellationToken));
                           }
                       }

                       // With no children there is nothing to wait for, so the folder is deleted
                       // at once.
                       if (taskList.Count == 0)
                       {
                           sftpClient.Delete(folderId);
                           tcs.TrySetResult();
                       }
                       else
                       {                          
                           // The folder is deleted only after every child task has completed,
                           // because SFTP removes a directory only when it is empty.
                           Task.Factory.ContinueWhenAllTCSTask(taskList.ToArray(), tcs,
                               tasks =>
                               {
                                   if (cancellationToken.IsCancellationRequested)
                                   {
                                       tcs.TrySetCanceled();
                                   }
                                   sftpClient.Delete(folderId);
                                   tcs.TrySetResult();
                               });
                       }
                   });
               }, HandleException);
            });
        }

        public static Task CreateFile(string fileId, SFTPService service)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                service.GetSftpClient().ContinueWithExceptionHandlerTCS(tcs, sftpClient =>
                {
                    try
                    {
                        // Writing empty text creates the file, or truncates an existing one, to
                        // zero length.
                        sftpClient.WriteAllText(fileId,"");
                        tcs.TrySetResult();
                    }
                    catch (Exception e)
                    {
                        HandleException(tcs, e);
                    }
                }, HandleException);
            });
        }

        public static Task CopyFile(string fileId, string destFileId, SFTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // Errors raised while opening the streams go through ContinueWithTCS, not through
                // the HandleException mapping used elsewhere.
                service.GetSftpClient().ContinueWithTCS(tcs, sftpClient =>
                {
                    Stream sourceStream = sftpClient.OpenRead(fileId);
                    // The copy is made through the client: bytes are read from one remote handle
                    // and written to another, so the data travels to this process and back.
                    Stream destStream = sftpClient.Create(destFileId);
                    // The copier from Utils writes into destStream. It is given a no-op progress
                    // callback and a length of -1L, then started at offset 0 with the source
                    // stream.
                    Utils.DownloadAction(destStream, cancellationToken, x => { }, -1L).Invoke(0, sourceStream).ContinueWithTCSTask(tcs, task =>
                    {
                        // Both handles are closed before the status is examined, so they are
                        // released on success, cancellation and failure alike.
                        sourceStream.Dispose();
                        destStream.Dispose();
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                tcs.TrySetResult();
                                break;
                            case TaskStatus.Canceled:
                                // The partial destination is removed. This delete is not awaited,
                                // so the cancellation is reported without waiting for it.
                                SFTPAPI.DeleteFile(destFileId, service);
                                tcs.SetCanceled();
                                break;
                            case TaskStatus.Faulted:
                                HandleException(tcs, task.Exception);
                                break;
                            // The continuation runs only after the copy task has finished, so only
                            // the three final statuses are expected here.
                            default: throw new InvalidOperationException("Task not completed");
                        }
                    });
                });

            });
        }

        public static Task Upload(string fileId, long length, Func<long, Stream, Task> streamAction, SFTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                service.GetSftpClient().ContinueWithExceptionHandlerTCS(tcs, sftpClient =>
                {
                    // The file is created or truncated first because it is opened for writing
                    // afterwards. Without truncation, shorter new content would leave the old
                    // trailing bytes in place.
                    SFTPAPI.CreateFile(fileId, service).ContinueWithExceptionHandlerTCS(tcs, () =>
                    {

                        Stream remoteStream = sftpClient.OpenWrite(fileId);
                        // streamAction receives the declared length and the remote stream and
                        // writes the upload into it. The stream is closed whatever the outcome.
                        streamAction.Invoke(length, remoteStream).ContinueWithTCSTask(tcs, task =>
                        {
                            remoteStream.Dispose();

                            switch (task.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    tcs.TrySetResult();
                                    break;
                                case TaskStatus.Canceled:
                                    tcs.SetCanceled();
                                    break;
                                case TaskStatus.Faulted:
                                    HandleException(tcs, task.Exception);
                                    break;
                                default: throw new InvalidOperationException("Task not completed");
                            }
                        });
                    }, HandleException);
                }, HandleException);
            });
        }

        public static Task Download(string fileId, long rangeOffset, long rangeSize, Func<long, Stream, Task> streamAction, SFTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                service.GetSftpClient().ContinueWithExceptionHandlerTCS(tcs, sftpClient =>
                {
                    // The remote file is opened for reading only. The requested range is applied
                    // through its length and position.
                    SftpFileStream remoteStream = sftpClient.OpenRead(fileId);

                    // A size of -1 means read to the end of the file. For example, a length of
                    // 1000 with offset 200 gives 800 bytes.
                    if (rangeSize == -1)
                        rangeSize = remoteStream.Length - rangeOffset;

                    // The stream is positioned before streamAction runs, so the consumer reads
                    // from the start of the range.
                    remoteStream.SetPosition(rangeOffset);

                    // streamAction receives the number of bytes to transfer and is expected to
                    // read no more than that from the positioned stream.
                    streamAction.Invoke(rangeSize, remoteStream).ContinueWithTCSTask(tcs, task =>
                    {
                        remoteStream.Dispose();

                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                tcs.TrySetResult();
                                break;
                            case TaskStatus.Canceled:
                                tcs.SetCanceled();
                                break;
                            case TaskStatus.Faulted:
                                HandleException(tcs, task.Exception);
                                break;
                            default: throw new InvalidOperationException("Task not completed");
                        }
                    });
                }, HandleException);
            });
        }

        /// <summary>
        /// Translates one exception into a Cloud* exception and sets it on tcs. Because a
        /// completion source can be settled only once, the first TrySetException that runs decides
        /// the result.
        /// </summary>
        private static void HandleException<T>(TaskCompletionSource<T> tcs, Exception exception)
        {
            // Only the first inner exception is kept, so errors from nested tasks are mapped by
            // their real type.
            if (exception is AggregateException aggregateException)
                exception = aggregateException.InnerException;

            // Already translated exceptions pass through unchanged. This matters when nested
            // calls, such as DeleteFile inside RemoveDirectory, report errors that were mapped
            // earlier.
            if (exception is CloudConnectFailureException || exception is CloudUnauthorizedAccessException || exception is CloudAccessDeniedException || exception is CloudFileNotFoundException || exception is CloudUnknownException)
            {
                tcs.TrySetException(exception);
                return;
            }
            if (exception is InvalidOperationException)
            {
                tcs.TrySetException(new CloudUnknownException(exception.Message, exception));
                return;
            }
            // Network-level failures, such as an unreachable host, count as connection failures.
            if (exception is SocketException)
            {
                tcs.TrySetException(new CloudConnectFailureException(exception));
                return;
            }
            // The specific SSH.NET exceptions are tested before the general SshException branch,
            // so the more precise mapping is chosen.
            if (exception is SshConnectionException)
            {
                tcs.TrySetException(new CloudConnectFailureException(exception));
            }
            else if (exception is SshAuthenticationException)
            {
                tcs.TrySetException(new CloudUnauthorizedAccessException());
            }
            else if (exception is ProxyException)
            {
                tcs.TrySetException(new CloudConnectFailureException(exception));
            }
            else if (exception is SftpPermissionDeniedException)
            {
                tcs.TrySetException(new CloudAccessDeniedException(exception.Message));
            }
            else if(exception is SftpPathNotFoundException)
            {
                tcs.TrySetException(new CloudFileNotFoundException(exception));
            }
            else if(exception is SshException)
            {
                tcs.TrySetException(new CloudUnknownException(exception.Message,exception));
            }

            // After one of the mapped SSH branches this call does nothing, because tcs is already
            // faulted. It applies only to exceptions that no earlier branch matched.
            tcs.TrySetException(HandleOtherException(exception));
        }

        private static Exception HandleOtherException(Exception exception)
        {
            // IO errors are translated by the shared helper, so file and stream failures match
            // those of other storage services.
            if (exception is IOException ioException)
                return ExceptionHandleHelper.HandleIOException(ioException);

            // Any other exception reaches the caller unchanged.
            return exception;
        }
    }
}
