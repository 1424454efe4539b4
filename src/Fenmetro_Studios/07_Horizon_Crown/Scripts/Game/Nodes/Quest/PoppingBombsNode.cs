/*
 * On enable, places the bombs at the character, makes them follow its body and pops them. It
 * reports done when they are thrown.
 */
using UnityEngine;

public class PoppingBombsNode : GameNode
{
    public PoppingBombs poppingBombs;

    void OnEnable()
    {
        var character = GetCharacter();

        poppingBombs.followingObject = character.bodyController.body;
        poppingBombs.transform.position = character.transform.position;

        poppingBombs.onThown += OnBombsThrown;
        poppingBombs.PopBombs();
    }

    void OnDisable()
    {
        poppingBombs.onThown -= OnBombsThrown;
    }

    void OnBombsThrown()
    {
        onStepDone(this);
    }
}
