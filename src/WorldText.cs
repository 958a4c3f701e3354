/*
 * Spawns a floating text prefab at a world position, shows a gold gain or health loss there,
 * drifts it upward, then destroys it.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class WorldText : MonoBehaviour
{
    private TextMeshProUGUI text;

    public static WorldText MakeNewInstance(Transform parent, Vector3 position){
        GameObject newGameObject = (GameObject)Instantiate(Resources.Load("Prefabs/WorldText"));
        // Parents without keeping world position, then sets the world position directly, so the
        // given point holds whatever the parent's transform is.
        newGameObject.transform.SetParent(parent, false);
        newGameObject.transform.position = position;
        WorldText newScript = newGameObject.GetComponent<WorldText>();


        return newScript;
    }
    
    private void OnEnable()
    {
        // Runs during Instantiate when the prefab is active, so the Set methods work right after
        // MakeNewInstance.
        text = GetComponent<TextMeshProUGUI>();
    }

    public void StartAnimation() {
        StartCoroutine(AnimateSelf());
    }

    IEnumerator AnimateSelf(){
        Vector3 pos = transform.position;
        // Five steps of 0.05 raise the text 0.25 units over 0.5 s, and it then waits 1 s before
        // destroying itself.
        for (int i = 0; i < 5; i++) {
            pos.y += .05f;
            transform.position = pos;
            yield return new WaitForSeconds(.1f);
        }

        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
    }

    public void SetGoldGain(int gold){
        text.text = "+" + gold + " 金币! <sprite=1>";
        StartAnimation();
    }

    public void SetHealthLoss(int health){
        text.text = "-" + health + " 生命! <sprite=0>";
        StartAnimation();
    }
}
