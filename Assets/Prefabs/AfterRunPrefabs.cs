using UnityEngine;
using UnityEngine.UI;

/// <summary>The History list's row: PastRunEntry with its text and an avatar per class, each with a male and a female picture.</summary>
public static class AfterRunPrefabs
{
    public static void Register()
    {
        Engine.Prefabs["Prefabs/PastRunEntry"] = PastRunEntry;
    }

    private static GameObject PastRunEntry()
    {
        GameObject root = Make.Rect(null, "PastRunEntry", 0, 0, 1000, 80);
        root.AddComponent<Image>();
        PastRunEntry entry = root.AddComponent<PastRunEntry>();
        Make.Collider(root, 1000, 80);
        root.AddComponent<Button>().onClick.AddListener(entry.ButtonClicked);
        entry.Text = Make.Text(root.transform, "Text", "", 60, 0, 850, 80).gameObject;
        entry.Avatars = new GameObject[HighScoresV2Scene.ClassNames.Length];
        for (int i = 0; i < entry.Avatars.Length; i++)
        {
            entry.Avatars[i] = Make.Rect(root.transform, ((CharacterClass)i).ToString(), -440, 0, 80, 80);
            for (int gender = 0; gender < 2; gender++)
            {
                Image avatar = Make.Image(entry.Avatars[i].transform, gender == 0 ? "Male" : "Female", 0, 0, 80, 80);
                avatar.sprite = Make.Picture((CharacterClass)i + (gender == 0 ? " male" : " female"));
                // The row starts showing avatar 0, gender 0, which SetAvatar hides first.
                avatar.gameObject.SetActive(i == 0 && gender == 0);
            }
        }
        return root;
    }
}
