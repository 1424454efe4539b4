/*
 * Adds only an empty constructor to DataHandler's inherited behaviour.
 */
using MiniJSON;
using UnityEngine;



public class DataHandler_XBOX : DataHandler
{
    public DataHandler_XBOX()
    {
        
    }

}
