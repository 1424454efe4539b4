/*
 * Draws a value as a vertical fill: the fill's top edge is pushed below its anchor by the unfilled
 * share of the container height.
 */
using UnityEngine;

public class EvaluationBar : MonoBehaviour
{
    public RectTransform containerImage;
    public RectTransform fillImage;

    public void SetValue(float value)
    {
        var normalized = Mathf.Clamp01(value);
        // Value 0.25 in a 200-unit container gives distance 150, so offsetMax.y becomes -150.
        var distance = Mathf.Clamp((1f - normalized) * this.containerImage.rect.height, 0f, this.containerImage.rect.height);
        this.fillImage.offsetMax = new Vector2(this.fillImage.offsetMax.x, -distance);
    }

    public void AddValue(float deltaValue)
    {
        var delta = deltaValue * this.containerImage.rect.height;
        var height = Mathf.Clamp(this.fillImage.rect.height + delta, 0f, this.containerImage.rect.height);
        var invHeight = this.containerImage.rect.height - height;

        this.fillImage.offsetMax = new Vector2(this.fillImage.offsetMax.x, -invHeight);
    }
}
