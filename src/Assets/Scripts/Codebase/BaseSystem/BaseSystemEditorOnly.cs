/*
 * Holds an Inspector-assigned list of Unity objects and has no behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseSystemEditorOnly : MonoBehaviour
{
    public List<Object> editorObjects;
}
