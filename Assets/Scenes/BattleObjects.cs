using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle objects of the Floor scene, inactive until a battle: the battle camera, and the
/// battle overlay with CardManager on it (its activeSelf tells GameManager a battle is on) and the
/// battle UI under it. The overlay is a canvas drawn by the battle camera 100 units in front of it,
/// at z 90, the z where CardManager looks for the card play area. Cards and creatures are world
/// objects at the slots CardManager places them in, which the camera's size keeps on screen.
/// </summary>
public static class BattleObjects
{
    public static void Build(out GameObject battleOverlay, out GameObject battleCamera)
    {
        Camera camera = Make.Camera("Battle Camera", 5);
        battleCamera = camera.gameObject;
        battleCamera.SetActive(false);
        battleOverlay = Make.Canvas("Battle Overlay", camera);
        battleOverlay.GetComponent<Canvas>().planeDistance = 100;
        Transform o = battleOverlay.transform;
        CardManager manager = battleOverlay.AddComponent<CardManager>();
        manager.creatureCardOriginalScale = 1.5f;
        manager.playerCardScaleFactor = 1.25f;
        manager.creatureCardScaleFactor = 1.2f;

        manager.topPanel = Make.Image(o, "Top Panel", 0, 790, 1040, 300).gameObject;
        Make.Rect(manager.topPanel.transform, "Top Panel Icon", -400, 0, 200, 200).transform.localScale = Vector3.one * 100;
        Make.Text(manager.topPanel.transform, "Top Panel Text", "", 100, 0, 800, 280);

        // Drop an untargeted card here: the space over the hand.
        manager.cardPlayableArea = Make.Rect(o, "Card Play Area", 0, 125, 1080, 980);
        Make.Collider(manager.cardPlayableArea, 1080, 980);

        manager.playerHealth = Make.Rect(o, "Player Health", -340, -830, 300, 100);
        Make.Image(manager.playerHealth.transform, "Health Icon", -110, 0, 80, 80);
        Make.Text(manager.playerHealth.transform, "Current Health", "", -20, 0, 100, 100);
        Make.Text(manager.playerHealth.transform, "Health Slash", "/", 40, 0, 40, 100);
        Make.Text(manager.playerHealth.transform, "Max Health", "", 100, 0, 100, 100);
        manager.playerArmor = Make.Rect(o, "Player Armor", -70, -830, 200, 100);
        Make.Image(manager.playerArmor.transform, "Armor Icon", -50, 0, 80, 80);
        Make.Text(manager.playerArmor.transform, "Armor", "", 40, 0, 100, 100);
        Make.Image(o, "Energy Icon", 130, -830, 100, 100);
        manager.energyText = Make.Text(o, "Energy", "", 130, -830, 100, 100).gameObject;
        Image clock = Make.Image(o, "Clock", 390, -830, 180, 180);
        clock.sprite = Resources.Load<Sprite>("Clock");
        clock.gameObject.AddComponent<CircleCollider2D>().radius = 90;
        manager.clock = clock.gameObject;

        manager.infoPanel = InfoPanel(o, manager);
        manager.playerCardCanvas = Make.Stretch(o, "Player Card Canvas");
        Transform card = Make.Image(manager.playerCardCanvas.transform, "Player Card Panel", 0, 100, 800, 1100).transform;
        Make.Image(card, "Player Card Picture", 0, 250, 500, 500);
        Make.Text(card, "Player Card Name", "", 0, -100, 700, 100, 60);
        Make.Text(card, "Player Card Description", "", 0, -350, 700, 350);
        manager.playerCardCanvas.SetActive(false);

        manager.treasureCanvas = Make.Stretch(o, "Treasure Canvas");
        Make.Overlay(manager.treasureCanvas.transform, "Treasure Background", 0.8f);
        Make.Text(manager.treasureCanvas.transform, "Treasure Title", "胜利!", 0, 300, 800, 150, 80);
        Make.Text(manager.treasureCanvas.transform, "Treasure Gold", "", 0, 100);
        Make.Text(manager.treasureCanvas.transform, "Treasure Experience", "", 0, -50);
        manager.treasureCanvas.AddComponent<TreasureCanvasController>();
        manager.treasureCanvas.SetActive(false);
        manager.deathCanvas = Make.Stretch(o, "Death Canvas");
        manager.deathCanvas.SetActive(false);
        manager.celebrationCanvas = Make.Stretch(o, "Celebration Canvas");
        manager.celebrationCanvas.SetActive(false);

        manager.damageOverlay = Make.Overlay(o, "Damage Overlay", 0).gameObject;
        manager.damageOverlay.GetComponent<Image>().color = new Color(1, 0, 0, 0);
        manager.damageOverlay.SetActive(false);
        battleOverlay.SetActive(false);
    }

    /// <summary>
    /// The creature info panel, in the child order CardManager reads: 1 the holder of the creature's
    /// picture (holding one to replace), 2 name, 3 level, 5 the scroll view whose content holds the
    /// info text, 6 the close button.
    /// </summary>
    private static GameObject InfoPanel(Transform parent, CardManager manager)
    {
        Transform panel = Make.Image(parent, "Info Panel", 0, 150, 1000, 1400).transform;
        Make.Image(panel, "Info Frame", 0, 0, 1000, 1400);
        Transform holder = Make.Rect(panel, "Creature Picture", 0, 450, 300, 300).transform;
        Make.Object("Creature Picture Placeholder", holder);
        Make.Text(panel, "Creature Name", "", 0, 250, 800, 100, 60);
        Make.Text(panel, "Creature Level", "", 0, 160);
        Make.Image(panel, "Info Text Background", 0, -250, 900, 700);
        GameObject scroll = Make.Rect(panel, "Info Scroll View", 0, -250, 900, 700);
        Transform content = Make.Stretch(Make.Stretch(scroll.transform, "Viewport").transform, "Content").transform;
        scroll.AddComponent<ScrollRect>().content = (RectTransform)content;
        Make.Stretch(content, "Creature Info").AddComponent<TMPro.TextMeshProUGUI>();
        Make.Button(panel, "Close Info Button", "关闭", manager.CloseInfoPanel, 0, -650, 300, 100);
        panel.gameObject.SetActive(false);
        return panel.gameObject;
    }

    /// <summary>What the battle shows beyond texts: each creature's health bar and effect icons.</summary>
    public static void Describe(StringBuilder sb)
    {
        if (CardManager.Instance == null || !CardManager.Instance.gameObject.activeInHierarchy || CardManager.Instance.creatureCards == null) return;
        foreach (CreatureCard c in CardManager.Instance.creatureCards.Where(c => c.obj != null))
        {
            Vector3 p = c.obj.transform.position;
            sb.Append("creature ").Append(c.name).Append(" (").Append(c.obj.name).Append(") level ").Append(c.level)
                .Append(" health ").Append(c.currentHealth).Append('/').Append(c.maxHealth);
            foreach (Effect e in c.currentEffects) sb.Append(' ').Append(e.name).Append(' ').Append(e.magnitude);
            sb.Append(string.Format(CultureInfo.InvariantCulture, " at {0:F2} {1:F2}\n", p.x, p.y));
        }
    }
}
