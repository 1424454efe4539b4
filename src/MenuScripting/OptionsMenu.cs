/*
 * Menu screen that hands focus to its Selectables group and reselects that group's current entry.
 */
using Fenmetro;
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenu : MenuScreen
{
    //These screen uses selectables
    public Selectables selectables;

    public override void Focus()
    {
        selectables.Focus();
        selectables.SetSelection(selectables.current, false, false);
    }
}
