/*
 * Switches a character's horns, wings and rollerblade props, and sets blend-shape weights on the
 * hair and body meshes. EnableRollerblades is the main path: it shows or hides the roller parts,
 * hides equipped HEAD-slot items, changes the body and hair blend shapes, sets animator
 * parameters, and then raises OnRollersEnabled. With equipAnimation the visual changes are delayed
 * 0.25 s through BaseSystem's asyncUtils, while the animator parameters are set at once so the
 * equip animation starts before the props appear.
 */
using Fenmetro;
using UnityEngine;

public class BuiltinProps : MonoBehaviour
{
    public Animator characterAnimator;

    public GameObject[] horns;

    public GameObject[] unflodedWings;
    public GameObject[] foldedWings;

    public GameObject[] rollerProps;

    public SkinnedMeshRenderer[] hairs;
    public SkinnedMeshRenderer[] body;

    public MLPCustomization mlpCustomization;
    /// <summary>
    /// Limits the equipped-item visibility changes to the HEAD slot.
    /// </summary>
    CustomizationSlot[] customizationFilter = { CustomizationSlot.HEAD };

    /// <summary>
    /// Starts with an empty handler so invoking it does nothing harmful when no subscriber exists;
    /// the ?. also covers it being set to null later.
    /// </summary>
    public System.Action<bool> OnRollersEnabled = a => { };

    /// <summary>
    /// The flag is inverted here: EnableUnfolded(true) passes folded = false, so the unfolded wings
    /// show.
    /// </summary>
    public void EnableUnfolded(bool enable)
    {
        EnableWings(!enable);
    }

    /// <summary>
    /// Also hides the horns, so wings and horns switch off together.
    /// </summary>
    public void DisableWings()
    {
        foreach(var hornObject in horns)
        {
            hornObject.SetActive(false);
        }

        foreach (var wingObject in unflodedWings)
        {
            wingObject.SetActive(false);
        }
        foreach (var wingObject in foldedWings)
        {
            wingObject.SetActive(false);
        }
    }

    /// <summary>
    /// Horns are always shown, and exactly one of the two wing sets is active.
    /// </summary>
    private void EnableWings(bool folded)
    {
        foreach (var hornObject in horns)
        {
            hornObject.SetActive(true);
        }

        foreach (var wingObject in unflodedWings)
        {
            wingObject.SetActive(!folded);
        }
        foreach (var wingObject in foldedWings)
        {
            wingObject.SetActive(folded);
        }
    }

    public bool IsRollersEnabled()
    {
        // Only the first roller part is checked, so the array must not be empty.
        // EnableRollerblades keeps all parts in the same state.
        return rollerProps[0].activeSelf;
    }

    /// <summary>
    /// Returns the new state: true means the rollerblades are now on.
    /// </summary>
    public bool ToggleRollerblades(bool equipAnimation = true)
    {
        bool toggle = !IsRollersEnabled();

        EnableRollerblades(toggle, equipAnimation);
        return toggle;
    }

    /// <summary>
    /// Inside the equipAnimation branch the ternaries always pick RollerbladesEquip or
    /// RollerbladesUnequip, and in the other branch they always pick the Cut triggers.
    /// </summary>
    public void EnableRollerblades(bool enable = true, bool equipAnimation = false)
    {
        if (equipAnimation)
        {
            var bs = BaseSystem.Get();

            foreach(var rollersPart in rollerProps)
            {
                // Each part gets its own delayed action, and each closure captures its own foreach
                // variable, so every part changes.
                bs.asyncUtils.DelayedAction(delegate
                {
                    rollersPart.SetActive(enable);

                }, 0.25f, true);
            }

            bs.asyncUtils.DelayedAction(delegate
            {
                // Equipped head items are hidden while the rollers are on and shown again when
                // they come off.
                mlpCustomization.ToggleEquippedItemsVisibility(!enable, customizationFilter);

            }, 0.25f, true);

            bs.asyncUtils.DelayedAction(delegate
            {
                ToggleBodyRollers(!enable);

            }, 0.25f, true);

            characterAnimator.SetBool("Rollerblades", enable);

            if (enable)
            {
                characterAnimator.SetTrigger(equipAnimation ? "RollerbladesEquip" : "RollerbladesEquipCut");
                bs.asyncUtils.DelayedAction(delegate
                {
                    ToggleHairBlendShape(enable);

                }, 0.25f, true);
            }
            else
            {
                characterAnimator.SetTrigger(equipAnimation ? "RollerbladesUnequip" : "RollerbladesUnequipCut");

                // When removing the rollers, the hair blend shape is reset only if no head item is
                // equipped; otherwise the hair keeps its current shape.
                if (null == mlpCustomization.GetEquippedItem(CustomizationSlot.HEAD))
                {
                    bs.asyncUtils.DelayedAction(delegate
                    {
                        ToggleHairBlendShape(enable);

                    }, 0.25f, true);
                }
            }
        }
        else
        {
            var bs = BaseSystem.Get();

            foreach (var rollersPart in rollerProps)
            {
                rollersPart.SetActive(enable);
            }

            mlpCustomization.ToggleEquippedItemsVisibility(!enable, customizationFilter);
            ToggleBodyRollers(!enable);

            characterAnimator.SetBool("Rollerblades", enable);

            if (enable)
            {
                characterAnimator.SetTrigger(equipAnimation ? "RollerbladesEquip" : "RollerbladesEquipCut");
                ToggleHairBlendShape(enable);
            }
            else
            {
                characterAnimator.SetTrigger(equipAnimation ? "RollerbladesUnequip" : "RollerbladesUnequipCut");

                if (null == mlpCustomization.GetEquippedItem(CustomizationSlot.HEAD))
                {
                    ToggleHairBlendShape(enable);
                }
            }
        }

        OnRollersEnabled?.Invoke(enable);
    }

    public void ToggleHairBlendShape(bool enable)
    {
        // Enabling sets shape 0 on every hair mesh to full weight, 100, and disabling sets it back
        // to 0.
        float val = enable ? 100f : 0f;

        foreach (var hair in hairs)
        {
            hair.SetBlendShapeWeight(0, val);
        }
    }

    public void ToggleBodyRollers(bool enable)
    {
        // The flag is inverted: EnableRollerblades passes !enable, so rollers on becomes false
        // here and the weight is 100.
        float val = enable ? 0f : 100f;

        int c = 0;
        foreach (var b in body)
        {
            // The fourth renderer, index 3, uses blend shape 0, and all the others use shape 72.
            if (c == 3)
            {
                b.SetBlendShapeWeight(0, val);
            }
            else
            {
                b.SetBlendShapeWeight(72, val);
            }

            c++;
        }
    }

    /// <summary>
    /// Turns the hair GameObjects on or off instead of changing their blend weights.
    /// </summary>
    internal void ToggleHair(bool v)
    {
        foreach (var h in hairs)
        {
            h.gameObject.SetActive(v);
        }
    }
}
