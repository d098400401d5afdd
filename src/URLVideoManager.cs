/*
 * Downloads and tracks the app's video files. It fetches a JSON manifest, builds VideoData for the
 * watcher list and up to three player videos, and queues thumbnail, video and audio downloads as
 * URLDownloadTask objects. Progress and completion are reported through a URLVideoManagerMediator.
 * webTestComplete either starts the manifest coroutine or, once the initial downloads are done,
 * starts tasks that were queued while waiting. Update averages task progress and LateUpdate
 * removes finished or cancelled tasks, while a URLFileTracker records completed files and is saved
 * through writeToPrefs. The first instance survives scene loads, and any later copy destroys
 * itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.ComponentModel;
using PureMVC.Patterns;
using PureMVC.Interfaces;
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class URLVideoManager : MonoBehaviour
{
    public const string MEDIATOR_NAME = "URLVideoManagerMediator";
    public const int daysBeforeDeleting = 10;
    protected const string _manifestURL = "http://downloads.example/videos/";
    protected const string _manifestFile = "video_manifest_jul19.json";

    public static URLVideoManager instance;
    /// <summary>
    /// Start points both paths at the same persistent data folder, with a trailing slash, so a file
    /// name can be appended directly.
    /// </summary>
    public static string cachePath;
    public static string documentsPath;
    public URLFileTracker fileTracker;

    protected int _version;
    /// <summary>
    /// Integer average of the active tasks' progress values, recomputed each frame while any task
    /// is active.
    /// </summary>
    protected int _progress;
    /// <summary>
    /// Player slots. When the manifest omits player 2 or 3, that slot shares the previous slot's
    /// object.
    /// </summary>
    protected VideoData _player1Data;
    protected VideoData _player2Data;
    protected VideoData _player3Data;
    protected VideoData _currentPlayerData;
    protected string _trailerPath;

    protected List<VideoData> _watcherVideoData;
    protected List<URLDownloadTask> _activeTasks;

    protected URLVideoManagerMediator mediator;
    /// <summary>
    /// Set only when the manifest coroutine finishes waiting for its queued downloads. It decides
    /// whether new document downloads start at once or wait for webTestComplete.
    /// </summary>
    protected bool _initialDownloadsComplete = false;
    /// <summary>
    /// Set when the manifest version is newer than the stored one, which makes already-complete
    /// files download again.
    /// </summary>
    protected bool _forceDownloads = false;
    public List<VideoData> watcherVideoData
    {
        get { return _watcherVideoData; }
    }
    public int progress
    {
        get { return _progress; }
    }

    public static bool checkFileExistsAndComplete(string folder, string fileName)
    {
        // Files are stored with '%' replaced by 'X', so "a%20b.mp4" is looked for on disk as
        // "aX20b.mp4". The tracker is still asked with the original name, and a file counts only
        // if both checks pass.
        string adjustedName = fileName.Replace("%", "X");

        if (File.Exists(folder + adjustedName))
        {
            return instance.fileTracker.checkIfFileComplete(fileName);
        }
        else
        {
            return false;
        }
    }

    private static bool _isInsideFolder(string folder, string fileName)
    {
        // A null name passes this check.
        if (fileName == null)
        {
            return true;
        }
        string basePath = Path.GetFullPath(folder);
        // The trailing separator makes the prefix test exact. Without it, a base of ".../data"
        // would also match ".../data2/file".
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            basePath += Path.DirectorySeparatorChar;
        }
        // GetFullPath resolves ".." segments, so a name like "../other.mp4" lands outside basePath
        // and fails the ordinal prefix test.
        string fullPath = Path.GetFullPath(folder + fileName.Replace("%", "X"));
        return fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }

    public bool isDownloading
    {
        // True while any task, started or not, is still in the list.
        get { return _activeTasks.Count > 0; }
    }

    public int version
    {
        get { return _version; }
        set
        {
            _version = value;
            // Saved immediately so that Start can restore it on the next launch.
            PlayerPrefs.SetInt("videoManifestVersion", _version);
        }
    }

    public int currentPlayer
    {
        get
        {
            // Compares references. Because missing player slots reuse an earlier slot's object,
            // picking player 3 when the manifest has only player1vid reports 1. With no match it
            // also returns 1.
            if (_currentPlayerData == _player1Data)
            {
                return 1;
            }
            else if (_currentPlayerData == _player2Data)
            {
                return 2;
            }
            else if (_currentPlayerData == _player3Data)
            {
                return 3;
            }
            return 1;
        }
    }

    public string trailerPath
    {
        get
        {
            return _trailerPath;
        }
    }

    public bool currentPlayerHasSeparateAudio
    {
        get
        {
            // Throws until one of the player-selection methods has set _currentPlayerData.
            return _currentPlayerData.hasSeparateAudio;
        }
    }

    /* INITIALIZATION METHODS =================================>> */
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            // Only the first instance installs the certificate callback, which applies to every
            // ServicePointManager connection in the process.
            DontDestroyOnLoad(this.gameObject);
            ServicePointManager.ServerCertificateValidationCallback = validateServerCertificate;
        }
        else if (instance != this)
        {
            // A second copy destroys its own GameObject, leaving the first instance in charge.
            Destroy(this.gameObject);
        }
    }

    private void Start()
    {
        mediator = new URLVideoManagerMediator();
        // init registers the mediator and the shared AppProxy. It must run before any of the
        // mediator calls this class makes.
        mediator.init(URLVideoManager.MEDIATOR_NAME, this);

        _activeTasks = new List<URLDownloadTask>();

        fileTracker = new URLFileTracker();

        _initialDownloadsComplete = false;
        _forceDownloads = false;
        // GetInt returns 0 when no version was stored, so on a first launch any manifest version
        // above 0 triggers a full refresh.
        _version = PlayerPrefs.GetInt("videoManifestVersion");
        
        cachePath = Application.persistentDataPath + "/";
        documentsPath = Application.persistentDataPath + "/";
        // The first internet test is requested 0.1 s after Start rather than immediately.
        Invoke("startInitialDownloads", 0.1f);
    }

    /* PUBLIC/GLOBAL METHODS =================================>> */

    private void Update()
    {
        if (_activeTasks.Count > 0)
        {
            // Progress is averaged here, and finished tasks are removed in LateUpdate after all
            // Update calls of the frame.
            _calculateProgress();
        }
    }

    private void LateUpdate()
    {
        if (_activeTasks.Count > 0)
        {
            _cleanCompletedTasks();
        }
    }

    private void OnApplicatoinFocus(bool isPaused)
    {
        if (isPaused && _activeTasks.Count > 0)
        {
            for (int i = 0; i < _activeTasks.Count; i++)
            {
                _activeTasks[i].stopDownload();
            }
        }
    }

    private void OnApplicationQuit()
    {
        // The file tracker is saved on quit and again after each level load.
        fileTracker.writeToPrefs();
    }

    private void OnLevelWasLoaded(int level)
    {
        fileTracker.writeToPrefs();
    }

    public void cancelDownloads()
    {
        for (int i = 0; i < _activeTasks.Count; i++)
        {
            _activeTasks[i].stopDownload();
        }
    }

    public void onPlayer1Selected()
    {
        _currentPlayerData = _player1Data;
        setupVideoForPanoScene();
    }

    public void onPlayer2Selected()
    {
        _currentPlayerData = _player2Data;
        setupVideoForPanoScene();
    }

    public void onPlayer3Selected()
    {
        _currentPlayerData = _player3Data;
        setupVideoForPanoScene();
    }

    protected void setupVideoForPanoScene()
    {
        bool videoReady = false;
        bool audioReady = false;

        // Readiness means the file exists and the tracker marks it complete. Audio is checked only
        // when the player has separate audio, and in that case both files must be ready.
        videoReady = checkFileExistsAndComplete(cachePath, _currentPlayerData.videoFile);
        if (_currentPlayerData.hasSeparateAudio)
        {
            audioReady = checkFileExistsAndComplete(cachePath, _currentPlayerData.audioFile);
        }

        if (_currentPlayerData.hasSeparateAudio)
        {
            mediator.setVideoIsReady(videoReady && audioReady);
            mediator.setTargetAudio(_currentPlayerData.audioFile);
        }
        else
        {
            mediator.setVideoIsReady(videoReady);
        }
        // The target video is set for every player, using formattedName rather than the raw
        // videoFile.
        mediator.setTargetVideo(_currentPlayerData.formattedName());
    }

    public void updateVideoViewDate(string name)
    {
        fileTracker.updateViewedToday(name);
    }

    public void webTestComplete()
    {
        // After the initial downloads, each test result starts every queued task that has not
        // started yet. Before that, a connected result starts the manifest coroutine instead, and
        // nothing happens while offline.
        if (GlobalAppVariables.s_InternetConnected && _initialDownloadsComplete)
        {
            foreach (URLDownloadTask task in _activeTasks)
            {
                if (!task.hasStarted)
                {
                    task.startDownload();
                }
            }
        }
        else if (GlobalAppVariables.s_InternetConnected)
        {
            StartCoroutine(_downloadAndParseManifestFile());
        }
    }
    public bool startDownloadToDocuments(string url, string file, bool forceNewDownload, bool returnCompleteToTracker, out URLDownloadTask task)
    {
        // Returns false with a null task when the name resolves outside the documents folder, or
        // when the file is already complete and no new download was forced.
        if (!_isInsideFolder(documentsPath, file))
        {
            task = null;
            return false;
        }

        if (!forceNewDownload && checkFileExistsAndComplete(documentsPath, file))
        {
            task = null;
            return false;
        }

        task = new URLDownloadTask(url, file, returnCompleteToTracker, false, this, _onDownloadCompleteCallback);

        _activeTasks.Add(task);
        // Reports the new number of active tasks right away.
        mediator.notifyDownloadsOngoing(_activeTasks.Count);
        
        // Before the initial downloads finish, tasks start at once. Afterwards they wait in the
        // list until webTestComplete starts them.
        if (!_initialDownloadsComplete)
        {
            task.startDownload();
        }
        else
        {
            mediator.requestInternetTest();
        }

        return true;
    }

    public URLDownloadTask downloadCurrentPlayerVideo()
    {
        if (!_isInsideFolder(cachePath, _currentPlayerData.videoFile))
        {
            return null;
        }

        // Skips the download when the file is already complete, unless a manifest version change
        // forced downloads.
        if (!_forceDownloads && checkFileExistsAndComplete(cachePath, _currentPlayerData.videoFile))
        {
            return null;
        }

        // The task is not started here. It waits in the list until webTestComplete starts it.
        URLDownloadTask task = new URLDownloadTask(_currentPlayerData.videoLocation, _currentPlayerData.videoFile, true, true, this, _onDownloadCompleteCallback);

        _activeTasks.Add(task);
        mediator.requestInternetTest();
        return task;
    }

    public URLDownloadTask downloadCurrentPlayerAudio()
    {
        if (!_forceDownloads && checkFileExistsAndComplete(cachePath, _currentPlayerData.audioFile))
        {
            return null;
        }

        if (!_currentPlayerData.hasSeparateAudio)
        {
            return null;
        }

        if (!_isInsideFolder(cachePath, _currentPlayerData.audioFile))
        {
            return null;
        }

        // Audio is fetched from the video's videoLocation, using the audio file name.
        URLDownloadTask task = new URLDownloadTask(_currentPlayerData.videoLocation, _currentPlayerData.audioFile, true, true, this, _onDownloadCompleteCallback);

        _activeTasks.Add(task);
        mediator.requestInternetTest();
        return task;
    }

    public void startInitialDownloads()
    {
        mediator.requestInternetTest();
    }

    public bool validateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        bool isOk = true;
        // If there are errors in the certificate chain,
        // look at each error to determine the cause.
        if (sslPolicyErrors != SslPolicyErrors.None)
        {
            // A name mismatch or a missing certificate is rejected outright.
            if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != SslPolicyErrors.None)
            {
                return false;
            }
            for (int i = 0; i < chain.ChainStatus.Length; i++)
            {
                // For every other chain status except unknown revocation, the chain is rebuilt
                // with online revocation checks across the whole chain and a one-minute retrieval
                // timeout. Any failed rebuild rejects the certificate.
                if (chain.ChainStatus[i].Status != X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
                    chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
                    chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;
                    bool chainIsValid = chain.Build((X509Certificate2)certificate);
                    if (!chainIsValid)
                    {
                        isOk = false;
                    }
                }
            }
        }
        // True when there were no policy errors, or when every rebuild succeeded.
        return isOk;
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    protected void _onDownloadCompleteCallback(object sender, AsyncCompletedEventArgs e)
    {
        // Cleans the list first, so the count reported is what remains after this task.
        _cleanCompletedTasks();
        mediator.notifyDownloadsOngoing(_activeTasks.Count);
    }
    
    protected void _calculateProgress()
    {
        int totalProgress = 0;

        for (int i = 0; i < _activeTasks.Count; i++)
        {
            totalProgress += _activeTasks[i].progress;
        }
        // Integer division over all active tasks: progress values of 40 and 75 give 115 / 2 = 57.
        // Update only calls this when the list is non-empty, so the divisor is never zero.
        _progress = totalProgress / _activeTasks.Count;
        mediator.notifyDownloadProgress(_progress);
    }

    protected void _cleanCompletedTasks()
    {
        // Walks backwards so that removing an entry does not shift the entries still to be
        // checked.
        for (int i = _activeTasks.Count-1; i >= 0; i--)
        {
            URLDownloadTask task = _activeTasks[i];

            // A task leaves the list when cancelled, or when complete after having started. An
            // unstarted task stays even if marked complete.
            if (task.wasCancelled || (task.isDownloadComplete && task.hasStarted))
            {
                if (task.trackCompletion)
                {
                    // Tracked tasks record success as not-cancelled, so a cancelled download is
                    // marked incomplete.
                    instance.fileTracker.setFileComplete(task.fileName, !task.wasCancelled);
                }

                _activeTasks.Remove(task);
                if (task.wasCancelled)
                {
                    // A cancelled task's partial file at localPath is removed.
                    deleteFile(task.localPath);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the path does not exist.
    /// </summary>
    public void deleteFile(string fullPath)
    {
        if (File.Exists(fullPath))
        {
            File.Delete(fullPath);
        }
    }

    /* COROUTINES =================================>> */

    protected IEnumerator _downloadAndParseManifestFile()
    {
        /* Wait on internet connection */
        yield return new WaitUntil(()=> GlobalAppVariables.s_InternetConnected && GlobalAppVariables.s_AppInitComplete);
        URLDownloadTask task;
        // The manifest download is forced and untracked, so it is fetched fresh on each run and is
        // never recorded in the file tracker.
        startDownloadToDocuments(_manifestURL, _manifestFile, true, false, out task);
        
        /* Wait for file to download and then read it*/
        while (!task.isDownloadComplete)
        {
            // Polls once per frame until the task reports completion.
            yield return new WaitForEndOfFrame();
        }
        string json = File.ReadAllText(documentsPath + _manifestFile);

        /* Parse and construct all video data */
        JSONNode node = JSONNode.Parse(json);
        // If parsing gives null, completion is still announced, but _initialDownloadsComplete
        // stays false.
        if (node == null)
        {
            mediator.notifyInitialDownloadsComplete();
            yield break;
        }
        // Stored as a static on VideoData, so every VideoData instance shares it.
        VideoData.s_ROOTURL = node["rootURL"];
        
        int newVersion = node["version"].AsInt;
        if(newVersion > _version)
        {
            // A newer manifest version wipes all PlayerPrefs, stores the new version and forces
            // every later download. With a stored version of 3, a manifest version of 4 triggers
            // this refresh, while 3 changes nothing.
            PlayerPrefs.DeleteAll();
            version = newVersion;
            _forceDownloads = true;
        }

        _watcherVideoData = new List<VideoData>();

        int counter = 0;
        // Reads watcherVideos entries by index until a lookup returns null, adding each thumbnail
        // file to the tracker.
        while (node["watcherVideos"][counter] != null)
        {
            VideoData data = new VideoData(node["watcherVideos"][counter]);
            _watcherVideoData.Add(data);
            fileTracker.tryAddEntry(data.thumbFile);

            counter++;
        }

        if(node["trailer"] != null)
        {
            _trailerPath = node["trailer"];
        }

        if (node["player1vid"] != null)
        {
            // Each player entry picks its "androidlowres" or "android" variant based on the
            // low-DPI flag. An optional audioTrack name gives that player separate audio.
            _player1Data = new VideoData(node["player1vid"][GlobalAppVariables.s_AndroidLowDPIDevice ? "androidlowres" : "android"]);
            fileTracker.tryAddEntry(_player1Data.videoFile);

            if (node["player1vid"]["audioTrack"] != null)
            {
                _player1Data.audioFile = node["player1vid"]["audioTrack"];
                fileTracker.tryAddEntry(_player1Data.audioFile);
            }
        }

        if (node["player2vid"] != null)
        {
            _player2Data = new VideoData(node["player2vid"][GlobalAppVariables.s_AndroidLowDPIDevice ? "androidlowres" : "android"]);
            fileTracker.tryAddEntry(_player2Data.videoFile);

            if (node["player2vid"]["audioTrack"] != null)
            {
                _player2Data.audioFile = node["player2vid"]["audioTrack"];
                fileTracker.tryAddEntry(_player2Data.audioFile);
            }
        }
        else
        {
            // A missing player 2 reuses player 1's object and a missing player 3 reuses player
            // 2's, so with only player1vid all three slots hold the same data.
            _player2Data = _player1Data;
        }

        if (node["player3vid"] != null)
        {
            _player3Data = new VideoData(node["player3vid"][GlobalAppVariables.s_AndroidLowDPIDevice ? "androidlowres" : "android"]);
            fileTracker.tryAddEntry(_player3Data.videoFile);

            if (node["player3vid"]["audioTrack"] != null)
            {
                _player3Data.audioFile = node["player3vid"]["audioTrack"];
                fileTracker.tryAddEntry(_player3Data.audioFile);
            }
        }
        else
        {
            _player3Data = _player2Data;
        }
        _downloadAllVideoThumbnails();

        // Waits until every queued task, thumbnails included, has left the list before marking the
        // initial downloads complete.
        while (_activeTasks.Count > 0)
        {
            yield return new WaitForSeconds(0.01f);
        }

        _initialDownloadsComplete = true;
        // Tracker state is written before completion is announced.
        fileTracker.writeToPrefs();
        mediator.notifyInitialDownloadsComplete();
    }

    protected void _downloadAllVideoThumbnails()
    {
        foreach (VideoData data in _watcherVideoData)
        {
            if (data.hasThumbnail)
            {
                URLDownloadTask task;
                // Thumbnails go to the documents folder with completion tracking, and they are
                // re-downloaded only when _forceDownloads is set.
                startDownloadToDocuments(data.thumbLocation, data.thumbFile, _forceDownloads, true, out task);
            }
        }
    }
}
