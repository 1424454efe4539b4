/*
 * Stores save data as JSON strings in Unity PlayerPrefs. Each slot's data sits under the key
 * "data_" plus the slot number, and the current slot number sits in a separate JSON object under
 * the key "header". GetSlot reads that header on every call, so reads, saves and the debug unlock
 * target slot 0 until ChangeSlot stores another number. Reads deserialize with MiniJSON and fall
 * back to an empty dictionary on any failure. Writes serialize the whole dictionary and replace
 * the slot's previous string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A PlayerPrefs-backed DataHandler whose public members all override the base and which keeps no
/// state in fields.
/// </summary>
public class DataHandler_PlayerPrefs : DataHandler
{
	/// <summary>
	/// Runs synchronously despite the callback: the callback fires before GetData returns, with the
	/// same result GetDataSync would give.
	/// </summary>
	public override void GetData(System.Action<Dictionary<string, object>> callback)
	{
		int slot = GetSlot();
		// A missing key gives an empty string, so a slot that was never saved ends up as an empty
		// dictionary below.
		var json = PlayerPrefs.GetString("data_" + slot);
		Debug.Log("READING data:::::::::::::::::: ");
		Debug.Log(json);
		Dictionary<string, object> data = new Dictionary<string, object>();
		// If the JSON root is not an object, the cast throws; if it deserializes to null, the ??
		// keeps the existing value. Both cases leave the empty dictionary, so a stored "[1]"
		// yields {}.
		try { data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json) ?? data; }
		catch (System.Exception e){ }

		callback(data);
	}

	/// <summary>
	/// Overwrites the slot wholesale, so keys that are absent from data are not kept.
	/// </summary>
	public override void SaveData(Dictionary<string, object> data, System.Action onSaveDone)
	{
		string json = MiniJSON.Json.Serialize(data);
		Debug.Log("SAVING data:::::::::::::::::: ");
		Debug.Log(json);
		// The slot is read at save time, so a ChangeSlot call between loading and saving sends
		// this write to the new slot.
		int slot = GetSlot();
		PlayerPrefs.SetString("data_" + slot, json);
		// onSaveDone may be null, and it runs synchronously after SetString.
		onSaveDone?.Invoke();
	}

	public override Dictionary<string, object> GetDataSync()
	{
		int slot = GetSlot();
		var json = PlayerPrefs.GetString("data_" + slot);
		Dictionary<string, object> data = new Dictionary<string, object>();
		try { data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(json) ?? data; }
		catch (System.Exception e) { }

		return data;
	}

	/// <summary>
	/// Returns the raw JSON of any slot without parsing it and without changing the current slot;
	/// an unused slot gives an empty string.
	/// </summary>
	public override string GetSlotData(int slot)
	{
		return PlayerPrefs.GetString("data_" + slot);
	}

	public override void ChangeSlot(int slot)
	{
		// Read-modify-write keeps any other keys in the header, while an unreadable header is
		// replaced by one holding only slot.
		Dictionary<string, object> header = new Dictionary<string, object>();
		try { header = (Dictionary<string, object>)MiniJSON.Json.Deserialize(PlayerPrefs.GetString("header")) ?? header; }
		catch (System.Exception e) { }
		MiniJSON.Json.Set(header, "slot", slot);
		var test = MiniJSON.Json.Serialize(header);
		PlayerPrefs.SetString("header", test);
	}

	/// <summary>
	/// Writes an empty object instead of removing the key, so later reads of this slot parse to an
	/// empty dictionary; the current slot in the header stays unchanged.
	/// </summary>
	public override void DeleteSlot(int slot)
	{
		var json = "{}";
		PlayerPrefs.SetString("data_" + slot, json);
	}

	/// <summary>
	/// Replaces the current slot's data with a fixed snapshot, discarding whatever was stored
	/// there.
	/// </summary>
	public override void UnlockAllDBG()
	{
		var json = "{\"customization\":{\"HEAD\":\"AlicornHornV1\",\"GLASSES\":\"PartyGlassesV2\",\"NECK\":\"FlowerNecklaceV1\",\"BODY\":\"FakeWingsV2\",\"unlockableItems\":{\"SunnyPurseV1\":true,\"BeanieV1\":true,\"FakeHornV1\":true,\"ChokerV1\":true,\"SoldierHelmetV1\":true,\"WindmillHornV1\":true,\"GrannyGlassesV2\":true,\"GrannyGlassesV1\":true,\"PartyGlassesV1\":true,\"Scarf01V1\":true,\"Scarf02V1\":true,\"PegasiNecklaceV1\":true,\"FashionMarkV1\":true,\"FakeWingsV1\":true,\"FakeWingsV2\":true,\"ShirtCollarV1\":true,\"Glasses01V1\":true,\"Glasses01V2\":true,\"Glasses02V1\":true,\"Glasses02V2\":true,\"PartyGlassesV2\":true,\"Scarf02V2\":true,\"Scarf01V2\":true,\"BeanieV2\":true,\"SunnyPurseV2\":true,\"CutieMarkV1\":true,\"AlicornWingsV1\":true,\"AlicornHornV1\":true,\"FlowerNecklaceV1\":true,\"IzzyHatV1\":true,\"FloatV1\":true,\"PearlEarringsV1\":true},\"on\":true},\"zalvevel\":{\"pscene\":\"BeachCove\",\"settings\":{\"audio\":{}}},\"scores\":{\"date\":\"1 / 13 / 2022\",\"bits\":1936,\"herding\":{\"score\":800},\"fashion\":{\"score\":332},\"rollers\":true,\"crabs\":{\"score\":626},\"dash\":{\"score\":1650},\"runner\":{\"score\":1640}},\"tutorial\":{\"spawn\":{\"pos\":{\"x\":22.9,\"y\":6.963,\"z\":-74.91},\"rot\":{\"x\":0,\"y\":-0.3374649,\"z\":0,\"w\":0.9413381}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzsws\",\"mbits\":137},\"quests\":{\"intro\":{\"on\":false},\"pursequest\":{\"on\":false,\"completed\":true}}},\"brighthouse\":{\"spawn\":{\"pos\":{\"x\":100.17,\"y\":-8.092,\"z\":-60.63},\"rot\":{\"x\":0,\"y\":-0.939610362,\"z\":0,\"w\":0.342246145}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzzzzzzzzzzzzzzzzUyyk\",\"mbits\":277},\"quests\":{\"flap\":{\"on\":false},\"BrokenBridge\":{\"chkpnt\":{\"on\":false},\"completed\":true},\"LostBunnies\":{\"repeatmini\":{\"on\":true},\"herdingmini\":{\"on\":false},\"chkpnt\":{\"on\":false},\"completed\":true},\"UnicyclingBridge\":{\"completed\":true},\"MainStreetPassage\":{\"on\":false},\"Boxes\":{\"on\":false},\"Intro\":{},\"MinigameCheck\":{\"on\":false},\"exitseq\":{}}},\"mainstreet\":{\"quests\":{\"currentVisit\":\"MainStreetFifthVisit\",\"firstvisit\":{\"ObstacleCourse\":{\"completed\":true},\"MischPony\":{\"completed\":true},\"PrimMissing\":{\"completed\":true},\"FashionMinigame\":{\"pre\":{\"on\":false},\"post\":{\"on\":false},\"rep\":{\"on\":true},\"on\":true},\"MinigameProgressionCheck\":{\"on\":false},\"BlockParkExit\":{\"on\":false},\"EnableParkExit\":{\"on\":false},\"GoToPark\":{\"on\":true},\"beachblock\":{}},\"secndvisit\":{\"q11\":{\"completed\":true},\"speech\":{\"on\":false}},\"thrdvisit\":{},\"frthvisit\":{\"q16\":{\"completed\":true},\"m5event\":{\"eventcheckpnt\":{\"on\":true},\"on\":true}},\"fifthvisit\":{\"cleartut\":{\"on\":false}}},\"spawn\":{\"pos\":{\"x\":-27.44,\"y\":-0.06,\"z\":50.416},\"rot\":{\"x\":0,\"y\":-1,\"z\":0,\"w\":0}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzzzzzzzzzzzzzzzzzwysw\",\"mbits\":346}},\"townpark\":{\"spawn\":{\"pos\":{\"x\":3.11,\"y\":2.13,\"z\":-19.78},\"rot\":{\"x\":0,\"y\":0.7071068,\"z\":0,\"w\":0.7071068}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzzzzzzzzzzzzzzzzzyzss\",\"mbits\":337},\"quests\":{\"intro\":{},\"misch\":{\"completed\":true},\"course\":{\"chkpnt\":{\"on\":false},\"completed\":true},\"course2\":{\"on\":true,\"completed\":true},\"lost\":{\"chkpnt\":{\"on\":false},\"completed\":true},\"mg\":{\"pre\":{\"on\":false},\"post\":{\"on\":false},\"rep\":{\"on\":true},\"on\":true},\"mgcheck\":{\"on\":false},\"retms\":{\"on\":false}}},\"beachcove\":{\"spawn\":{\"pos\":{\"x\":-5.06,\"y\":0.51,\"z\":-64.22},\"rot\":{\"x\":0,\"y\":0,\"z\":0,\"w\":1}},\"collectibles\":{\"cstatus\":\"zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzkzws\",\"mbits\":464},\"quests\":{\"Intro\":{},\"MagicObstacleCourse3\":{\"completed\":true},\"MischievousPony3\":{\"completed\":true},\"HitchAndTheLostBunnies3\":{\"completed\":true},\"mg\":{\"pre\":{\"on\":false},\"rep\":{\"on\":true}},\"mgcheck\":{\"on\":false},\"ftrunk\":{\"on\":true}}}}";
		PlayerPrefs.SetString("data_" + GetSlot(), json);
	}

	public override int GetSlot()
	{
		// Slot 0 is the result whenever the header is missing, unparseable or lacks slot, because
		// any exception leaves id at 0.
		int id = 0;
		try { id = MiniJSON.Json.GetInt((Dictionary<string, object>)MiniJSON.Json.Deserialize(PlayerPrefs.GetString("header")), "slot", 0); }
		catch (System.Exception e) { }
		return id;
	}
}
