/*
 * Builds a scrollable list of saved recordings each time the page becomes active. OnEnable asks
 * StreamingAssetResouce for the record file paths and CreatList clears the old rows, then adds one
 * row per path, showing a trimmed name and tagging the row's Item as a record read from outside
 * streaming assets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecordPage : MonoBehaviour
{
    /// <summary>
    /// Refilled on every OnEnable, so the list reflects the files present when the page is shown.
    /// </summary>
    private List<string> paths;
    void Start()
    {

    }
    public GameObject ItemView;
    public ScrollRect scrollRect;
    public ContentSizeFitter Content;
    public LoopsPanel loopsPanel;
    void OnEnable()
    {
        paths = StreamingAssetResouce.FindRecordFile();
        CreatList();
    }

    void CreatList()
    {
        Item[] items = Content.GetComponentsInChildren<Item>();
        foreach (Item item in items)
        {
            Destroy(item.gameObject);
        }
        // Scrolls back to the top so a rebuilt list starts at its first row.
        scrollRect.verticalNormalizedPosition = 1;
        for (int i = 0; i < paths.Count; i++)
        {
            GameObject itemObj = Instantiate(ItemView);
            itemObj.SetActive(true);
            itemObj.transform.SetParent(Content.transform);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localPosition = Vector3.zero;

            string recordName = paths[i];
            // Only the first slash counts: "record/song1.mid" becomes "song1.mid", but
            // "record/a/b.mid" keeps "a/b.mid".
            int slashIndex = recordName.IndexOf('/');
            recordName = recordName.Substring(slashIndex + 1); //去掉路径 record前缀
            Debug.Log("tems " + recordName);

            int pointIndex = recordName.LastIndexOf(".");//后缀前的最后个点

            // Cuts from the last dot onward, so "song1.mid" shows as "song1" and "my.take.mid" as
            // "my.take".
            recordName = recordName.Remove(pointIndex);
            Debug.Log("tems  " + recordName);

            itemObj.transform.Find("Text").GetComponent<Text>().text = recordName;

            Item item = itemObj.GetComponent<Item>();
            // The row keeps the full untrimmed path; only the label is shortened.
            item.fileRelativePath = paths[i];
            item.isNotFromStreamingAsset = true;
            item.mFileType = Item.FILE_RECORD;//类型是record
        }
        Content.SetLayoutVertical();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
