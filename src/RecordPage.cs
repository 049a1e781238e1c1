using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RecordPage : MonoBehaviour
{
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
        scrollRect.verticalNormalizedPosition = 1;
        for (int i = 0; i < paths.Count; i++)
        {
            GameObject temp = Instantiate(ItemView);
            temp.SetActive(true); //自己添加的
            temp.transform.SetParent(Content.transform);
            temp.transform.localScale = Vector3.one;
            temp.transform.localPosition = Vector3.zero;

            string tem = paths[i];
            int slashIndex = tem.IndexOf('/');
            tem = tem.Substring(slashIndex + 1); //去掉路径 record前缀
            Debug.Log("tems " + tem);

            int pointIndex = tem.LastIndexOf(".");//后缀前的最后个点

            tem = tem.Remove(pointIndex);
            Debug.Log("tems  " + tem);

            temp.transform.Find("Text").GetComponent<Text>().text = tem;

            string loop = SongsConfig.Instance().SecondaryDirectorys[SongsConfig.Instance().SecondaryDirectorys.Length - 1];
            Item item = temp.GetComponent<Item>();
            item.fileRelativePath = paths[i];
            item.isNotFromStreamingAsset = true;
            item.mFileType = 2;//类型是record
        }
        Content.SetLayoutVertical();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
