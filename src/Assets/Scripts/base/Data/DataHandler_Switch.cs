/*
 * Adds only empty constructors and a static counter to DataHandler.
 */
using MiniJSON;
using UnityEngine;

public class DataHandler_Switch : DataHandler
{




    static DataHandler_Switch ()
    {

    }
    public DataHandler_Switch()
    {
        
    }

    public static int counter = 0;

}
