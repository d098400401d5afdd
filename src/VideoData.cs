using SimpleJSON;

/// <summary>
/// One video of the manifest: where its video and thumbnail are served from and the names they
/// are stored under.
/// </summary>
public class VideoData
{
    public static string s_ROOTURL;

    protected string _videoFolder;
    protected string _thumbFolder;
    protected string _videoFile;
    protected string _thumbFile;
    protected string _audioFile;
    protected bool _isNew;

    /* INITIALIZATION METHODS =================================>> */

    public VideoData(JSONNode node)
    {
        _videoFolder = _readString(node, JSONKeys.VIDEO_FOLDER);
        _thumbFolder = _readString(node, JSONKeys.VIDEO_THUMB_FOLDER);
        _videoFile = _readString(node, JSONKeys.VIDEO_FILE);
        _thumbFile = _readString(node, JSONKeys.VIDEO_THUMB_FILE);
        _audioFile = string.Empty;

        // Read before this manifest's downloads start, so the badge marks thumbnails that were not
        // yet stored.
        _isNew = !URLVideoManager.checkFileExistsAndComplete(URLVideoManager.documentsPath, _thumbFile);
    }

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public string videoFile
    {
        get { return _videoFile; }
    }

    public string thumbFile
    {
        get { return _thumbFile; }
    }

    public string audioFile
    {
        get { return _audioFile; }
        set { _audioFile = value; }
    }

    public string videoLocation
    {
        get { return s_ROOTURL + _videoFolder; }
    }

    public string thumbLocation
    {
        get { return s_ROOTURL + _thumbFolder; }
    }

    public string absolutePath
    {
        get { return videoLocation + _videoFile; }
    }

    public bool hasSeparateAudio
    {
        get { return !string.IsNullOrEmpty(_audioFile); }
    }

    public bool hasThumbnail
    {
        get { return !string.IsNullOrEmpty(_thumbFile); }
    }

    public bool isNew
    {
        get { return _isNew; }
    }

    // Local files store '%' as 'X', as URLVideoManager.checkFileExistsAndComplete looks them up.
    public string formattedName()
    {
        return _videoFile.Replace("%", "X");
    }

    public string formattedThumbName()
    {
        return _thumbFile.Replace("%", "X");
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    protected static string _readString(JSONNode node, string key)
    {
        string value = node[key];
        return value ?? string.Empty;
    }
}
