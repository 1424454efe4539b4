using UnityEngine;

#if UNITY_EDITOR
using UnityEngine.SceneManagement;
using UnityEditor;
using UnityEditor.SceneManagement;
#endif

namespace Fenmetro
{
    public class MaterialReplacer : MonoBehaviour
    {
        [SerializeField] private Material _material;
        [SerializeField] private Renderer[] _exceptions;

        public void Replace()
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                Material[] materials = renderer.sharedMaterials;
                for (int i = 0; i < materials.Length; i++)
                {
                    if (!ExtArray.Contains(_exceptions, renderer))
                    {
                        materials[i] = _material;
                    }
                }

                renderer.sharedMaterials = materials;
            }
        }
    }

#if UNITY_EDITOR

    public class MaterialReplacerButton : MonoBehaviour
    {
        [MenuItem("CONTEXT/MaterialReplacer/Replace")]
        static void Replace(MenuCommand menuCommand)
        {
            // Get the object we called this on:
            MaterialReplacer mrObject = (MaterialReplacer)menuCommand.context;
            mrObject.Replace();

            EditorUtility.SetDirty(mrObject);
            EditorSceneManager.MarkSceneDirty(EditorSceneManager.GetActiveScene());
        }
    }
#endif

}
