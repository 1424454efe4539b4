/// <summary>
/// Event payloads for four kinds of collectible, each with an integer ID and a collected flag. They
/// implement IEvent, and their constructors only copy both arguments into the public fields.
/// </summary>
public class Event_MagicBitCollected : IEvent
{
    public int ID;
    public bool collected;
    public Event_MagicBitCollected(int ID, bool collected)
    {
        this.ID = ID;
        this.collected = collected;
    }
}
public class Event_MagicPlantCollected : IEvent
{
    public int ID;
    public bool collected;
    public Event_MagicPlantCollected(int iD, bool collected)
    {
        ID = iD;
        this.collected = collected;
    }
}
public class Event_PinataCollected : IEvent
{
    public int ID;
    public bool collected;

    public Event_PinataCollected(int iD, bool collected)
    {
        ID = iD;
        this.collected = collected;
    }
}
public class Event_UnicyclingTableCollected : IEvent
{
    public int ID;
    public bool collected;

    public Event_UnicyclingTableCollected(int iD, bool collected)
    {
        ID = iD;
        this.collected = collected;
    }
}
