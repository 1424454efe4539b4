/*
 * A ScriptableObject asset holding an ordered array of message objects.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/MessageSequence", order = 2)]
public class MessageSequence : ScriptableObject {
    public MessageObject[] messages;
}
