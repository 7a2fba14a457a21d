using System;
using System.Diagnostics;
using System.IO;
using System.Net;

/// <summary>
/// Downloads URLDownload to LocalFilePath for the download progress dialogs of the three DIPUS
/// programs (034, 007, 013 compile this one file). It has no namespace: DStatus and
/// UpdateDelegate are each program's own, found through the project's global using.
/// Start runs on the calling thread and returns once the download has ended, after the last
/// status (complete, notConnect, failed or aborted) has been sent to _updateStatusEvent;
/// Abort may be called from another thread.
/// </summary>
internal class DotNetFileDownloader
{
    private const int BufferSize = 64 * 1024;

    private volatile bool _abort;

    private volatile WebRequest _request;

    public UpdateDelegate _updateStatusEvent;

    public string URLDownload { get; set; }

    public string LocalFilePath { get; set; }

    public void Start()
    {
        _abort = false;
        long fullSize = -1;
        long currentBytes = 0;
        Stopwatch watch = Stopwatch.StartNew();
        SendStatus(string.Empty, DStatus.connecting, fullSize, currentBytes, TimeSpan.Zero);
        try
        {
            _request = WebRequest.Create(URLDownload);
            using (WebResponse response = _request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = new FileStream(LocalFilePath, FileMode.Create, FileAccess.Write))
            {
                fullSize = response.ContentLength;
                SendStatus(string.Empty, DStatus.connected, fullSize, currentBytes, TimeSpan.Zero);
                byte[] buffer = new byte[BufferSize];
                int read;
                while (!_abort && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    currentBytes += read;
                    if (fullSize > 0)
                    {
                        double bytesPerTick = currentBytes / (double)Math.Max(1, watch.Elapsed.Ticks);
                        SendStatus(string.Empty, DStatus.downloading, fullSize, currentBytes, TimeSpan.FromTicks((long)((fullSize - currentBytes) / bytesPerTick)));
                    }
                }
            }
        }
        catch (WebException ex)
        {
            if (!_abort)
            {
                DeletePartialFile();
                // No response at all means the server was not reached.
                SendStatus(ex.Message, ex.Response == null && ex.Status != WebExceptionStatus.RequestCanceled ? DStatus.notConnect : DStatus.failed, fullSize, currentBytes, TimeSpan.Zero);
                return;
            }
        }
        catch (Exception ex)
        {
            if (!_abort)
            {
                DeletePartialFile();
                SendStatus(ex.Message, DStatus.failed, fullSize, currentBytes, TimeSpan.Zero);
                return;
            }
        }

        if (_abort)
        {
            DeletePartialFile();
            SendStatus(string.Empty, DStatus.aborted, fullSize, currentBytes, TimeSpan.Zero);
            return;
        }

        if (fullSize > 0 && currentBytes != fullSize)
        {
            DeletePartialFile();
            SendStatus(string.Empty, DStatus.failed, fullSize, currentBytes, TimeSpan.Zero);
            return;
        }

        SendStatus(string.Empty, DStatus.complete, currentBytes, currentBytes, TimeSpan.Zero);
    }

    public void Abort()
    {
        _abort = true;
        _request?.Abort();
    }

    private void SendStatus(string message, DStatus status, long fullSize, long currentBytes, TimeSpan estimatedTimeLeft)
    {
        _updateStatusEvent?.Invoke(message, status, fullSize, currentBytes, estimatedTimeLeft);
    }

    private void DeletePartialFile()
    {
        try
        {
            if (File.Exists(LocalFilePath))
            {
                File.Delete(LocalFilePath);
            }
        }
        catch (IOException)
        {
        }
    }
}
