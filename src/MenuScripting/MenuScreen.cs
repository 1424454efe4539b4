using UnityEngine;

public class MenuScreen : Focusable
{

    //---ATTRIBUTES
    //---EXTERNAL
    public MenuScreen parent;
    [SerializeField]
    GameObject activationPivote;
    public bool showBackground;
    public Animator animator;

    //---METHODS
    //Sets a new MenuScreen as current
	public virtual void SetCurrent(MenuScreen next)
    {
        parent.SetCurrent(next); //The mainmenu sets the new current
    }

    //Makes this class as the next one to show
    public virtual void SetAsCurrent()
    {
        SetCurrent(this);
    }

    //Back to the parent screen
    public virtual void Back()
    {
        SetCurrent(parent);
    }

    public virtual void OnPauseClicked()
    {
        if(null != parent)
            parent.OnPauseClicked();
    }

    //Shows or disables the screen
    public virtual void Show(bool show)
    {
        if(activationPivote)
            activationPivote.SetActive(true);
        animator.SetBool("in", show);
    }


    //Says to the parent screen that show the current screen
    public virtual void ShowCurrent()
    {
        parent.ShowCurrent();
    }

    public virtual void OnAnimationOut()
    {
        ShowCurrent();
    }

    public virtual void OnAnimationIn()
    {
        Focus();
    }
}
