/*
 * A file the MIDI reader opens: a path relative to the streaming assets, or, from external
 * storage, an absolute path as given or a path relative to the persistent data path.
 * FindRecordFile lists the saved recordings as "Record/<file>.mid", relative to the persistent
 * data path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AudioSynthesis;
using UnityEngine;

[Serializable]
public class StreamingAssetResouce : IResource
{
    public string relativePath;
    public bool isFromExternalStorage;

    public string GetName()
    {
        return relativePath;
    }

    public Stream OpenResourceForRead()
    {
        string path;
        if (!isFromExternalStorage)
        {
            path = Application.streamingAssetsPath + "/" + relativePath;
        }
        else if (Path.IsPathRooted(relativePath))
        {
            path = relativePath;
        }
        else
        {
            path = Application.persistentDataPath + "/" + relativePath;
        }
        return File.OpenRead(path);
    }

    public static List<string> FindRecordFile()
    {
        List<string> paths = new List<string>();
        string recordFolder = Application.persistentDataPath + RecordDrumTuneAsMIDI.RECORD_FOLDER;
        if (!Directory.Exists(recordFolder))
        {
            return paths;
        }
        string[] files = Directory.GetFiles(recordFolder, "*.mid");
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
        {
            paths.Add(RecordDrumTuneAsMIDI.RECORD_FOLDER.TrimStart('/') + "/" + Path.GetFileName(file));
        }
        return paths;
    }
}
