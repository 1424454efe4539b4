/*
 * Keeps the signed-in Steam user's save games in one file under Unity's persistent data path. The
 * file holds several slots of JSON text plus the index of the selected slot. The first call into
 * any public method loads it into a cached SteamSaveable, and every later read, slot change,
 * delete or debug unlock acts on that same in-memory object. Only SaveData writes it back, so slot
 * changes and deletions reach disk only when a save follows. Each slot's text is parsed with
 * MiniJSON, while the whole container goes through Unity's JsonUtility.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Steamworks;
using MiniJSON;
using UnityEngine;
using Fenmetro;

public class DataHandler_Steam : DataHandler
{

    /// <summary>
    /// Filled lazily by GetSteamSaveable and never cleared, so the file is read from disk at most
    /// once per handler instance and later edits to it on disk are not seen.
    /// </summary>
    private SteamSaveable actualSaveFile;

    /// <summary>
    /// JsonUtility reads and writes these public fields by name, so renaming selectedSlot or
    /// slotsData changes the file format and stops existing files from loading into them.
    /// </summary>
    [System.Serializable]
    public class SteamSaveable
    {
        /// <summary>
        /// Index into slotsData used by every read and save; it defaults to 0 and is not
        /// range-checked here, so a value outside 0..slotsData.Count-1 makes the next slot access
        /// throw.
        /// </summary>
        public int selectedSlot;
        /// <summary>
        /// Each entry is a whole slot serialised as a JSON object string, so the file holds JSON
        /// text nested as string values inside the outer JSON.
        /// </summary>
        public List<string> slotsData = new List<string>();

        /// <summary>
        /// A new container starts with four empty-object slots; when a file is loaded,
        /// FromJsonOverwrite replaces this list with the stored one, so the slot count then follows
        /// the file.
        /// </summary>
        public SteamSaveable()
        {
            slotsData = new List<string>();
            slotsData.Add("{}");
            slotsData.Add("{}");
            slotsData.Add("{}");
            slotsData.Add("{}");
        }

        public static string SerialiseToJson(SteamSaveable toSerialise)
        {
            string jsonString = JsonUtility.ToJson(toSerialise);
            return jsonString;
        }

        /// <summary>
        /// Fills the given instance in place rather than returning a new one, which lets
        /// GetSteamSaveable populate its cached object.
        /// </summary>
        public static void DeserialseFromJson(string jsonString, SteamSaveable toOverwriteFromJson)
        {
            JsonUtility.FromJsonOverwrite(jsonString, toOverwriteFromJson);
        }
    }

    /// <summary>
    /// Falls back to an empty string when persistentDataPath is null, and the save file path then
    /// becomes "/&lt;accountId&gt;.dat".
    /// </summary>
    public string Path
    {
        get
        {
            string result = "";
            if (Application.persistentDataPath != null)
            {
                result = Application.persistentDataPath;
            }
            return result;
        }
    }

    public DataHandler_Steam()
    {
        
    }



    /// <summary>
    /// Parses the selected slot into a dictionary and hands it to the callback synchronously,
    /// before this method returns; an empty slot "{}" yields an empty dictionary.
    /// </summary>
    public override void GetData(Action<Dictionary<string, object>> callback)
    {
        Dictionary<string,object> data = new Dictionary<string, object>();

        SteamSaveable saveable = GetSteamSaveable();

        if(saveable != null)
        {
            data = (Dictionary<string, object>)Json.Deserialize(saveable.slotsData[(saveable.selectedSlot)]);
            callback(data);
        }
        else
        {

            data = (Dictionary<string, object>)Json.Deserialize("{}");
            callback(data);
        }
    }


    /// <summary>
    /// Replaces the selected slot's text with a fixed save in memory only. SaveData overwrites the
    /// slot with the dictionary it is given, so this text persists only if a caller reads it back
    /// through GetData or GetDataSync and saves that.
    /// </summary>
    public override void UnlockAllDBG()
    {
        string allConjuredJson = "{\"customization\":{\"HEAD\":\"AlicornHornV1\",\"GLASSES\":\"PartyGlassesV2\",\"NECK\":\"FlowerNecklaceV1\",\"BODY\":\"FakeWingsV2\",\"unlockableItems\":{\"SunnyPurseV1\":true,\"BeanieV1\":true,\"FakeHornV1\":true,\"ChokerV1\":true,\"SoldierHelmetV1\":true,\"WindmillHornV1\":true,\"GrannyGlassesV2\":true,\"GrannyGlassesV1\":true,\"PartyGlassesV1\":true,\"Scarf01V1\":true,\"Scarf02V1\":true,\"PegasiNecklaceV1\":true,\"FashionMarkV1\":true,\"FakeWingsV1\":true,\"FakeWingsV2\":true,\"ShirtCollarV1\":true,\"Glasses01V1\":true,\"Glasses01V2\":true,\"Glasses02V1\":true,\"Glasses02V2\":true,\"PartyGlassesV2\":true,\"Scarf02V2\":true,\"Scarf01V2\":true,\"BeanieV2\":true,\"SunnyPurseV2\":true,\"CutieMarkV1\":true,\"AlicornWingsV1\":true,\"AlicornHornV1\":true,\"FlowerNecklaceV1\":true,\"IzzyHatV1\":true,\"FloatV1\":true,\"PearlEarringsV1\":true},\"on\":true},\"mlp\":{\"pscene\":\"BeachCove\",\"settings\":{\"audio\":{}}},\"scores\":{\"date\":\"1 / 13 / 2022\",\"bits\":1936,\"herding\":{\"score\":800},\"fashion\":{\"score\":332},\"rollers\":true,\"crabs\":{\"score\":626},\"dash\":{\"score\":1650},\"runner\":{\"score\":1640}},\"tutorial\":{\"spawn\":{\"pos\":{\"x\":22.9,\"y\":6.963,\"z\":-74.91},\"rot\":{\"x\":0,\"y\":-0.3374649,\"z\":0,\"w\":0.9413381}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzsws\",\"mbits\":137},\"quests\":{\"intro\":{\"on\":false},\"pursequest\":{\"on\":false,\"completed\":true}}},\"brighthouse\":{\"spawn\":{\"pos\":{\"x\":100.17,\"y\":-8.092,\"z\":-60.63},\"rot\":{\"x\":0,\"y\":-0.939610362,\"z\":0,\"w\":0.342246145}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzzzzzzzzzzzzzzzzUyyk\",\"mbits\":277},\"quests\":{\"flap\":{\"on\":false},\"BrokenBridge\":{\"chkpnt\":{\"on\":false},\"completed\":true},\"LostBunnies\":{\"repeatmini\":{\"on\":true},\"herdingmini\":{\"on\":false},\"chkpnt\":{\"on\":false},\"completed\":true},\"UnicyclingBridge\":{\"completed\":true},\"MainStreetPassage\":{\"on\":false},\"Boxes\":{\"on\":false},\"Intro\":{},\"MinigameCheck\":{\"on\":false},\"exitseq\":{}}},\"mainstreet\":{\"quests\":{\"currentVisit\":\"MainStreetFifthVisit\",\"firstvisit\":{\"ObstacleCourse\":{\"completed\":true},\"MischPony\":{\"completed\":true},\"PrimMissing\":{\"completed\":true},\"FashionMinigame\":{\"pre\":{\"on\":false},\"post\":{\"on\":false},\"rep\":{\"on\":true},\"on\":true},\"MinigameProgressionCheck\":{\"on\":false},\"BlockParkExit\":{\"on\":false},\"EnableParkExit\":{\"on\":false},\"GoToPark\":{\"on\":true},\"beachblock\":{}},\"secndvisit\":{\"q11\":{\"completed\":true},\"speech\":{\"on\":false}},\"thrdvisit\":{},\"frthvisit\":{\"q16\":{\"completed\":true},\"m5event\":{\"eventcheckpnt\":{\"on\":true},\"on\":true}},\"fifthvisit\":{\"cleartut\":{\"on\":false}}},\"spawn\":{\"pos\":{\"x\":-27.44,\"y\":-0.06,\"z\":50.416},\"rot\":{\"x\":0,\"y\":-1,\"z\":0,\"w\":0}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzzzzzzzzzzzzzzzzzwysw\",\"mbits\":346}},\"townpark\":{\"spawn\":{\"pos\":{\"x\":3.11,\"y\":2.13,\"z\":-19.78},\"rot\":{\"x\":0,\"y\":0.7071068,\"z\":0,\"w\":0.7071068}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzzzzzzzzzzzzzzzzzyzss\",\"mbits\":337},\"quests\":{\"intro\":{},\"misch\":{\"completed\":true},\"course\":{\"chkpnt\":{\"on\":false},\"completed\":true},\"course2\":{\"on\":true,\"completed\":true},\"lost\":{\"chkpnt\":{\"on\":false},\"completed\":true},\"mg\":{\"pre\":{\"on\":false},\"post\":{\"on\":false},\"rep\":{\"on\":true},\"on\":true},\"mgcheck\":{\"on\":false},\"retms\":{\"on\":false}}},\"beachcove\":{\"spawn\":{\"pos\":{\"x\":-5.06,\"y\":0.51,\"z\":-64.22},\"rot\":{\"x\":0,\"y\":0,\"z\":0,\"w\":1}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzkzws\",\"mbits\":464},\"quests\":{\"Intro\":{},\"MagicObstacleCourse3\":{\"completed\":true},\"MischievousPony3\":{\"completed\":true},\"HitchAndTheLostBunnies3\":{\"completed\":true},\"mg\":{\"pre\":{\"on\":false},\"rep\":{\"on\":true}},\"mgcheck\":{\"on\":false},\"ftrunk\":{\"on\":true}}}}";


        string jsonStringSlotSave = allConjuredJson;
        
        
        
        SteamSaveable saveable = GetSteamSaveable();
        
        if(saveable != null)
        {
            saveable.slotsData[(saveable.selectedSlot)] = jsonStringSlotSave;
        }
    }



    /// <summary>
    /// Serialises the dictionary into the selected slot, then writes the whole container, all slots
    /// plus selectedSlot, to "&lt;Path&gt;/&lt;accountId&gt;.dat", for example ".../12345.dat" for
    /// account ID 12345. WriteAllText replaces the file, and an IO exception propagates before
    /// onSaveDone runs.
    /// </summary>
    public override void SaveData(Dictionary<string, object> data, Action onSaveDone)
    {
        CSteamID steamId = SteamUser.GetSteamID();
        // The account part of the Steam ID names the file, so each Steam user on the machine gets
        // a separate save file.
        uint accountId = steamId.GetAccountID().m_AccountID;

        String fullpath = string.Format("{0}/{1}.dat", Path, accountId);


        SteamSaveable saveable = GetSteamSaveable();

        if (saveable != null)
        {
            string newSlotString = Json.Serialize(data);
            saveable.slotsData[(saveable.selectedSlot)] = newSlotString;

            // The slot strings remain escaped JSON strings inside this outer JSON, which is why
            // reading a slot needs a second, MiniJSON parse.
            string jsonSlots = SteamSaveable.SerialiseToJson(saveable);

            
            if (!Directory.Exists(string.Format("{0}/{1}", Path, accountId)))
            {
                Directory.CreateDirectory(string.Format("{0}/{1}", Path, accountId));
            }

            File.WriteAllText(fullpath, jsonSlots);

        }


        // Called synchronously after the write, and also when no container is available.
        if (onSaveDone != null)
        {
            onSaveDone();
        }

        Debug.Log("------------------------------END SAVING DATA");
        Debug.Log(actualSaveFile.slotsData[(actualSaveFile.selectedSlot)]);

        // Asks Steam to store the user's stats after every save.
        SteamUserStats.StoreStats();
    }

    /// <summary>
    /// Synchronous counterpart of GetData that returns the parsed selected slot directly instead of
    /// passing it to a callback.
    /// </summary>
    public override Dictionary<string, object> GetDataSync()
    {
        SteamSaveable saveable = GetSteamSaveable();
        string jsonSlot = saveable.slotsData[(saveable.selectedSlot)];


        Dictionary<string,object> data = new Dictionary<string, object>();

        if(saveable != null)
        {
            data = (Dictionary<string, object>)Json.Deserialize(saveable.slotsData[(saveable.selectedSlot)]);
        }
        else
        {
            data = (Dictionary<string, object>)Json.Deserialize("{}"); 
        }
        return data;
    }

    /// <summary>
    /// Returns the raw JSON text of any slot without changing the selection; slot must be within
    /// 0..slotsData.Count-1, or the list indexer throws.
    /// </summary>
    public override string GetSlotData(int slot)
    {
        SteamSaveable saveable = GetSteamSaveable();

        if(saveable != null)
        {
            return saveable.slotsData[slot];
        }

        return "{}";
    }
    

    /// <summary>
    /// Changes only the in-memory index; the choice reaches the file on the next SaveData, which
    /// also stores its data into the newly selected slot.
    /// </summary>
    public override void ChangeSlot(int slot)
    {
        SteamSaveable saveable = GetSteamSaveable();

        if(saveable != null)
        {
            saveable.selectedSlot = slot;
        }

    }

    /// <summary>
    /// Resets the slot to an empty object in memory, which GetData then reads as an empty
    /// dictionary.
    /// </summary>
    public override void DeleteSlot(int slot)
    {
        SteamSaveable saveable = GetSteamSaveable();

        if(saveable != null)
        {
            saveable.slotsData[slot] = "{}";
        }        
    }

    /// <summary>
    /// Returns 0 when no container is available.
    /// </summary>
    public override int GetSlot()
    {
        int selectedSlot = 0;

        SteamSaveable saveable = GetSteamSaveable();

        if(saveable != null)
        {
            selectedSlot = saveable.selectedSlot;
        }  

        return selectedSlot;
    }

    /// <summary>
    /// On first use, creates the container with four empty slots, overwrites it from the user's
    /// file if one exists, and caches it in actualSaveFile. Every later call returns that same
    /// instance, so all callers share and mutate one object. A missing file is not created here.
    /// </summary>
    private SteamSaveable GetSteamSaveable()
    {
        if(actualSaveFile == null)
        {
            actualSaveFile = new SteamSaveable();
            CSteamID steamId = SteamUser.GetSteamID();
            uint accountId = steamId.GetAccountID().m_AccountID;

            String fullpath = string.Format("{0}/{1}.dat", Path, accountId);

            if (File.Exists(fullpath))
            {
                // Read the json from the file into a string
                string dataAsJson = File.ReadAllText(fullpath);

                // Overwrite the save file object with the json
                SteamSaveable.DeserialseFromJson(dataAsJson, actualSaveFile);
                
            }

            return actualSaveFile;
        }
        else
        {
            return actualSaveFile;
        }
    }

    
}
