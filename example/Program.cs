/*
 * Boots the base and main systems, registers BuildMenuScene as the builder for "MenuScene", loads
 * that scene, then runs 1/60-second frames until the frame count (first argument, else 600) runs
 * out or a quit is requested.
 */
using System;

namespace Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
            Scenes.Boot();
            StandIn.Engine.sceneContents["MenuScene"] = () => Scenes.BuildMenuScene();
            UnityEngine.SceneManagement.SceneManager.LoadScene("MenuScene");
            for (int i = 0; i < frames && !StandIn.Engine.quitRequested; i++)
            {
                StandIn.Engine.Frame(1f / 60f);
            }
            return 0;
        }
    }
}
