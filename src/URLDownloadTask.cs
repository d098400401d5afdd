using System;
using System.ComponentModel;
using System.Net;

/// <summary>
/// One file download for URLVideoManager: fetches url + fileName into the cache or documents
/// folder and reports its progress and outcome.
/// </summary>
public class URLDownloadTask
{
    protected const float _bytesPerMb = 1024.0f * 1024.0f;

    protected string _url;
    protected string _fileName;
    protected string _localPath;
    protected bool _trackCompletion;
    protected bool _hasStarted;
    protected bool _isDownloadComplete;
    protected bool _wasCancelled;
    protected int _progress;
    protected float _mbReceived;
    protected float _totalSizeInMb;

    protected AsyncCompletedEventHandler _onComplete;
    protected WebClient _client;

    /* INITIALIZATION METHODS =================================>> */

    public URLDownloadTask(string url, string fileName, bool trackCompletion, bool toCache, URLVideoManager manager, AsyncCompletedEventHandler onComplete)
    {
        _url = url;
        _fileName = fileName;
        _trackCompletion = trackCompletion;
        _onComplete = onComplete;

        // Stored with '%' written as 'X', the name URLVideoManager.checkFileExistsAndComplete
        // looks for.
        _localPath = (toCache ? URLVideoManager.cachePath : URLVideoManager.documentsPath) + fileName.Replace("%", "X");
    }

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public void startDownload()
    {
        _hasStarted = true;

        // The client's events are raised through the SynchronizationContext current here, so
        // they arrive on the engine's loop.
        _client = new WebClient();
        _client.DownloadProgressChanged += _onDownloadProgressChanged;
        _client.DownloadFileCompleted += _onDownloadFileCompleted;
        _client.DownloadFileAsync(new Uri(_url + _fileName), _localPath);
    }

    public void stopDownload()
    {
        if (_hasStarted)
        {
            _client.CancelAsync();
        }
        else
        {
            _wasCancelled = true;
        }
    }

    public string fileName
    {
        get { return _fileName; }
    }

    public string localPath
    {
        get { return _localPath; }
    }

    public bool trackCompletion
    {
        get { return _trackCompletion; }
    }

    public bool hasStarted
    {
        get { return _hasStarted; }
    }

    public bool isDownloadComplete
    {
        get { return _isDownloadComplete; }
    }

    public bool wasCancelled
    {
        get { return _wasCancelled; }
    }

    public int progress
    {
        get { return _progress; }
    }

    public float mbReceived
    {
        get { return _mbReceived; }
    }

    public float totalSizeInMb
    {
        get { return _totalSizeInMb; }
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    protected void _onDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
    {
        _progress = e.ProgressPercentage;
        _mbReceived = e.BytesReceived / _bytesPerMb;
        _totalSizeInMb = e.TotalBytesToReceive / _bytesPerMb;
    }

    protected void _onDownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
    {
        // A failed download counts as cancelled, so the manager deletes the partial file.
        if (e.Cancelled || e.Error != null)
        {
            _wasCancelled = true;
        }
        else
        {
            _isDownloadComplete = true;
        }

        _onComplete(this, e);
    }
}
