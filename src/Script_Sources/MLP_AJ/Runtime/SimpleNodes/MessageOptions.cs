/*
 * A ScriptableObject asset holding a single message object.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/MessageOptions", order = 3)]
public class MessageOptions : ScriptableObject {
    public MessageObject messageObject;
}
