/*
 * Declares a DataHandler subclass that adds no members over its base.
 */
using UnityEngine;

public class DataHandler_Stadia : DataHandler
{

}
