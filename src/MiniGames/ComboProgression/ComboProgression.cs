/*
 * Counts consecutive hits and, once the count reaches a threshold in the combo table, triggers the
 * combo animation with that entry's localized phrase and colour. Overloads taking a world point
 * first move the parent to that point's screen position plus an offset. Restart clears the count
 * quietly, and the fail variant also shows the fail entry.
 */
using System.Linq;
using UnityEngine;

public class ComboProgression : MonoBehaviour
{
    [SerializeField]
    private ComboData[] comboInfo;

    [SerializeField]
    private ComboData failInfo;

    [SerializeField]
    private Vector3 displacement;

    [SerializeField]
    private I2.Loc.Localize localizeText;

    [SerializeField]
    private TMPro.TextMeshProUGUI text;

    [SerializeField]
    private Animator animatorCombo;

    private int consecutiveHits;

    //Llama a la animación y muestra el texto
    public void Hit(int nHits = 1)
    {
        consecutiveHits += nHits;

        // Takes the last entry whose threshold is met, so the array should be ordered by ascending
        // requiredHits. With thresholds 3, 5 and 10, a count of 6 picks 5. Below 3 it returns null
        // and nothing shows.
        ComboData info = comboInfo.LastOrDefault(data => consecutiveHits >= data.requiredHits);

        if (info != null)
        {
            animatorCombo.SetTrigger("in");
            localizeText.SetTerm(info.phrase);
            text.color = info.colorText;
        }
    }

    public void Hit(Vector3 origin, Camera camera = null, int nHits = 1)
    {
        // WorldToScreenPoint gives pixel coordinates, so the parent is placed in screen space. A
        // null camera falls back to the global main camera.
        transform.parent.position = GetDisplacedOriginPoisition(origin, camera == null ? BaseSystem.Get().globalReferences.MainCamera : camera);

        Hit(nHits);
    }

    //Reinicia el combo contador a 0
    public void Restart()
    {
        consecutiveHits = 0;

        // Clears any pending trigger so a queued combo animation does not play after the reset.
        animatorCombo.ResetTrigger("in");
    }

    public void RestartAndShowFail()
    {
        consecutiveHits = 0;

        animatorCombo.SetTrigger("in");

        localizeText.SetTerm(failInfo.phrase);
        text.color = failInfo.colorText;
    }

    public void RestartAndShowFail(Vector3 origin, Camera camera = null)
    {
        transform.parent.position = GetDisplacedOriginPoisition(origin, camera == null ? BaseSystem.Get().globalReferences.MainCamera : camera);

        RestartAndShowFail();
    }

    private Vector3 GetDisplacedOriginPoisition(Vector3 origin, Camera camera)
    {
        Vector3 displacedOrigin = origin + displacement;

        return camera.WorldToScreenPoint(displacedOrigin);
    }

    public void SetDisplacement(Vector3 _displacement)
    {
        displacement = _displacement;
    }

    [System.Serializable]
    private class ComboData
    {
        [I2.Loc.TermsPopup]
        public string phrase;
        public int requiredHits;
        public Color colorText = new Color32(237, 55, 142, 255);
    }
}
