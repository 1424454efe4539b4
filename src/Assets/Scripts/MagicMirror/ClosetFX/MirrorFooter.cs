/*
 * Highlights one icon in a row of section icons and shows only as many icons as the current
 * category has sections.
 */
using UnityEngine;
using UnityEngine.UI;

public class MirrorFooter : MonoBehaviour
{
    public Color selectedColor;
    public Color unselectedColor;

    public Image[] sectionIcons;

    int currentSection;

    public void SwapSection(int newSection)
    {
        sectionIcons[currentSection].color = unselectedColor;
        currentSection = newSection;
        sectionIcons[currentSection].color = selectedColor;
    }


    /// <summary>
    /// Resets to section 0 and recolours every icon. With totalSections of zero, icon 0 is still
    /// highlighted but hidden.
    /// </summary>
    internal void OnCategoryEnabled(int totalSections)
    {
        currentSection = 0;

        for (int i = 0; i < sectionIcons.Length; i++)
        {
            var show = i < totalSections;
            sectionIcons[i].gameObject.SetActive(show);
            sectionIcons[i].color = unselectedColor;
        }

        sectionIcons[currentSection].color = selectedColor;
    }
}
