/*
 * Downloads a file over HTTP into a local folder, resuming from whatever bytes an earlier attempt
 * left on disk, and reports progress through static events. DownloadApkAsyn opens or creates the
 * local file, asks the server for the full size with GetApkSize, then starts an asynchronous
 * request for the missing bytes. RespCallback starts the first read and a repeating watchdog, and
 * ReadCallBack appends each chunk and chains the next read until the stream ends. The file stream,
 * byte counters and wait handle are fields of the one shared instance, so they hold the state of a
 * single download at a time.
 */
using UnityEngine;
using System;
using System.Net;
using System.IO;
using System.Threading;

/// <summary>
/// Carries one download's request, response, response stream and read buffer from DownloadApkAsyn
/// through RespCallback into every ReadCallBack as the async state object.
/// </summary>
public class RequestState
{
    /// <summary>
    /// Each read asks for at most 2048 bytes, so each DownloadCurSize report is at most that far
    /// past the previous one.
    /// </summary>
    public const int m_buffetSize = 1024 * 2;
    public byte[] m_buffer; 
    public HttpWebRequest m_request;
    public HttpWebResponse m_response;
    public Stream m_streamResponse;

    public RequestState()
    {
        m_buffer = new byte[m_buffetSize];
        m_request = null;
        m_streamResponse = null;
    }
}

public class HttpDownloadHelper
{
    public delegate void NotifyFailed(string error);
    /// <summary>
    /// Raised with a short code string on any failure; when raised from the response, read or
    /// timeout callbacks, handlers may run on a thread-pool thread.
    /// </summary>
    public static event NotifyFailed DownloadFailedEvent;

    public static event Action DownloadSuccessEvent;

    public delegate void NotifySize(long size);
    /// <summary>
    /// Raised once per download with the length from GetApkSize, which is 0 if that lookup failed.
    /// </summary>
    public static event NotifySize DownloadPackageTotalSize;
    /// <summary>
    /// Raised first with the resumed length already on disk, then after every written chunk.
    /// </summary>
    public static event NotifySize DownloadCurSize;

    private static HttpDownloadHelper instance = null;

