/*
 * Equips the vanity item on the player's customization, saves its data, and completes inside
 * OnEnable itself.
 */
using UnityEngine;

public class EquipVanityItemNode : GameNode
{
    public VanityItem vanityItem;

    private void OnEnable()
    {
        MLPCustomization customization = GetCharacter().GetComponent<MLPCustomization>();
        customization.SetVanityItem(vanityItem, true);
        customization.dataObject.Save(null);

        onStepDone.Invoke(this);
    }
}
