/*
 * Shows the bit count from LevelUI, optionally as "count/required" against a vanity item's
 * requiredBits. It draws the text once on Awake and again each time OnBitsChanged fires, and it
 * unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class TotalBitsUI : GameNode
{
    [SerializeField]
    private Text bitsText;

    [SerializeField]
    private VanityItem maxBitsUnlock;

    [SerializeField]
    private bool showMaxBits = true;

    private LevelUI levelUI;

    private void Awake()
    {
        // Without a LevelUI resource, the object disables itself and never subscribes.
        levelUI = this.GetResource<LevelUI>();
        if (!levelUI)
        {
            this.gameObject.SetActive(false);
            return;
        }

        UpdateBitsText(levelUI.GetAmountOfBits());
        levelUI.OnBitsChanged += UpdateBitsText;
    }

    private void OnDestroy()
    {
        if (null != levelUI)
        {
            levelUI.OnBitsChanged -= UpdateBitsText;
        }
    }

    private void UpdateBitsText(int bitsValue)
    {
        if (showMaxBits)
        {
            // With 12 bits and 50 required, the text reads "12/50".
            bitsText.text = string.Format("{0}/{1}", bitsValue, maxBitsUnlock.requiredBits);
            return;
        }

        bitsText.text = string.Format("{0}", bitsValue);
    }
}
