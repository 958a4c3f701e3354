/*
 * Represents one row of the past-runs list. It is a prefab instance holding a text label, a set of
 * avatar objects and the PastRun it shows, and it forwards clicks to a callback set by its owner.
 */
using UnityEngine.UI;
using UnityEngine;

public class PastRunEntry : MonoBehaviour
{
    public delegate void OnButtonClick(PastRunEntry self);
    private OnButtonClick onButtonClick;

    public GameObject[] Avatars;
    public GameObject Text;

    public int index;
    public int gender;
    public PastRun run;

    /// <summary>
    /// Loads the prefab from Resources/Prefabs/PastRunEntry and parents it without keeping world
    /// position, so the position is applied in the parent's local space.
    /// </summary>
    public static PastRunEntry MakeNewInstance(Transform parent, Vector3 position)
    {
        GameObject newRun = Instantiate<GameObject>(Resources.Load("Prefabs/PastRunEntry") as GameObject);
        newRun.transform.SetParent(parent, false);
        newRun.transform.localPosition = position;
        PastRunEntry entry = newRun.GetComponent<PastRunEntry>();
        return entry;
    }

    public void SetOnButtonClick(OnButtonClick function)
    {
        this.onButtonClick = function;
    }

    public void SetText(string text)
    {
        this.Text.GetComponent<Text>().text = text;
    }

    public void SetAvatar(int index, int gender)
    {
        // Each Avatars element has one child per gender value. The child chosen by the current
        // index and gender is hidden before switching, so only the newest combination stays shown.
        Avatars[this.index].transform.GetChild(this.gender).gameObject.SetActive(false);
        this.index = index;
        this.gender = gender;
        Avatars[this.index].transform.GetChild(this.gender).gameObject.SetActive(true);
    }

    public void ButtonClicked()
    {
        // SetOnButtonClick must have been called first. The entry passes itself so the handler
        // knows which row was clicked.
        onButtonClick(this);
    }
}
