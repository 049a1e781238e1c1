/*
 * Lets the user browse device storage, starting at the external storage root, and pick MIDI files.
 * loadDirectory collects the non-hidden subfolders first and then files ending in .mid. CreatList
 * rebuilds the list with a ".." row followed by one row per entry. Each row's Item records its
 * full path and list position, so the Item side can open folders or play files. loadLastDirectory
 * goes up one level by cutting the last path segment.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class StoragePage : MonoBehaviour
{

    public GameObject ItemView;
    public ScrollRect scrollRect;
    public ContentSizeFitter Content;
    public LoopsPanel loopsPanel;
    public Sprite itemMidImage;
    public Sprite itemDirImage;
    /// <summary>
    /// The root of browsing; at this path the ".." row is hidden, so the user cannot go above it.
    /// </summary>
    private const string SDCARD_PATH = "/storage/emulated/0";
    // Start is called before the first frame update
    void Start()
    {
        loadDirectory(SDCARD_PATH);


    }

    // Update is called once per frame
    void Update()
    {

    }
    void CreatList(List<string> list, string dir)
    {
        // Passing true also finds inactive rows, such as the hidden ".." row at the root, so they
        // are destroyed too.
        Item[] items = Content.GetComponentsInChildren<Item>(true);
        foreach (Item item in items)
        {
            Destroy(item.gameObject);
        }
        scrollRect.verticalNormalizedPosition = 1;

        GameObject parentDirObj = Instantiate(ItemView);
        parentDirObj.transform.SetParent(Content.transform);
        parentDirObj.transform.localScale = Vector3.one;
        parentDirObj.transform.localPosition = Vector3.zero;

        parentDirObj.transform.Find("Text").GetComponent<Text>().text = "..";
        parentDirObj.transform.Find("Play").gameObject.SetActive(false);
        Item parentDirItem = parentDirObj.GetComponent<Item>();
        // The ".." row carries the current folder, not its parent; loadLastDirectory works out the
        // parent from it.
        parentDirItem.fileRelativePath = dir;
        parentDirItem.isNotFromStreamingAsset = true;
        // Position 0 belongs to "..", so listed entries start at 1.
        parentDirItem.fileViewPosition = 0;
        parentDirItem.mFileType = Item.FILE_FILESYSTEM;//按照类型3进行播放
        if (dir.Equals(SDCARD_PATH))
        {
            parentDirObj.SetActive(false);
        }
        else
        {
            parentDirObj.SetActive(true);
        }



        for (int i = 0; i < list.Count; i++)
        {
            GameObject itemObj = Instantiate(ItemView);
            itemObj.transform.SetParent(Content.transform);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localPosition = Vector3.zero;


            // Shows only the last path segment, so "/storage/emulated/0/Music/a.mid" appears as
            // "a.mid".
            string filename = list[i].Substring(list[i].LastIndexOf("/", System.StringComparison.Ordinal) + 1);
            itemObj.transform.Find("Text").GetComponent<Text>().text = filename;
            Item item = itemObj.GetComponent<Item>();
            item.fileRelativePath = list[i];
            item.isNotFromStreamingAsset = true;
            item.mFileType = Item.FILE_FILESYSTEM;
            item.fileViewPosition = i + 1;
            // The check is case sensitive: ".mid" gets the MIDI icon and Play button, while every
            // other entry, including folders, gets the folder icon and no Play button.
            if (filename.EndsWith(".mid", System.StringComparison.Ordinal))
            {
                itemObj.transform.Find("StorageImage").GetComponent<Image>().sprite = itemMidImage;
                itemObj.transform.Find("Play").gameObject.SetActive(true);
            }
            else
            {
                itemObj.transform.Find("StorageImage").GetComponent<Image>().sprite = itemDirImage;
                itemObj.transform.Find("Play").gameObject.SetActive(false);
            }


            itemObj.transform.Find("StorageImage").gameObject.SetActive(true);
            itemObj.SetActive(true);
        }
        Content.SetLayoutVertical();
    }

    public void loadDirectory(string path)
    {
        List<string> paths = new List<string>();
        string[] _dirs = Directory.GetDirectories(path);
        for (int i = 0; i < _dirs.Length; i++)
        {
            string fileName = _dirs[i].Substring(_dirs[i].LastIndexOf("/", System.StringComparison.Ordinal) + 1);
            // Skips names starting with a dot, such as ".cache".
            if (!fileName.StartsWith(".", System.StringComparison.Ordinal))
            {
                paths.Add(_dirs[i]);
            }
        }
        string[] files = Directory.GetFiles(path);
        for (int i = 0; i < files.Length; i++)
        {
            // Ordinal match, so files ending in ".MID" are not listed.
            if (files[i].EndsWith(".mid", System.StringComparison.Ordinal))
            {
                paths.Add(files[i]);
            }
        }
        CreatList(paths, path);
    }

    public void loadLastDirectory(string path)
    {
        // "/storage/emulated/0/Music" becomes "/storage/emulated/0".
        path = path.Substring(0, path.LastIndexOf("/", System.StringComparison.Ordinal));
        loadDirectory(path);
    }
}
