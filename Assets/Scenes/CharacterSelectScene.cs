using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class select: the eight classes in the order of CharacterClass, each an Image with a collider
/// and a selection child whose children 2 and 3 are its two avatars; Go, Back, and the avatar
/// popup with Tally and Close.
/// </summary>
public static class CharacterSelectScene
{
    public static void Build()
    {
        Camera camera = Make.Camera("Main Camera", 5);
        Transform c = Make.Canvas("Canvas", camera).transform;
        CharacterSelector selector = Make.Object<CharacterSelector>("Character Selector");

        Make.Text(c, "Title", "选择你的职业", 0, 850, 900, 120, 60);
        selector.characters = new GameObject[8];
        for (int i = 0; i < 8; i++)
        {
            string name = ((CharacterClass)i).ToString();
            Image image = Make.Image(c, name, i % 2 == 0 ? -260 : 260, 600 - (i / 2) * 300, 480, 260);
            Make.Collider(image.gameObject, 480, 260);
            Transform selected = Make.Rect(image.transform, name + " Selected", 0, 0, 480, 260).transform;
            Make.Text(selected, name + " Name", name, 0, 90, 460, 60);
            Make.Image(selected, name + " Frame", 0, 0, 480, 260);
            for (int avatar = 0; avatar < 2; avatar++)
            {
                Make.Image(selected, name + " Avatar " + avatar, avatar == 0 ? -100 : 100, -30, 150, 150).sprite = Make.Picture(name + "-" + avatar);
            }
            selector.characters[i] = image.gameObject;
        }

        selector.goButton = Make.Button(c, "Go Button", "出发", selector.GoButtonPressed, 260, -700, 400).gameObject;
        Make.Button(c, "Back Button", "返回", selector.BackButtonPressed, -260, -700, 400);

        // The popup lies below the classes, so no tap on it reaches a class's collider.
        selector.popup = Make.Image(c, "Avatar Popup", 0, -700, 1000, 500).gameObject;
        Transform popup = selector.popup.transform;
        Make.Text(popup, "Avatar Popup Text", "选择你的形象", 0, 200, 700, 80);
        selector.firstAvatar = Avatar(popup, "First Avatar", -220);
        selector.secondAvatar = Avatar(popup, "Second Avatar", 220);
        Make.Button(popup, "Tally Button", "出发!", selector.TallyButtonPressed, 0, -185, 400, 100);
        Make.Button(popup, "Close Popup Button", "关闭", selector.ClosePopupButtonPressed, 400, 200, 160, 80);
        selector.popup.SetActive(false);

        selector.loadingScreen = NewMenuScene.LoadingScreen(c);
    }

    /// <summary>An avatar choice: a collider over a child Image that shows the class's avatar.</summary>
    private static GameObject Avatar(Transform popup, string name, float x)
    {
        GameObject avatar = Make.Rect(popup, name, x, 10, 240, 240);
        Make.Collider(avatar, 240, 240);
        Make.Image(avatar.transform, name + " Image", 0, 0, 240, 240);
        return avatar;
    }
}
