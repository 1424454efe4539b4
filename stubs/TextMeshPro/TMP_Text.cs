// Stand-in for TextMeshPro (namespace TMPro): TMP_Text keeps its text, colour and sprite asset.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_SpriteAsset : ScriptableObject
    {
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string _text = "";

        [field: SerializeField] public TMP_SpriteAsset spriteAsset { get; set; }

        public virtual string text
        {
            get => _text;
            // Only stores the string; TextMeshPro also flags the mesh to be rebuilt.
            set => _text = value;
        }

        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public void SetText(string sourceText, bool syncTextInputBox = true)
        {
            text = sourceText;
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
