/*
 * Forwards the UI timer's timeout as this node's onTimeout event and listens only while the node
 * is enabled.
 */
using System;
using UnityEngine;
using TMPro;


public class RunningStageNode : GameNode
{
    public UITimer uiTimer;
    public TextMeshProUGUI totalBits;    
    
    private void OnEnable()
    {
        uiTimer.onTimeout += OnTimeOut;  
    }

    private void OnDisable()
    {
        uiTimer.onTimeout -= OnTimeOut;
    }

    void OnTimeOut()
    {
        onTimeout();
    }

    public Action onTimeout = () => { };
    
}
