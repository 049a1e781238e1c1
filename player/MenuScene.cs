// The main menu scene and the prefabs shared by the scenes: the Resources prefabs the scripts
// load by name (AlertDialog, CommentDialog, Loading), the ad controller and the subscribe panel.
using Lean.Localization;
using Picker;
using UnityEngine;
using UnityEngine.UI;

static partial class Scenes
{
    /// <summary>
    /// Register binds each scene name to the method that builds it, then builds the three Resources
    /// prefabs inside a using block, so the object Host.Build returns is disposed once all three
    /// are registered under the names the scripts load them by.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("MainMenu", MainMenu);
        Host.RegisterScene("Garage3D", Garage3D);
        Host.RegisterScene("BeatPad", BeatPad);
        Host.RegisterScene("StageScene", StageScene);
        Host.RegisterScene("ScoreScene", ScoreScene);
        Host.RegisterScene("ARMode", ARMode);
        using (Host.Build())
        {
            Host.RegisterResource("AlertDialog", AlertDialog());
            Host.RegisterResource("CommentDialog", CommentDialog());
            Host.RegisterResource("Loading", Loading());
        }
    }

    /// <summary>
    /// MainMenu builds the camera and a canvas carrying MainMenuController. It fills the
    /// controller's fields with the mode picker, one button per mode, the page dots, the loading
    /// prompt, the two AR sprites, and the ad and subscribe prefabs.
    /// </summary>
    static void MainMenu()
    {
        B.Camera("MainCamera", 0f, 0f, -10f, true);
        GameObject canvas = B.Go("Canvas");
        var menu = canvas.AddComponent<MainMenuController>();
        var picker = B.Add<PickerScrollRect>(canvas, "ModePicker");
        GameObject content = B.Go("Content", picker.gameObject);
        picker.content = (RectTransform)content.transform;
        // The highlight handler is passed by name as a string, so any rename of
        // OnHomeMenuItemHighlight must be matched here.
        picker.onScrollToItem.On(menu, "OnHomeMenuItemHighlight");
        menu.pickerScrollRect = picker;
        // The order here matters: each button's PickerItem index is its position in this array,
        // and the assignments below pick buttons by fixed index. Reordering or adding a mode means
        // changing both.
        string[] modes = { "Garage3D", "BeatPad", "Stage", "Score", "AR" };
        var buttons = new Button[modes.Length];
        for (int i = 0; i < modes.Length; i++)
        {
            buttons[i] = B.Button(content, modes[i], modes[i]);
            // The index ties each button to its slot in the picker, for example the "Stage" button
            // gets index 2.
            buttons[i].gameObject.AddComponent<PickerItem>().index = i;
        }
        menu.Garage3DBtn = buttons[0];
        menu.BeatPadBtn = buttons[1];
        menu.StageModeBtn = buttons[2];
        menu.ScoreMode = buttons[3];
        menu.ARModeBtn = buttons[4];
        // One dot sprite per mode, so five with the current list.
        menu.DotSprites = B.Sps("dot", modes.Length);
        menu.TipsDot = B.Image(canvas, "TipsDot", "dot1");
        menu.LoadingPrompt = B.Go("LoadingPrompt", canvas, false);
        B.Text(menu.LoadingPrompt, "Text", "Loading...");
        menu.AndroidARSprite = B.Sp("ar_android");
        menu.IOSARSprite = B.Sp("ar_ios");

        GameObject ad = B.Go("AdmobController");
        ad.AddComponent<GoogleMobileAdsScript>();
        // The ad controller is not kept in the scene itself; the menu holds it as a prefab in
        // AdmobPrefb.
        menu.AdmobPrefb = Host.MakePrefab(ad);
        menu.SubscribePanelPrefab = SubscribePanel();
    }

    /// <summary>
    /// SubscribePanel creates the panel's children, stores them in SubscribePanelController's
    /// fields and returns the panel as a prefab.
    /// </summary>
    static GameObject SubscribePanel()
    {
        GameObject panel = B.Go("SubscribePanel");
        B.Animator(panel);
        var c = panel.AddComponent<SubscribePanelController>();
        c.PremiumText = B.Text(panel, "PremiumText", "PREMIUM");
        c.Try7DaysText = B.Text(panel, "Try7DaysText", "7-day free trial");
        c.PolicyText = B.Text(panel, "PolicyText", "Cancel any time in the store").gameObject;
        // The price starts empty, and the field holds the added LeanLocalizedText component rather
        // than the Text.
        c.LocalPriceText = B.Text(panel, "Price", "").gameObject.AddComponent<LeanLocalizedText>();
        c.SubscribeBtn = B.Button(panel, "SubscribeBtn", "SUBSCRIBE").gameObject;
        c.restoreButton = B.Button(panel, "RestoreBtn", "Restore");
        c.closeButton = B.Button(panel, "CloseBtn");
        // Its links (index 0 privacy, 1 terms) raise OpenTermsLink, an inspector event.
        B.Text(panel, "Links", "Privacy Policy | Terms of Use");
        return Host.MakePrefab(panel);
    }

    /// <summary>
    /// No component on this dialog holds its children, so the names given here are the only way to
    /// reach them. Unlike the menu's prefabs, the object is returned as built, without MakePrefab.
    /// </summary>
    static GameObject AlertDialog()
    {
        GameObject dialog = B.Go("AlertDialog");
        GameObject bg = B.Image(dialog, "background", "dialog_bg").gameObject;
        B.Text(bg, "Message", "");
        B.Button(bg, "ConfirmBtn", "OK");
        B.Button(bg, "Confirm2Btn", "", false);
        B.Button(bg, "CancelBtn", "Cancel", false);
        return dialog;
    }

    /// <summary>
    /// Unlike AlertDialog, this dialog wires its message and both buttons into RateController's
    /// fields.
    /// </summary>
    static GameObject CommentDialog()
    {
        GameObject dialog = B.Go("CommentDialog");
        var rate = dialog.AddComponent<RateController>();
        GameObject bg = B.Image(dialog, "background", "dialog_bg").gameObject;
        rate.MessageText = B.Text(bg, "Message", "");
        rate.RateBtn = B.Button(bg, "RateBtn", "");
        rate.CancelBtn = B.Button(bg, "CancelBtn", "");
        return dialog;
    }

    static GameObject Loading()
    {
        GameObject loading = B.Go("Loading");
        var progress = loading.AddComponent<ProgressBarController>();
        // Both loading frames are stored, and the image starts on the first one.
        progress.mLoadImage1 = B.Sp("loading1");
        progress.mLoadImage2 = B.Sp("loading2");
        progress.mImage = B.Image(loading, "Image", "loading1");
        progress.mText = B.Text(loading, "Text", "");
        return loading;
    }
}
