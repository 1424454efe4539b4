/*
 * Shows one vanity item in a selection grid: its image, lock state, bits price and equipped mark.
 * It also passes the equip and unlocked state to the inherited select animator.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Fenmetro;
using DG.Tweening;

public class SelectableItem : Selectable
{
    public VanityItem vanityItem;
    public Image itemImage;
    public Image lockedImage;
    public Image outlineImage;
    public TextMeshProUGUI lockedText;
    public GameObject equippedMark;
    public bool unlocked;


    void Awake()
    {
        // Only bits items get a price label, and it is set once from requiredBits.
        if(vanityItem.unlockMethod == VanityItem.UnlockMethod.BITS)
         lockedText.text = vanityItem.requiredBits.ToString();
    }

    public void Equip()
    {
        equippedMark.SetActive(true);
        selectAnimator.SetTrigger("equip");
    }

    public void UnEquip()
    {
        equippedMark.SetActive(false);
    }

    private void OnEnable()
    {
        selectAnimator.SetBool("unlocked", unlocked);
    }

    public void SetUnlockState(bool value)
    {
        itemImage.enabled = value;
        unlocked = value;

        if (vanityItem.unlockMethod != VanityItem.UnlockMethod.BITS) return;

        // Unlocking hides the price label's parent panel; items with other unlock methods skip
        // this step.
        lockedText.transform.parent.gameObject.SetActive(!value);
    }
}
