/*
 * Builds the scrolling list of past runs, shows a details popup for a tapped row and switches
 * between date order and score order. updatePastRuns reloads the data in the current order,
 * rebuilds the PastRunEntry rows under Content and resizes Content. Each row's click callback
 * carries its list index into OpenPopup, which fills the popup from that row's PastRun. The back
 * and sort buttons share a press animation that reshapes the button, waits 0.1 s, acts and then
 * restores the button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine;

public class PastRunsManager : MonoBehaviour
{
    /// <summary>
    /// Pressing widens a button by 30 and shortens it by 15. Unpressing subtracts the same deltas,
    /// which brings back the original size.
    /// </summary>
    private const float ButtonPressWidthDelta = 30f;
    private const float ButtonPressHeightDelta = -15f;

    public GameObject Content;
    public GameObject Popup;
    public GameObject BackButton;
    public GameObject SortButton;

    private List<PastRunEntry> pastRunEntries;
    private List<PastRun> pastRunData;

    private Image popupAvatar;
    private Text popupTitle;
    private GameObject popupContent;
    private Text popupNumbers;
    private Text popupCards;
    private BoxCollider2D popupCollider;

    private bool sortingByDate;

    void Start()
    {
        sortingByDate = true;
        updateSortButtonText();
        updatePastRuns();
        // With no saved runs, the sort button is hidden and the back button is moved to x = 0 so
        // it stands alone in the centre.
        if (pastRunData.Count == 0)
        {
            SortButton.SetActive(false);
            Vector3 backButtonPosition = BackButton.GetComponent<RectTransform>().localPosition;
            BackButton.GetComponent<RectTransform>().localPosition = new Vector3(0f, backButtonPosition.y, backButtonPosition.z);
        }
    }

    private void updatePastRuns()
    {
        if (sortingByDate)
        {
            pastRunData = PastRun.LoadAllByDate();
        }
        else
        {
            pastRunData = PastRun.LoadAllByScore();
        }
        RectTransform contentRect = Content.GetComponent<RectTransform>();
        float yOffset = 0;
        float yHeight = 100;
        int i = 0;
        // Old rows are destroyed only when there is new data. Destroy takes effect at the end of
        // the frame, so old and new rows share Content until then.
        if (pastRunData.Count > 0)
        {
            foreach (Transform child in Content.transform)
            {
                Destroy(child.gameObject);
            }
        }
        pastRunEntries = new List<PastRunEntry>();
        foreach (PastRun run in pastRunData)
        {
            // Rows stack downward 90 units apart, and Content's height starts at 100 and grows by
            // 90 per row. For example, three runs give offsets 0, -90 and -180 and a height of
            // 370.
            PastRunEntry entry = PastRunEntry.MakeNewInstance(Content.transform, new Vector3(0f, yOffset, 0f));
            entry.run = run;
            entry.SetText(run.deathText);
            entry.SetAvatar(run.characterClass, run.avatar);
            // Copies i for this pass of the loop; otherwise the delegate would capture the shared
            // counter and every row would see its final value.
            int localI = i;
            entry.SetOnButtonClick(delegate(PastRunEntry self) { OpenPopup(localI); });
            pastRunEntries.Add(entry);
            yOffset -= 90f;
            yHeight += 90f;
            i += 1;
        }

        contentRect.sizeDelta = new Vector2(contentRect.rect.width, yHeight);
    }

    public void ClosePopup()
    {
        Popup.SetActive(false);
    }

    public void OpenPopup(int i)
    {
        PastRun run = pastRunEntries[i].run;
        // Popup parts are found by child position: 0 is the avatar image, 1 the title and 2/0/0
        // the scrolling content. In that content, child 1 holds the numbers and child 3 the card
        // list, so reordering the hierarchy breaks these lookups.
        popupAvatar = Popup.transform.GetChild(0).GetComponent<Image>();
        popupTitle = Popup.transform.GetChild(1).GetComponent<Text>();
        popupContent = Popup.transform.GetChild(2).GetChild(0).GetChild(0).gameObject;
        popupCollider = Popup.GetComponent<BoxCollider2D>();

        // Reuses the sprite of the avatar currently shown on the tapped row.
        popupAvatar.sprite = pastRunEntries[i].Avatars[pastRunEntries[i].index].transform.GetChild(pastRunEntries[i].gender).GetComponent<Image>().sprite;
        CharacterClass characterClass = (CharacterClass)run.characterClass;
        // The title joins the level with the enum name of the stored class number.
        popupTitle.text = "等级" + run.level + " " + characterClass.ToString();

        popupNumbers = popupContent.transform.GetChild(1).GetComponent<Text>();
        // One value per line, in this order: xp, gold, encounters, tiles walked, score.
        popupNumbers.text = run.xp + "\n" + run.gold + "\n" + run.encounters + "\n" + run.tilesWalked + "\n" + run.score;

        popupCards = popupContent.transform.GetChild(3).GetComponent<Text>();
        string cardsText = "卡牌:\n" + run.cards;
        // Height grows by 45 per line of run.cards, and the header line is not counted. For
        // example, "A\nB\nC" gives 3 lines and addedHeight 135, which places the cards at y = -250
        // - 67.5 = -317.5 and makes the content 435 tall.
        int cardLines = run.cards.Split('\n').Length;
        popupCards.text = cardsText;
        float addedHeight = 45 * cardLines;

        RectTransform cardRectTransform = popupCards.GetComponent<RectTransform>();
        cardRectTransform.anchoredPosition = new Vector2(cardRectTransform.anchoredPosition.x, -250f - addedHeight / 2f);
        RectTransform contentRect = popupContent.GetComponent<RectTransform>();
        contentRect.sizeDelta = new Vector2(1f, 300f + addedHeight);

        Popup.SetActive(true);
    }

    public void BackButtonTapped()
    {
        StartCoroutine(BackButtonTappedCoroutine());
    }

    IEnumerator BackButtonTappedCoroutine()
    {
        animatePressButton(BackButton);
        yield return new WaitForSeconds(0.1f);
        BackToMenu();
        animateUnpressButton(BackButton);
    }

    public void SortButtonTapped()
    {
        StartCoroutine(SortButtonTappedCoroutine());
    }
    IEnumerator SortButtonTappedCoroutine()
    {
        animatePressButton(SortButton);
        yield return new WaitForSeconds(0.1f);
        // The order is toggled and the list rebuilt before the label updates, so label and order
        // agree once the wait is over.
        sortingByDate = !sortingByDate;
        updatePastRuns();
        updateSortButtonText();
        animateUnpressButton(SortButton);
    }

    /// <summary>
    /// The label text follows sortingByDate; this is called from Start and after each toggle.
    /// </summary>
    private void updateSortButtonText()
    {
        if (sortingByDate)
        {
            SortButton.transform.GetChild(0).GetComponent<Text>().text = "按分数\n排序";
        }
        else
        {
            SortButton.transform.GetChild(0).GetComponent<Text>().text = "按日期\n排序";
        }
    }

    private void animatePressButton(GameObject button)
    {
        float width = button.GetComponent<RectTransform>().sizeDelta.x;
        float height = button.GetComponent<RectTransform>().sizeDelta.y;
        float newWidth = width + ButtonPressWidthDelta;
        float newHeight = height + ButtonPressHeightDelta;
        button.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
        button.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
    }

    private void animateUnpressButton(GameObject button)
    {
        float width = button.GetComponent<RectTransform>().sizeDelta.x;
        float height = button.GetComponent<RectTransform>().sizeDelta.y;
        float newWidth = width - ButtonPressWidthDelta;
        float newHeight = height - ButtonPressHeightDelta;
        button.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, newWidth);
        button.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newHeight);
    }

    private void BackToMenu()
    {
        // Returns to the NewMenu scene with the same polling async load used above.
        StartCoroutine(LoadAsyncScene("NewMenu"));
    }

    IEnumerator LoadAsyncScene(string scene)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(scene);

        // Wait until the asynchronous scene fully loads
        while (!asyncLoad.isDone)
        {
            yield return new WaitForSeconds(0.5f);
        }
    }
}
