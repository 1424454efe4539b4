/*
 * Event carrying the names of the characters in a conversation when a camera message starts.
 */
using System.Collections.Generic;

public class CameraMessageStartedEvent : IEvent
{
    public List<string> charactersInConversation;

    public CameraMessageStartedEvent(List<string> charactersInConversation)
    {
        this.charactersInConversation = charactersInConversation;
    }
}
