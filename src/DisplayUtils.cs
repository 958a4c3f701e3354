/*
 * Builds a card thumbnail under a given parent: a root object with a 400x120 collider, a
 * background image loaded from Resources, a name and description block from a prefab, and a small
 * image whose sprite is copied from the card's own prefab. The caller gets the root back and can
 * keep the collider for hit testing or have it removed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayUtils : MonoBehaviour {
    public static GameObject BuildCardThumbnail(Transform parent, PlayerCard playerCard, Vector3 position, bool destroyCollider) {

        GameObject card = new GameObject(playerCard.name);
        card.AddComponent<RectTransform>();
        card.transform.SetParent(parent);
        card.transform.localScale = Vector3.one;
        card.transform.localPosition = position;
        // The collider is added before the children so its 400x120 size matches the background's
        // sizeDelta and covers the whole thumbnail.
        card.AddComponent<BoxCollider2D>();
        BoxCollider2D cardCollider = card.GetComponent<BoxCollider2D>();
        cardCollider.size = new Vector2(400, 120);

        // Create the background
        GameObject background = new GameObject("Background");
        background.AddComponent<RectTransform>();
        background.transform.SetParent(card.transform);
        background.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 120);
        background.transform.localScale = Vector3.one;
        background.transform.localPosition = Vector3.zero;
        background.AddComponent<Image>();

        Texture2D backgroundImage = Resources.Load("Deck/Background") as Texture2D;
        // The sprite covers the full texture with its pivot at the bottom-left corner.
        Sprite backgroundSprite = Sprite.Create(backgroundImage, new Rect(Vector2.zero, new Vector2(backgroundImage.width, backgroundImage.height)), Vector2.zero);
        background.GetComponent<Image>().sprite = backgroundSprite;

        // Create the name, energy, and description
        GameObject nameDescription = (GameObject)Instantiate(Resources.Load("Deck/NameDescription"), card.transform);

        // Relies on the NameDescription prefab holding the name Text at child 0 and the
        // description Text at child 1; a different child order would fill the wrong fields.
        Text name = nameDescription.transform.GetChild(0).GetComponent<Text>();
        Text description = nameDescription.transform.GetChild(1).GetComponent<Text>();

        name.text = playerCard.name + "  " + playerCard.EnergyCostStr;
        description.text = playerCard.GetDescription();

        // Adjust the name to make the image sprite appear right after it
        Transform energy = name.transform.GetChild(0);
        int MAX_POSITION = 167;
        // Offsets the icon by the text width and caps it at 167: a width of 200 gives -119 + 200 =
        // 81, while 300 would give 181 and is clamped to 167.
        int energyPosition = (int)Mathf.Min(MAX_POSITION, -119 + name.preferredWidth);
        energy.localPosition = new Vector3(energyPosition, 0, 0);
    
        // Create the sprite container
        GameObject imageContainer = new GameObject("Image");
        imageContainer.AddComponent<RectTransform>();
        imageContainer.transform.SetParent(card.transform);
        imageContainer.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 50);
        imageContainer.transform.localScale = Vector3.one;
        imageContainer.transform.localPosition = new Vector3(-160, 0, 0);
        imageContainer.AddComponent<Image>();

        // Instantiate the card prefab just to steal its sprite
        GameObject prefab = (GameObject)Instantiate(Resources.Load("Cards/" + playerCard.prefab), card.transform);  
        // Copies the sprite from the first child's SpriteRenderer, so the image keeps its sprite
        // after the temporary prefab instance is destroyed on the next line.
        imageContainer.GetComponent<Image>().sprite = Instantiate(prefab.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite);
        Destroy(prefab);

        // If we don't want a collider, destroy it
        if (destroyCollider) {
            Destroy(card.GetComponent<BoxCollider2D>());
        }

        return card;
    }
}
