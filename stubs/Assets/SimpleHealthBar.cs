// Stand-in for the SimpleHealthBar asset-store package: the bar keeps its fill fraction.
using UnityEngine;

public class SimpleHealthBar : MonoBehaviour
{
    public float targetFill = 1;

    public void UpdateBar(float currentValue, float maxValue)
    {
        targetFill = maxValue <= 0 ? 0 : Mathf.Clamp(currentValue / maxValue, 0, 1);
    }
}
