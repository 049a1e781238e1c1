using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class LoopsPage : MonoBehaviour
{
    public GameObject ItemView;

    public List<GameObject> buttons;

    private GameObject CurrentPage;

    public Sprite PageBg;

    public ScrollRect scrollRect;

    public ContentSizeFitter Content;

    public LoopsPanel loopsPanel;

    // Use this for initialization
    void Start()
    {
        scrollRect = transform.Find("Scroll View").GetComponent<ScrollRect>();
        Content = transform.Find("Scroll View/Viewport/Content").GetComponent<ContentSizeFitter>();

        foreach (GameObject btn in buttons)
        {
            EventListener.AddEventListener(btn).OnPointDown = PageDown;
        }
        PageDown(buttons[0]);
    }

    private void PageDown(GameObject _gameObject)
    {
        if (CurrentPage == null)
        {
            _gameObject.GetComponent<Image>().color = new Color(0.98f, 0.48f, 0.06f, 1);
            CurrentPage = _gameObject;
        }
        else if (CurrentPage == _gameObject)
        {
            return;
        }
        else
        {
            _gameObject.GetComponent<Image>().color = new Color(0.98f, 0.48f, 0.06f, 1);
            CurrentPage.GetComponent<Image>().color = new Color(0.98f, 0.48f, 0.06f, 0);
            CurrentPage = _gameObject;
        }
        
        CreatList();
    }

    //创建列表
    private void CreatList()
    {
        foreach (Item gameObject in Content.GetComponentsInChildren<Item>())
        {
            Destroy(gameObject.gameObject);
        }

        scrollRect.verticalNormalizedPosition = 1;

        //创建新列表
        int btnIndex = buttons.IndexOf(CurrentPage);
        string[] files = SongsConfig.Instance().files[SongsConfig.Instance().SecondaryDirectorys[btnIndex]];
        for (int i = 0; i < files.Length; i++)
        {
            GameObject fv = GameObject.Instantiate(ItemView) as GameObject;
            fv.transform.SetParent(Content.transform);
            fv.transform.localScale = Vector3.one;
            fv.transform.localPosition = Vector3.zero;

            fv.transform.Find("Text").GetComponent<Text>().text = files[i];

            if (btnIndex != -1)
            {
                string first = SongsConfig.Instance().SecondaryDirectorys[btnIndex];
                Item item = fv.GetComponent<Item>();
                item.songName = files[i];
                item.fileRelativePath = "Loops/" + first + "/" + files[i] + ".mid";
                item.isNotFromStreamingAsset = false;
                item.mFileType = Item.FILE_LOOP;
            }

            fv.SetActive(true);
        }

        //重绘Content
        Content.SetLayoutVertical();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
