using UnityEngine;

public class EquipVanityItemNode : GameNode
{
    public VanityItem vanityItem;

    private void OnEnable()
    {
        ZALVEVELCustomization customization = GetCharacter().GetComponent<ZALVEVELCustomization>();
        customization.SetVanityItem(vanityItem, true);
        customization.dataObject.Save(null);

        onStepDone.Invoke(this);
    }
}