    public static HttpDownloadHelper Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HttpDownloadHelper();
            }

            return instance;
        }
    }

    /// <summary>
    /// Longest gap allowed between two received chunks before TimeoutCallback reports failure.
    /// </summary>
    private const int DefaultTimeout = 60000; // 1 minute timeout  

    /// <summary>
    /// Set after each non-empty read; because the registration in RespCallback is not one-shot,
    /// each signal restarts the timeout wait.
    /// </summary>
    private AutoResetEvent autoResetEvent = new AutoResetEvent(false);
    private RegisteredWaitHandle waitHandle;

    private FileStream fs = null;
    private System.Int64 totalSize = 0;
    /// <summary>
    /// Bytes in the local file, and also the offset where the next chunk is written.
    /// </summary>
    private System.Int64 curSize = 0;

    private string errorDesp = string.Empty;
    private string fileFullName = string.Empty;

    /// <summary>  
    /// 线程请求http  
    /// </summary>  
    /// <param name="apkPath">http完整的url</param>  
    /// <param name="fileCache">存储的目录</param>  
    public void DownloadApkAsyn(string apkPath, string fileCache) 
    {
        Logger.Log("HttpDownloadHelper DownloadApkAsyn Thread Start");
        Logger.Log("HttpDownloadHelper CYBERPATH:" + apkPath);
        long downloadSize = 0;
        // Takes everything after the last slash as the local name, e.g. ".../pkg/game.apk" gives
        // "game.apk"; fileCache is joined by plain concatenation, so it must end in a separator.
        string filename = apkPath.Substring(apkPath.LastIndexOf("/") + 1);
        Logger.Log("HttpDownloadHelper FILENAME:" + filename);

        fileFullName = fileCache + filename;
        Logger.Log("HttpDownloadHelper FULLNAME:" + fileFullName);

        RequestState state = new RequestState();
        try
        {
            if (Directory.Exists(fileCache) == false)
            {
                Directory.CreateDirectory(fileCache);
            }

            if (File.Exists(fileFullName))
            {
                // An existing file counts as a partial download: its length becomes the resume
                // offset, and since OpenWrite starts at position 0, seeking by that length from
                // the current position lands at the end.
                fs = File.OpenWrite(fileFullName);
                downloadSize = fs.Length;
                fs.Seek(downloadSize, SeekOrigin.Current);
            }
            else
            {
                fs = new FileStream(fileFullName, FileMode.Create);
                downloadSize = 0;   
            }
        }
        catch (Exception ex)
        {
            if (fs != null)
            {
                fs.Close();
            }

            fs = null;

            Logger.Log("HttpDownloadHelper E:" + ex.ToString());
            errorDesp = "（0xFDFD）";

            if (DownloadFailedEvent != null)
            {
                DownloadFailedEvent(errorDesp);
            }
            
            return;
        }

        // Reports the resumed length before the remote size is known.
        curSize = downloadSize;

        if (DownloadCurSize != null)
        {
            DownloadCurSize(curSize);
        }

        //获取新文件大小  
        totalSize = GetApkSize(apkPath);

        if (DownloadPackageTotalSize != null)
        {
            DownloadPackageTotalSize(totalSize);
        }

        try
        {
            HttpWebRequest hwreqeust = WebRequest.Create(apkPath) as HttpWebRequest;

            // Chooses from the two sizes: a shorter local file resumes with a Range header (300 of
            // 1000 bytes requests from byte 300); equal nonzero sizes mean the file is already
            // complete; a longer local file, which includes any file when totalSize is 0 or -1 for
            // an unknown length, is emptied and fetched again; only both being 0 falls through to
            // failure.
            if ((downloadSize >= 0) && (downloadSize < totalSize))
            {
                //断点续传核心，设置本地文件流的起始位置  
                hwreqeust.AddRange((int)downloadSize);
            }
            else if (downloadSize == totalSize && totalSize != 0)
            {
                if (DownloadSuccessEvent != null)
                {
                    DownloadSuccessEvent();
                }

                return;
            }
            else if (downloadSize > totalSize)
            {
                // The request built above has no range here, so the whole body is written from
                // offset 0 of the emptied file.
                fs.Close();
                fs = new FileStream(fileFullName, FileMode.Create);

                downloadSize = 0;
                curSize = 0;
            }
            else
            {
                if (fs != null)
                {
                    fs.Close();
                }

                errorDesp = "（0xFDF0）";

                if (DownloadFailedEvent != null)
                {
                    DownloadFailedEvent(errorDesp);
                }

                return;
            }

            // The request travels in the state object so RespCallback can finish it;
            // BeginGetResponse returns at once and the rest of the download runs in callbacks.
            state.m_request = hwreqeust;

            Logger.Log("HttpDownloadHelper BeginGetResponse Start");
            hwreqeust.BeginGetResponse(new AsyncCallback(RespCallback), state);
            Logger.Log("HttpDownloadHelper BeginGetResponse End");
        }
        catch (Exception ex)
        {
            if (fs != null)
            {
                fs.Close();
            }

            Logger.Log("HttpDownloadHelper E:" + ex.ToString());
            errorDesp = "（0xFDFE）";

            if (DownloadFailedEvent != null)
            {
                DownloadFailedEvent(errorDesp);
            }
        }
    }

    /// <summary>
    /// Registers the watchdog before issuing the first read, so a server that never sends body data
    /// still times out.
    /// </summary>
    private void RespCallback(IAsyncResult result)
    {
        Logger.Log("HttpDownloadHelper RespCallback 0");

        RequestState state = null;

        try
        {
            state = (RequestState)result.AsyncState;

            HttpWebRequest hwreqeust = state.m_request;

            Logger.Log("HttpDownloadHelper RespCallback EndGetResponse");
            state.m_response = hwreqeust.EndGetResponse(result) as HttpWebResponse;

            Stream responseStream = state.m_response.GetResponseStream();

            state.m_streamResponse = responseStream;

            // Not one-shot: TimeoutCallback runs whenever DefaultTimeout passes without
            // autoResetEvent being set, and also after each Set with timeout false, until
            // unregistered.
            waitHandle = ThreadPool.RegisterWaitForSingleObject(autoResetEvent, new WaitOrTimerCallback(TimeoutCallback), state, DefaultTimeout, false);

            //异步方式将远程服务器的数据读取到本地文件流  
            responseStream.BeginRead(state.m_buffer, 0, RequestState.m_buffetSize, new AsyncCallback(ReadCallBack), state);
        }
        catch (Exception ex)
        {
            if (state.m_response != null)
            {
                state.m_response.Close();
            }

            if (state.m_streamResponse != null)
            {
                state.m_streamResponse.Close();
            }

            if (fs != null)
            {
                fs.Close();
            }

            if (waitHandle != null)
            {
                waitHandle.Unregister(autoResetEvent);
            }

            Logger.Log("HttpDownloadHelper E:" + ex.ToString());
            errorDesp = "（0xFDFA）";

            if (DownloadFailedEvent != null)
            {
                DownloadFailedEvent(errorDesp);
            }
        }
    }

    /// <summary>
    /// A non-empty chunk is written and the next read is chained; a zero-length read means the body
    /// ended and leads to the final size check.
    /// </summary>
    private void ReadCallBack(IAsyncResult result)
    {
        Logger.Log("HttpDownloadHelper ReadCallBack");

        RequestState state = null;

        try 
        {
            state = (RequestState)result.AsyncState;

            Stream responseStream = state.m_streamResponse;


            //读取到的流的大小  
            int readSize = responseStream.EndRead(result);
            
            Logger.Log("HttpDownloadHelper read size =" + readSize);

            if (readSize > 0)
            {
                // Restarting the watchdog here means only a stall between chunks counts as a
                // timeout.
                autoResetEvent.Set();

                //将流写入文件  
                fs.Seek(curSize, SeekOrigin.Begin);
                // Writing at curSize keeps the file in step with the counter, which is then read
                // back from the file length, e.g. a full 2048-byte read at offset 2048 makes
                // curSize 4096.
                fs.Write(state.m_buffer, 0, readSize);
                fs.Flush();
                curSize = fs.Length;

                if (DownloadCurSize != null)
                {
                    DownloadCurSize(curSize);
                }

                //继续读取远程服务器  
                responseStream.BeginRead(state.m_buffer, 0, RequestState.m_buffetSize, new AsyncCallback(ReadCallBack), state);
            }
            else
            {
                //关闭流  
                if (fs != null)
                {
                    fs.Close();
                }
                if (state.m_response != null)
                {
                    state.m_response.Close();
                }
                if (state.m_streamResponse != null)
                {
                    state.m_streamResponse.Close();
                }

                // Stops the watchdog so no timeout can be reported after the stream has ended.
                waitHandle.Unregister(autoResetEvent);

                // Reopens the file only to confirm it exists and is non-empty before judging the
                // result.
                if (File.Exists(fileFullName))
                {
                    fs = File.OpenWrite(fileFullName);
                    if (fs.Length <= 0)
                    {
                        if (fs != null)
                        {
                            fs.Close();
                        }

                        DownloadFailedEvent("（0xFDFF）");
                        return;
                    }
                }
                else
                {
                    DownloadFailedEvent("（0xFDFF）");
                    return;
                }

                if (fs != null)
                {
                    fs.Close();
                }

                // Success needs the bytes on disk to match the server's length exactly; a stream
                // that ended early or ran long is reported as a failure, and the file stays on
                // disk for the next resume.
                if (curSize == totalSize && totalSize != 0)
                {
                    if (DownloadSuccessEvent != null)
                    {
                        DownloadSuccessEvent();
                    }
                }
                else
                {
                    errorDesp = "（0xFDFF）";

                    if (DownloadFailedEvent != null)
                    {
                        DownloadFailedEvent(errorDesp);
                    }
                }
            }
        }
        catch (Exception ex)
        {

            if (fs != null)
            {
                fs.Close();
            }
            if (state.m_response != null)
            {
                state.m_response.Close();
            }
            if (state.m_streamResponse != null)
            {
                state.m_streamResponse.Close();
            }

            waitHandle.Unregister(autoResetEvent);

            Logger.Log("HttpDownloadHelper E:" + ex.ToString());
            errorDesp = "（0xFDFB）";

            if (DownloadFailedEvent != null)
            {
                DownloadFailedEvent(errorDesp);
            }
        }
    }

    /// <summary>
    /// With timeout false the wait was woken by a chunk and nothing happens; with timeout true no
    /// chunk came within DefaultTimeout, so the response is closed and the watchdog stopped before
    /// failure is reported.
    /// </summary>
    private void TimeoutCallback(object state, bool timeout)  
    {  
        if (timeout)  
        {  
            RequestState reqState = state as RequestState;  
            if (reqState != null && reqState.m_response != null)  
            {  
                reqState.m_response.Close();
            }

            waitHandle.Unregister(autoResetEvent); 

            if (DownloadFailedEvent != null)  
	        {  
                DownloadFailedEvent("（超时了）");
	        }  
        }  
    }

    // 获取长度
    private System.Int64 GetApkSize(string url)
    {
        // Makes a separate blocking request and returns its Content-Length: 0 when the request
        // throws, -1 when the server sends no length.
        System.Int64 size = 0;
        HttpWebRequest http = null;
        HttpWebResponse response = null;

        try
        {
            http = WebRequest.Create(url) as HttpWebRequest;
            // A range from byte 0 asks for the whole body, so even a partial-content reply reports
            // the full size.
            http.AddRange(0);
            response = http.GetResponse() as HttpWebResponse;
            size = response.ContentLength;
        }
        catch (Exception)
        {
            size = 0;
        }
        finally
        {
            if (response != null)
            {
                response.Close();
            }
            if (http != null)
            {
                // The request is aborted after only the headers were needed.
                http.Abort();
            }
            http = null;
            response = null;
        }

        return size;
    }


}
