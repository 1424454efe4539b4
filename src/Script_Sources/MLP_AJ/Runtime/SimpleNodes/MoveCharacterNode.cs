/*
 * Teleports the player character to a named transform resource, both when the node is enabled and
 * when it is skipped, then reports the step done from Update. Nothing moves if the character is
 * missing, or if the transform is missing or inactive in the hierarchy.
 */
using UnityEngine;

public class MoveCharacterNode : GameNode {
    public string positionName = "CharacterPosition";
    public bool resetVelocities = true;

    void OnEnable() {
        MoveCharacter();
    }

    private void Update() {
        onStepDone(this);
    }

    void MoveCharacter() {
        var character = GetCharacter();
        if (character) {
            var capsulePosition = GetResource<Transform>(positionName);

            if (capsulePosition && capsulePosition.gameObject.activeInHierarchy)
            {
                var dynamicBones = character.GetComponentsInChildren<DynamicBone>();
                foreach (var db in dynamicBones)
                {
                    db.enabled = false;
                }
                character.transform.position = capsulePosition.position;
                character.transform.rotation = capsulePosition.rotation;
                // The facing is the target's forward flattened onto the ground plane. For example,
                // a forward of (0, 0.6, 0.8) gives a lastDirection of (0, 0, 1).
                character.lastDirection = Vector3.ProjectOnPlane(capsulePosition.forward, Vector3.up).normalized;

                // Zeroing the body's linear and angular velocity stops speed from before the move
                // from carrying on at the new spot.
                if (resetVelocities)
                {
                    character.bodyController.body.velocity = Vector3.zero;
                    character.bodyController.body.angularVelocity = Vector3.zero;
                }

                foreach (var db in dynamicBones)
                {
                    db.enabled = true;
                }
            }
        }
    }

    override public void Skip(System.Action skipDone) {
        MoveCharacter();
        base.Skip(skipDone);
    }
}
