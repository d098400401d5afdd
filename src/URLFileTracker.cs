using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Remembers, for each downloaded file name, whether its download completed and the day it was
/// last viewed. Kept in PlayerPrefs under one string key, one line per file:
/// name TAB complete (1 or 0) TAB last viewed date (yyyy-MM-dd, empty when never viewed).
/// </summary>
public class URLFileTracker
{
    protected const string _prefsKey = "urlFileTracker";
    protected const string _dateFormat = "yyyy-MM-dd";

    protected Dictionary<string, bool> _fileComplete;
    protected Dictionary<string, string> _lastViewed;

    /* INITIALIZATION METHODS =================================>> */

    public URLFileTracker()
    {
        _fileComplete = new Dictionary<string, bool>();
        _lastViewed = new Dictionary<string, string>();

        _readFromPrefs();
    }

    /* PUBLIC/GLOBAL METHODS =================================>> */

    public void tryAddEntry(string fileName)
    {
        if (!_fileComplete.ContainsKey(fileName))
        {
            _fileComplete.Add(fileName, false);
            _lastViewed.Add(fileName, string.Empty);
        }
    }

    public bool checkIfFileComplete(string fileName)
    {
        bool isComplete;
        return _fileComplete.TryGetValue(fileName, out isComplete) && isComplete;
    }

    public void setFileComplete(string fileName, bool isComplete)
    {
        tryAddEntry(fileName);
        _fileComplete[fileName] = isComplete;
    }

    public void updateViewedToday(string fileName)
    {
        tryAddEntry(fileName);
        _lastViewed[fileName] = DateTime.Today.ToString(_dateFormat, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Writes every record, since URLVideoManager clears all PlayerPrefs when a newer manifest
    /// arrives.
    /// </summary>
    public void writeToPrefs()
    {
        List<string> lines = new List<string>();
        foreach (KeyValuePair<string, bool> entry in _fileComplete)
        {
            lines.Add(entry.Key + "\t" + (entry.Value ? "1" : "0") + "\t" + _lastViewed[entry.Key]);
        }
        PlayerPrefs.SetString(_prefsKey, string.Join("\n", lines.ToArray()));
    }

    /* TASK-SPECIFIC METHODS =================================>> */

    protected void _readFromPrefs()
    {
        string saved = PlayerPrefs.GetString(_prefsKey);
        if (saved == string.Empty)
        {
            return;
        }

        foreach (string line in saved.Split('\n'))
        {
            string[] fields = line.Split('\t');
            _fileComplete[fields[0]] = (fields[1] == "1");
            _lastViewed[fields[0]] = fields[2];
        }
    }
}
