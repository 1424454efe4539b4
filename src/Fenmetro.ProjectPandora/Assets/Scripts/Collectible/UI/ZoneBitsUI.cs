/*
 * Shows the zone's bit total as "current/max", where current is the manager's count plus the bits
 * already won in the zone's minigames. It reads the maximum and minigame bits once on Awake and
 * redraws on each MagicBitAddedToManager event, also firing an "add" animation trigger.
 */
using System.Collections.Generic;
using Fenmetro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ZoneBitsUI : GameNode
{
    [SerializeField]
    private Text bitsText;
    [SerializeField]
    private Animator bitsAnimator;

    private CollectibleManager collectibleManager;
    private int zoneMinigameBits;

    private string maxBitsText = string.Empty;
    private void Awake()
    {
        collectibleManager = this.GetResource<CollectibleManager>();
        // Registration comes before the manager check, so the handler can be called while
        // collectibleManager is null; OnBitsChanged guards against that.
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<MagicBitAddedToManager>(OnBitsChanged);

        if (!collectibleManager)
        {
            this.gameObject.SetActive(false);
            return;
        }

        // Minigame bits are read once here and then stay fixed for the life of this UI.
        zoneMinigameBits = GetWonMinigameBits();
        maxBitsText = collectibleManager.GetMaxZoneBits().ToString();
        UpdateBitsText(collectibleManager.GetCurrentBitsAmount());
    }

    private void OnDestroy()
    {
        BaseSystem eventSystem = NonPersistentSingleton<BaseSystem>.Get();
        if (null != eventSystem)
        {
            eventSystem.eventManager.Unregister<MagicBitAddedToManager>(OnBitsChanged);
        }
    }

    private void OnBitsChanged(MagicBitAddedToManager bitsAdded)
    {
        if (collectibleManager != null)
        {
            if (bitsAnimator)
            {
                bitsAnimator.SetTrigger("add");
            }
            UpdateBitsText(collectibleManager.GetCurrentBitsAmount());
        }
    }

    /// <summary>
    /// Sums the bits won in each of the manager's minigames, reading the stored score from the
    /// "ScoresDataObject". A minigame with no stored entry passes 0 stars. If that resource is
    /// missing, the result is 0.
    /// </summary>
    private int GetWonMinigameBits()
    {
        int totalMinigameBits = 0;
        // iterate over all the mini game scores on the zone
        var minigameScoresObject = this.GetResource<DataObject>("ScoresDataObject");
        if(minigameScoresObject)
        {
            foreach(var storedMinigame in collectibleManager.zoneMinigameStarScores)
            {
                var jsonScoresObject = minigameScoresObject.GetObject();
                var totalStarsWon = 0;
                if(jsonScoresObject.ContainsKey(storedMinigame.keyId))
                {
                    // recibimos el int que es el indicador de estrellas, no podemos usar el mismo enum por que tenemos que descomponer el valor en bits
                    totalStarsWon = MiniJSON.Json.GetInt(jsonScoresObject[storedMinigame.keyId] as Dictionary<string, object>, "score");
                }
                // aqui se calculan las cantidad de magic bits que ha ganado el usuario en ese minijuego
                totalMinigameBits += storedMinigame.GetWonMagicBits(totalStarsWon);
            }
        }

        return totalMinigameBits;        
    }

    private void UpdateBitsText(int bitsValue)
    {
        // With 5 minigame bits and a count of 12, the text shows "17/" followed by the baked
        // maximum.
        int totalBits = zoneMinigameBits + bitsValue;
        bitsText.text = string.Format("{0}/{1}", totalBits, maxBitsText);
    }
}
