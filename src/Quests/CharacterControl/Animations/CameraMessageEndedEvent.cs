/*
 * Event carrying the names of the characters in a conversation when a camera message ends.
 */
using System.Collections.Generic;

public class CameraMessageEndedEvent : IEvent
{
    public List<string> charactersInConversation;

    public CameraMessageEndedEvent(List<string> charactersInConversation)
    {
        this.charactersInConversation = charactersInConversation;
    }
}
