/*
 * Shows the loop MIDI files of one secondary directory at a time. Start finds the scroll view,
 * hooks each tab button's pointer-down to PageDown and selects the first tab. PageDown highlights
 * the chosen tab and rebuilds the list. CreatList fills the content with FILE_LOOP Item copies
 * whose paths point into the Loops folder.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class LoopsPage : MonoBehaviour
{
    public GameObject ItemView;

    /// <summary>
    /// A button's index here selects the directory in SongsConfig.SecondaryDirectorys, so both
    /// lists must be in the same order.
    /// </summary>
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

    private void PageDown(GameObject pageButton)
    {
        // Highlighting sets the tab image's alpha to 1 and the previous tab's to 0. Tapping the
        // current tab returns early and skips the rebuild.
        if (CurrentPage == null)
        {
            pageButton.GetComponent<Image>().color = new Color(0.98f, 0.48f, 0.06f, 1);
            CurrentPage = pageButton;
        }
        else if (CurrentPage == pageButton)
        {
            return;
        }
        else
        {
            pageButton.GetComponent<Image>().color = new Color(0.98f, 0.48f, 0.06f, 1);
            CurrentPage.GetComponent<Image>().color = new Color(0.98f, 0.48f, 0.06f, 0);
            CurrentPage = pageButton;
        }
        
        CreatList();
    }

    //创建列表
    private void CreatList()
    {
        // Old items are destroyed first; Destroy takes effect at the end of the frame.
        foreach (Item item in Content.GetComponentsInChildren<Item>())
        {
            Destroy(item.gameObject);
        }

        // A value of 1 scrolls back to the top of the list.
        scrollRect.verticalNormalizedPosition = 1;

        //创建新列表
        int btnIndex = buttons.IndexOf(CurrentPage);
        // Each entry is a bare file name. For example, file x in directory d gets the label x and
        // the path Loops/d/x.mid.
        string[] files = SongsConfig.Instance().files[SongsConfig.Instance().SecondaryDirectorys[btnIndex]];
        for (int i = 0; i < files.Length; i++)
        {
            GameObject itemObj = GameObject.Instantiate(ItemView);
            itemObj.transform.SetParent(Content.transform);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localPosition = Vector3.zero;

            itemObj.transform.Find("Text").GetComponent<Text>().text = files[i];

            if (btnIndex != -1)
            {
                string directory = SongsConfig.Instance().SecondaryDirectorys[btnIndex];
                Item item = itemObj.GetComponent<Item>();
                item.songName = files[i];
                item.fileRelativePath = "Loops/" + directory + "/" + files[i] + ".mid";
                item.isNotFromStreamingAsset = false;
                item.mFileType = Item.FILE_LOOP;
            }

            itemObj.SetActive(true);
        }

        //重绘Content
        Content.SetLayoutVertical();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
