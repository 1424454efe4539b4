/*
 * Holds two private references to tutorial controllers, one named for controllers and one for
 * keyboard.
 */
using UnityEngine;

public class StadiaTutorialHandler : StadiaHandler
{
    private StadiaTutorialController controllerTutorial;
    private StadiaTutorialController keyboardTutorial;
}
