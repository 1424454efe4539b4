/*
 * An options menu for the main screen. It hides the Xbox user panel on enable, hides the back
 * button while animated in and shows it on the way out. Each time it gains focus, it writes the
 * app version.
 */
using Fenmetro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainMenu : OptionsMenu
{
	[SerializeField] private GameObject backButton = default;
	[SerializeField] private Text versionNumber = default;

    [SerializeField] private MenuXboxUser xboxUser;

    private void OnEnable()
    {
        xboxUser.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
    }

    public override void OnAnimationIn()
    {
        base.OnAnimationIn();
        backButton.SetActive(false);
    }

    public override void OnAnimationOut()
    {
        base.OnAnimationOut();
        backButton.SetActive(true);
    }

    public override void Focus()
    {
        base.Focus();
        versionNumber.text = "v: "+ Application.version;
    }

    private void OnChangeAccount(bool down)
    {
    }
}
