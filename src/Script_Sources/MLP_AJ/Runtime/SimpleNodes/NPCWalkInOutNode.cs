/*
 * Places a named NPC on the first child of a named waypoints parent and hands that parent to the
 * NPC's first input, which must be a WaypointCharacterInput. It reports done from Update only when
 * waitUntilReached is off.
 */
using UnityEngine;

public class NPCWalkInOutNode : GameNode {
    public string waypoointsName;
    public string npcName;
    public bool waitUntilReached;

    void OnEnable() {
        var wayPointsParent = GetResource<Transform>(waypoointsName);
        var npc = GetResource<MLPCharacter>(npcName);
        var firstWaypoint = wayPointsParent.GetChild(0);
        npc.transform.position = firstWaypoint.position;
        npc.transform.rotation = firstWaypoint.rotation;

        var wpci = (WaypointCharacterInput)npc.input.inputs[0];
        wpci.wayPointsParent = wayPointsParent;
    }

    private void Update() {
        if(!waitUntilReached) {
            onStepDone(this);
        }
    }
}
