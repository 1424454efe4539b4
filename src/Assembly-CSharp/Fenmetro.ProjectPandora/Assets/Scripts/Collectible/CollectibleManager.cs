/*
 * Tracks which collectibles in a zone have been taken and how many magic bits the player holds,
 * storing every taken flag as characters of one status string. BakeIDs, run from the editor
 * context menu, numbers the magic bits, pinatas, plants and tables found under the parent, totals
 * the bits the zone can give and builds a blank status string whose sections follow that same
 * order. At runtime OnData loads the string and bit count from the DataObject and applies them.
 * Collection events then flip single flags through the Update methods, and SaveCollectableStatus
 * writes both values back into the data object's dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.AI;
using Fenmetro;
using System.Text;
using System.Linq;

/// <summary>
/// Marker event with no data, raised once each time the manager's bit count goes up by one;
/// ZoneBitsUI listens for it to refresh its text.
/// </summary>
public class MagicBitAddedToManager : IEvent
{

}

/// <summary>
/// Raised at the end of OnData, carrying the bit count that was loaded, or the serialized count if
/// nothing was saved.
/// </summary>
public class MagicBitsLoaded : IEvent
{
    public int amountOfBits;

    public MagicBitsLoaded(int amountOfBits)
    {
        this.amountOfBits = amountOfBits;
    }
}


public class CollectibleManager : MonoBehaviour, IHandles<Event_MagicBitCollected>, IHandles<Event_PinataCollected>, IHandles<Event_MagicPlantCollected>
{
    /// <summary>
    /// Holds the saved dictionary; OnData and SaveCollectableStatus read and write its "cstatus"
    /// and "mbits" keys.
    /// </summary>
    [SerializeField]
    private DataObject dataObject;

    [SerializeField]
    private List<MagicBit> magicBits;

    [SerializeField]
    private List<Pinata> pinatas;

    [SerializeField]
    private List<MagicPlant> plants;

    [SerializeField]
    private List<UnicyclingTable> tables;

    /// <summary>
    /// Four sections in order (magic bits, pinatas, plants, tables), each character holding six
    /// taken flags; its length comes from BakeIDs or from the loaded save.
    /// </summary>
    [SerializeField]
    private string allCollectiblesStatus;

    /// <summary>
    /// Character count of each section, set by BakeIDs; the later sections' start offsets are sums
    /// of these sizes, so they must match the layout of any saved string.
    /// </summary>
    [SerializeField]
    private int magicBitsStatusSize;
    [SerializeField]
    private int pinatasStatusSize;
    [SerializeField]
    private int plantsStatusSize;
    [SerializeField]
    private int tablesStatusSize;

    /// <summary>
    /// Total bits the zone can give, computed only in BakeIDs and reported by GetMaxZoneBits and
    /// onMaxBitsSet.
    /// </summary>
    [SerializeField]
    int maxBitsToCollect = 0;
    [SerializeField]
    int currentBitsCollected = 0;

    /// <summary>
    /// Both callbacks start as no-op lambdas, so they can be invoked without a null check.
    /// </summary>
    public System.Action<int> onMaxBitsSet = (_) => { };
    public System.Action<int> onCollected = (_) => { };

    /// <summary>
    /// Searches the parent's children, inactive ones included, and gives each object its position
    /// in its list as its ID, so reordering the hierarchy and baking again changes which flag each
    /// object owns.
    /// </summary>
    [ContextMenu("Bake IDs")]
    public void BakeIDs()
    {
        // Magic Bits
        magicBits = transform.parent.gameObject.GetComponentsInChildren<MagicBit>(true).ToList();
        // Reset before summing so a second bake does not add onto the previous total.
        maxBitsToCollect = 0;
        for (int i = 0; i < magicBits.Count; i++)
        {
            magicBits[i].ID = i;
        }
        // Each loose magic bit adds one to the maximum.
        maxBitsToCollect += magicBits.Count;

        // Pinatas
        pinatas = transform.parent.gameObject.GetComponentsInChildren<Pinata>(true).ToList();
        for (int i = 0; i < pinatas.Count; i++)
        {
            pinatas[i].ID = i;
            maxBitsToCollect += pinatas[i].HowManyMagicBits;
        }

        // Plants
        plants = transform.parent.gameObject.GetComponentsInChildren<MagicPlant>(true).ToList();
        for (int i = 0; i < plants.Count; i++)
        {
            plants[i].ID = i;
            // Plants and tables add what the SpawnMagicBitsNode under their conditionalFlow
            // spawns.
            var spawnMagicBitsNode = plants[i].conditionalFlow.GetComponentInChildren<SpawnMagicBitsNode>(true);
            maxBitsToCollect += spawnMagicBitsNode.HowManyMagicBits;
        }

        // Tables
        tables = transform.parent.gameObject.GetComponentsInChildren<UnicyclingTable>(true).ToList();
        for (int i = 0; i < tables.Count; i++)
        {
            tables[i].ID = i;
            var spawnMagicBitsNode = tables[i].conditionalFlow.GetComponentInChildren<SpawnMagicBitsNode>(true);
            maxBitsToCollect += spawnMagicBitsNode.HowManyMagicBits;
        }

        var magicBitRewardsType2 = transform.parent.gameObject.GetComponentsInChildren<MagicBitsReward_2>(true).ToList();

        foreach (var reward in magicBitRewardsType2)
        {
            maxBitsToCollect += reward.magicBitsAmount;
        }

        var magicBitRewards = transform.parent.gameObject.GetComponentsInChildren<MagicBitsReward>(true).ToList();

        foreach (var reward in magicBitRewards)
        {
            maxBitsToCollect += reward.magicBitsAmount;
        }

        // The bronze, silver and gold rewards of every minigame are all added, so the maximum
        // counts every tier as earned.
        foreach (var score in zoneMinigameStarScores)
        {
            maxBitsToCollect += score.bronzeScore.magicBitsReward;
            maxBitsToCollect += score.silverScore.magicBitsReward;
            maxBitsToCollect += score.goldScore.magicBitsReward;
        }

        // allCollectibleStatus
        allCollectiblesStatus = string.Empty;
        // Six flags per character, rounded up: 14 magic bits need ceil(14 / 6.0) = 3 characters,
        // leaving 4 flags unused.
        magicBitsStatusSize = Mathf.CeilToInt(magicBits.Count / (float)codeBitSize);
        for (int i = 0; i < magicBitsStatusSize; i++)
        {
            // code[0] has index 0, so every flag in the new string starts cleared.
            allCollectiblesStatus += code[0];
        }

        pinatasStatusSize = Mathf.CeilToInt(pinatas.Count / (float)codeBitSize);
        for (int i = 0; i < pinatasStatusSize; i++)
        {
            allCollectiblesStatus += code[0];
        }

        plantsStatusSize = Mathf.CeilToInt(plants.Count / (float)codeBitSize);
        for (int i = 0; i < plantsStatusSize; i++)
        {
            allCollectiblesStatus += code[0];
        }

        tablesStatusSize = Mathf.CeilToInt(tables.Count / (float)codeBitSize);
        for (int i = 0; i < tablesStatusSize; i++)
        {
            allCollectiblesStatus += code[0];
        }
    }

    /// <summary>
    /// Hooks all four collection events; OnDestroy removes the same four handlers.
    /// </summary>
    private void Awake()
    {
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_MagicBitCollected>(Handle);
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_PinataCollected>(Handle);
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_MagicPlantCollected>(Handle);
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<Event_UnicyclingTableCollected>(Handle);
    }

    public void DisplayMagicBits(bool display)
    {
        foreach (var magicBit in magicBits)
        {
            // Unity's overloaded null check also skips entries whose objects have been destroyed.
            if (null != magicBit)
            {
                if (display)
                {
                    magicBit.gameObject.SetActive(display);
                    magicBit.animator.Play("MagicBit_appear01_AN", -1, 0f);
                    magicBit.hideOffCamera.ActivateHideOnCamera();
                    magicBit.followTrigger.GetComponent<Collider>().enabled = true;
                }
                else
                {
                    // Hiding plays the disappear animation and disables the follow trigger but
                    // leaves the GameObject active, whereas pinatas are simply toggled on or off.
                    magicBit.hideOffCamera.DeactivateHideOnCamera();
                    magicBit.animator.Play("MagicBit_disappear01_AN", -1, 0f);
                    magicBit.followTrigger.GetComponent<Collider>().enabled = false;
                }
            }
        }

        foreach (var pinata in pinatas)
        {
            if (null != pinata) pinata.gameObject.SetActive(display);
        }
    }

    public void OnData()
    {
        var jsonObject = dataObject.GetObject();
        // The maximum is reported first, even when GetObject returns null.
        onMaxBitsSet(maxBitsToCollect);

        if (jsonObject != null)
        {
            if (jsonObject.ContainsKey("cstatus"))
            {
                allCollectiblesStatus = jsonObject["cstatus"].ToString();
                // Only magic bits read their flags here; the other three kinds are applied in the
                // "mbits" branch below.
                SetAllMagicBitsStatus();
            }
            else
            {
                // With no saved status, the baked blank string is stored so the key exists for
                // later saves.
                jsonObject.Add("cstatus", allCollectiblesStatus);
            }

            if (jsonObject.ContainsKey("mbits"))
            {
                currentBitsCollected = int.Parse(jsonObject["mbits"].ToString());
                // Pinata, plant and table flags are applied only when a saved bit count exists.
                SetAllPinatasStatus();
                SetAllPlantStatus();
                SetAllTableStatus();
            }
            else
            {
                jsonObject.Add("mbits", currentBitsCollected);
            }
        }
        // Raised whether or not any data was found.
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Raise(new MagicBitsLoaded(currentBitsCollected));
    }

    #region Collectibles Status
    /// <summary>
    /// Sets or clears one magic bit's flag. For ID 13 the character index is 13 / 6 = 2 and the bit
    /// is 13 % 6 = 1; the character's position in code gives its six-bit value.
    /// </summary>
    private void UpdateMagicBitsStatus(int ID, bool status)
    {
        if (ID != -1)
        {
            var index = ID / codeBitSize;
            var bit = ID % codeBitSize;
            var value = code.IndexOf(allCollectiblesStatus[index]);

            // Bit 0 is the highest of the six positions. For bit 1 the mask is 1 << (6 - 1 - 1) =
            // 16, so setting it on value 0 gives 16, written back as code[16].
            int newValue = status ? value | (1 << (codeBitSize - 1 - bit))
                                    : value & ~(1 << (codeBitSize - 1 - bit));


            StringBuilder modifiedString = new StringBuilder(allCollectiblesStatus);
            modifiedString[index] = code[newValue];
            allCollectiblesStatus = modifiedString.ToString();

            // Dropping the entry keeps DisplayMagicBits from showing or hiding a bit that has
            // already been taken.
            magicBits.RemoveAll(t => t.ID == ID);
        }
        // An ID of -1 skips the flag write, but the bit count still goes up and the status is
        // still saved.
        UpdateCurrentBits();
        SaveCollectableStatus();
    }
    /// <summary>
    /// Applies each stored flag to its object, then drops entries whose collected field is true,
    /// leaving only objects still in play.
    /// </summary>
    private void SetAllMagicBitsStatus()
    {
        for (int i = 0; i < magicBits.Count; i++)
        {
            magicBits[i].SetMagicBitStatus(GetMagicBitStatus(magicBits[i].ID));
        }
        magicBits.RemoveAll(t => t.collected);
    }

    private bool GetMagicBitStatus(int ID)
    {
        var index = ID / codeBitSize;
        var bit = ID % codeBitSize;
        var value = code.IndexOf(allCollectiblesStatus[index]);

        // The mask is always positive, so ">= 1" is a nonzero test.
        var result = (value & (1 << (codeBitSize - 1 - bit))) >= 1;

        return result;
    }

    /// <summary>
    /// Same scheme as magic bits, shifted past the magic bits section: with 3 magic-bit characters,
    /// pinata ID 0 uses character 3. This path saves but does not change the bit count.
    /// </summary>
    private void UpdatePinatasStatus(int ID, bool status)
    {
        if (ID != -1)
        {
            var index = (ID / codeBitSize) + magicBitsStatusSize;
            var bit = ID % codeBitSize;
            var value = code.IndexOf(allCollectiblesStatus[index]);

            int newValue = status ? value | (1 << (codeBitSize - 1 - bit))
                                    : value & ~(1 << (codeBitSize - 1 - bit));

            StringBuilder modifiedString = new StringBuilder(allCollectiblesStatus);
            modifiedString[index] = code[newValue];
            allCollectiblesStatus = modifiedString.ToString();

            pinatas.RemoveAll(t => t.ID == ID);
        }
        SaveCollectableStatus();
    }
    private void SetAllPinatasStatus()
    {
        for (int i = 0; i < pinatas.Count; i++)
        {
            pinatas[i].SetPinataStatus(GetPinatasStatus(pinatas[i].ID));
        }
        pinatas.RemoveAll(t => t.collected);
    }

    private bool GetPinatasStatus(int ID)
    {
        var index = (ID / codeBitSize) + magicBitsStatusSize;
        var bit = ID % codeBitSize;
        var value = code.IndexOf(allCollectiblesStatus[index]);

        var result = (value & (1 << (codeBitSize - 1 - bit))) >= 1;

        return result;
    }

    /// <summary>
    /// Plant flags start after the magic bits and pinata sections.
    /// </summary>
    private void UpdatePlantStatus(int ID, bool status)
    {
        if (ID != -1)
        {
            var index = (ID / codeBitSize) + magicBitsStatusSize + pinatasStatusSize;
            var bit = ID % codeBitSize;
            var value = code.IndexOf(allCollectiblesStatus[index]);

            int newValue = status ? value | (1 << (codeBitSize - 1 - bit))
                                    : value & ~(1 << (codeBitSize - 1 - bit));

            StringBuilder modifiedString = new StringBuilder(allCollectiblesStatus);
            modifiedString[index] = code[newValue];
            allCollectiblesStatus = modifiedString.ToString();


            plants.RemoveAll(t => t.ID == ID);
        }
        SaveCollectableStatus();
    }
    private void SetAllPlantStatus()
    {
        for (int i = 0; i < plants.Count; i++)
        {
            plants[i].SetPlantStatus(GetPlantStatus(plants[i].ID));
        }
        plants.RemoveAll(t => t.collected);
    }

    private bool GetPlantStatus(int ID)
    {
        var index = (ID / codeBitSize) + magicBitsStatusSize + pinatasStatusSize;
        var bit = ID % codeBitSize;
        var value = code.IndexOf(allCollectiblesStatus[index]);

        var result = (value & (1 << (codeBitSize - 1 - bit))) >= 1;

        return result;
    }

    /// <summary>
    /// Table flags start after the magic bits, pinata and plant sections, the last section of the
    /// string.
    /// </summary>
    private void UpdateTableStatus(int ID, bool status)
    {
        if (ID != -1)
        {
            var index = (ID / codeBitSize) + magicBitsStatusSize + pinatasStatusSize + plantsStatusSize;
            var bit = ID % codeBitSize;
            var value = code.IndexOf(allCollectiblesStatus[index]);

            int newValue = status ? value | (1 << (codeBitSize - 1 - bit))
                                    : value & ~(1 << (codeBitSize - 1 - bit));

            StringBuilder modifiedString = new StringBuilder(allCollectiblesStatus);
            modifiedString[index] = code[newValue];
            allCollectiblesStatus = modifiedString.ToString();


            tables.RemoveAll(t => t.ID == ID);
        }
        SaveCollectableStatus();
    }
    private void SetAllTableStatus()
    {
        for (int i = 0; i < tables.Count; i++)
        {
            tables[i].SetTableStatus(GetTableStatus(tables[i].ID));
        }
        tables.RemoveAll(t => t.collected);
    }

    private bool GetTableStatus(int ID)
    {
        var index = (ID / codeBitSize) + magicBitsStatusSize + pinatasStatusSize + plantsStatusSize;
        var bit = ID % codeBitSize;
        var value = code.IndexOf(allCollectiblesStatus[index]);

        var result = (value & (1 << (codeBitSize - 1 - bit))) >= 1;

        return result;
    }
    #endregion

    #region Bits
    /// <summary>
    /// Adds exactly one per call; in this file it is reached only through UpdateMagicBitsStatus, so
    /// each loose magic bit counts once.
    /// </summary>
    public void UpdateCurrentBits()
    {
        currentBitsCollected += 1;
        onCollected(currentBitsCollected);

        // The same event instance is raised every time; ZoneBitsUI rereads the count when it
        // arrives.
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Raise(magicBitCollectedEvent);
        MagicBitSound();
    }

    public int GetCurrentBitsAmount()
    {
        return currentBitsCollected;
    }

    public int GetMaxZoneBits()
    {
        return maxBitsToCollect;
    }
    #endregion

    #region Handlers
    /// <summary>
    /// One reusable event instance, created with the manager.
    /// </summary>
    MagicBitAddedToManager magicBitCollectedEvent = new MagicBitAddedToManager();
    public void Handle(Event_MagicBitCollected args)
    {
        UpdateMagicBitsStatus(args.ID, args.collected);
    }

    public void Handle(Event_PinataCollected args)
    {
        UpdatePinatasStatus(args.ID, args.collected);
    }

    public void Handle(Event_MagicPlantCollected args)
    {
        UpdatePlantStatus(args.ID, args.collected);
    }
    public void Handle(Event_UnicyclingTableCollected args)
    {
        UpdateTableStatus(args.ID, args.collected);
    }

    public void OnDestroy()
    {
        BaseSystem eventSystem = NonPersistentSingleton<BaseSystem>.Get();
        if (null != eventSystem)
        {
            eventSystem.eventManager.Unregister<Event_MagicBitCollected>(Handle);
            eventSystem.eventManager.Unregister<Event_PinataCollected>(Handle);
            eventSystem.eventManager.Unregister<Event_MagicPlantCollected>(Handle);
            eventSystem.eventManager.Unregister<Event_UnicyclingTableCollected>(Handle);
        }
    }

    #endregion

    /// <summary>
    /// Replaces the status string with a fixed value, then sets magic bit 0 through the normal
    /// update path, which also counts a bit and saves.
    /// </summary>
    [ContextMenu("TESTUpdateCollectiblesStatus")]
    public void TESTUpdateCollectiblesStatus()
    {
        allCollectiblesStatus = "...";

        Debug.Log("CollectibleStatus Before: " + allCollectiblesStatus);
        UpdateMagicBitsStatus(0, true);
        Debug.Log("CollectibleStatus After: " + allCollectiblesStatus);
    }

    [ContextMenu("TESTSetAllCollectiblesStatus")]
    public void TESTSetAllCollectiblesStatus()
    {
        SetAllMagicBitsStatus();
    }

    /// <summary>
    /// Writes the count and the status string into the dictionary that GetObject returns; does
    /// nothing when it returns null.
    /// </summary>
    public void SaveCollectableStatus()
    {
        Dictionary<string, object> jsonObject = dataObject.GetObject();

        if (jsonObject != null)
        {
            jsonObject["mbits"] = this.currentBitsCollected;
            jsonObject["cstatus"] = allCollectiblesStatus;
        }
    }

    /// <summary>
    /// Used by BakeIDs to add minigame rewards to the maximum and by ZoneBitsUI to count the bits
    /// already won.
    /// </summary>
    public List<MinigameStarScoreInfo> zoneMinigameStarScores;

    /// <summary>
    /// 64 characters, so each character's index holds exactly six flags (values 0 to 63).
    /// </summary>
    const string code = "./0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
    const int codeBitSize = 6;

    [SerializeField]
    private RandomSoundSelector magicBitsAudio;
    [SerializeField]
    private int magicBitsCountToSound;
    [SerializeField]
    private float lastMagicBitSound;
    [SerializeField]
    private int magicBitSoundCount;
    [SerializeField]
    private bool magicBitSoundWait;
    /// <summary>
    /// Limits rapid pickup sounds. Pickups less than 0.5 s apart play random clips up to three
    /// times, and the fourth plays special clip 0 and restarts the count. Four quick pickups give
    /// random, random, random, special.
    /// </summary>
    private void MagicBitSound()
    {
        // A gap of half a second or more since the last random clip starts a new run.
        if (Time.time - lastMagicBitSound >= 0.5f)
        {
            magicBitSoundCount = 0;
        }
        if (magicBitSoundCount < 3)
        {
            magicBitsAudio.StartAudio();
            magicBitSoundCount += 1;
            lastMagicBitSound = Time.time;
        }
        else
        {
            // lastMagicBitSound is not updated here, so the next pickup plays a random clip again.
            magicBitsAudio.StartSpecialAudio(0);
            magicBitSoundCount = 0;
            magicBitSoundWait = true;
        }
    }
}
