/*
 * Swaps the texture on the poster's second material between a spoiled and a fixed version. The
 * choice comes from the "completed" flag in saved data, or FixPoster sets the fixed one directly.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class InteractablePoster : MonoBehaviour
{
    [SerializeField] MeshRenderer posterRenderer;
    [SerializeField] Texture spoiledTexture;
    [SerializeField] Texture fixedTexture;
    [SerializeField] private DataObject dataObject;
    private int propertyID = Shader.PropertyToID("Texture2D_092b474e8cb64121b343eff9c74f328d");

    public void OnData()
    {
        if (dataObject.data.TryGetValue("completed", out object value))
        {
            // When the key is present its value must be a bool; a missing key shows the spoiled
            // texture.
            posterRenderer.materials[1].SetTexture(propertyID, ((bool)dataObject.data["completed"]) ? fixedTexture : spoiledTexture);
        }
        else
        {
            posterRenderer.materials[1].SetTexture(propertyID, spoiledTexture);
        }
    }

    public void FixPoster()
    {
        posterRenderer.materials[1].SetTexture(propertyID, fixedTexture);
    }
}
