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
        Item[] items = Content.GetComponentsInChildren<Item>(true);
        foreach (Item item in items)
        {
            Destroy(item.gameObject);
        }
        scrollRect.verticalNormalizedPosition = 1;

        GameObject temps = Instantiate(ItemView);
        temps.transform.SetParent(Content.transform);
        temps.transform.localScale = Vector3.one;
        temps.transform.localPosition = Vector3.zero;

        temps.transform.Find("Text").GetComponent<Text>().text = "..";
        temps.transform.Find("Play").gameObject.SetActive(false);
        Item tempsItem = temps.GetComponent<Item>();
        tempsItem.fileRelativePath = dir;
        tempsItem.isNotFromStreamingAsset = true;
        tempsItem.fileViewPosition = 0;
        tempsItem.mFileType = 3;//按照类型3进行播放
        if (dir.Equals(SDCARD_PATH))
        {
            temps.SetActive(false);
        }
        else
        {
            temps.SetActive(true);
        }



        for (int i = 0; i < list.Count; i++)
        {
            GameObject temp = Instantiate(ItemView);
            temp.transform.SetParent(Content.transform);
            temp.transform.localScale = Vector3.one;
            temp.transform.localPosition = Vector3.zero;


            string filename = list[i].Substring(list[i].LastIndexOf("/", System.StringComparison.Ordinal) + 1);
            temp.transform.Find("Text").GetComponent<Text>().text = filename;
            Item item = temp.GetComponent<Item>();
            item.fileRelativePath = list[i];
            item.isNotFromStreamingAsset = true;
            item.mFileType = 3;
            item.fileViewPosition = i + 1;
            if (filename.EndsWith(".mid", System.StringComparison.Ordinal))
            {
                temp.transform.Find("StorageImage").GetComponent<Image>().sprite = itemMidImage;
                temp.transform.Find("Play").gameObject.SetActive(true);
            }
            else
            {
                temp.transform.Find("StorageImage").GetComponent<Image>().sprite = itemDirImage;
                temp.transform.Find("Play").gameObject.SetActive(false);
            }


            temp.transform.Find("StorageImage").gameObject.SetActive(true);
            temp.SetActive(true);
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
            if (!fileName.StartsWith(".", System.StringComparison.Ordinal))
            {
                paths.Add(_dirs[i]);
            }
        }
        string[] files = Directory.GetFiles(path);
        for (int i = 0; i < files.Length; i++)
        {
            if (files[i].EndsWith(".mid", System.StringComparison.Ordinal))
            {
                paths.Add(files[i]);
            }
        }
        CreatList(paths, path);
    }

    public void loadLastDirectory(string path)
    {
        path = path.Substring(0, path.LastIndexOf("/", System.StringComparison.Ordinal));
        loadDirectory(path);
    }
}
