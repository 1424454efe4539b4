/*
 * When enabled, this node turns off the collider's object and the static model and shows the
 * dynamic model. It deactivates its own GameObject once the PickTriggerNode completes.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

public class PickUpPumpkinNode : GameNode
{
    public PickTriggerNode pickTrigger;
    public Collider collider;

    public GameObject staticModel;
    public GameObject dynamicModel;

    private void OnEnable()
    {
        collider.gameObject.SetActive(false);
        staticModel.SetActive(false);
        dynamicModel.SetActive(true);

        pickTrigger.onStepDone += OnPickUp;
    }

    private void OnDisable()
    {
        pickTrigger.onStepDone -= OnPickUp;
    }

    private void OnPickUp(GameNode node)
    {
        gameObject.SetActive(false);
    }
}
