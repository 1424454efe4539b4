// Stand-in for Unity's UnityEngine.Assertions namespace: the game names it in usings and calls no assertion.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
