/*
 * Drives a character's head turn, eye aim, blinking and facial blend shapes every frame from a set
 * of control transforms. Update does its work only while at least one body mesh is visible. It
 * picks a look target from the override or the level's target list, smooths the resulting yaw and
 * pitch into headTurn for the animator, steps the blink state and, in Player mode, fades chosen
 * animator layers. LateUpdate runs after animation and reads the state Update left in headTurn,
 * rotAngleDist and blinkLerp. From that state it adds eye rotation offsets, derives eyelid values
 * and writes blend shape weights on the body, eyelash, eye and wing meshes. Awake must cache the
 * animator parameters before Start checks them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Expects animator and the eye transforms to be assigned, since LateUpdate reads them every frame;
/// the eyelid transforms are read only with enableAutoEyelidCorrection, and the other face and wing
/// transforms only while their mesh list has entries.
/// </summary>
public class LookAtTargetDirector : MonoBehaviour
{
    /// <summary>
    /// Recomputed at the start of every Update: true when any renderer in bodyMeshList reports
    /// isVisible. While false, Update changes nothing, so head turn, blink and layer weights hold
    /// their values while LateUpdate keeps using them.
    /// </summary>
    private bool bodyVisible = false;

    public bool allowAutomaticBlinking = true;
    public float minBlinkInterval = 0.3f;
    public float maxBlinkInterval = 5.5f;
    /// <summary>
    /// Exponent applied to a uniform random value before it picks a point between the min and max
    /// interval; above 1 it biases waits toward minBlinkInterval. Example with 2: random 0.5
    /// becomes 0.25, giving 0.3 + 5.2 × 0.25 = 1.6 seconds.
    /// </summary>
    public float powerBlinkInterval = 2f;

    /// <summary>
    /// Peak blinkLerp the current blink climbs to before reopening: 1 for a full blink, or 0.1 to
    /// 0.5 for the partial blink BlinkIntervalSet picks when the next wait is under 0.75 seconds.
    /// </summary>
    private float blinkLerpTarget = 1f;

    public bool automaticHeadAndEyeTurn = true;
    /// <summary>
    /// Head smoothing rates per second: Out applies when the target yaw magnitude is below the
    /// current headTurn.x magnitude, In otherwise; both are scaled by headLerpSpeedModifier.
    /// </summary>
    public float headLerpSpeedOut = 9f;
    public float headLerpSpeedIn = 3f;
    /// <summary>
    /// Set to 0.45 while a target is tracked, slowing the head; otherwise eased back toward 1 at
    /// rate 3 per second.
    /// </summary>
    private float headLerpSpeedModifier = 1f;

    /// <summary>
    /// Scale from each eye's final Y offset to eyelid units, so lids follow vertical eye movement;
    /// by default the top lid follows more strongly than the bottom.
    /// </summary>
    public float eyelidCorrectionMultiplierTop = 0.001f;
    public float eyelidCorrectionMultiplierBottom = 0.0004f;

    /// <summary>
    /// World distance a level target must be closer than to be picked; Update starts each frame's
    /// search threshold from it.
    /// </summary>
    public float lookAtTargetsDistanceThresh = 4f;

    /// <summary>
    /// Replaced in Awake by the list LevelLookAtTargets.GetList returns for lookAt when a parent
    /// has that component; entries are checked in list order.
    /// </summary>
    public List<LevelLookAtTarget> lookAtTargetsOfInterest = new List<LevelLookAtTarget>();

    /// <summary>
    /// When true, Update takes the tracking branch even with no target in range, sets the Hey,
    /// Listen! bool, and uses whatever angles the search left, which are 0 when nothing qualified.
    /// </summary>
    public bool heyListen = false;

    public MLPCharacter mlpCharacter;

    public enum CharacterType
    {
        Normal,
        Izzy
    }

    /// <summary>
    /// Izzy makes LateUpdate zero body blend shapes 68 to 71 on every frame.
    /// </summary>
    public CharacterType characterType = CharacterType.Normal;

    public enum Mode
    {
        Player,
        NPC
    }

    /// <summary>
    /// Animator layer fading in Update runs only in Player mode.
    /// </summary>
    public Mode mode = Mode.Player;

    /// <summary>
    /// Per-second rate at which each listed layer's weight moves toward its target; layer 2 uses
    /// 2.5 instead.
    /// </summary>
    public float layerWeightLerpSpeed = 10f;



    /// <summary>
    /// Names one animator layer index that Update fades; indexes at or beyond the animator's layer
    /// count are skipped.
    /// </summary>
    [System.Serializable]
    public class AnimatorLayerIndexInfo
    {
        public int layerIndex;
        public float targetLayerWeight;
    }

    public List<AnimatorLayerIndexInfo> animatorLayers = new List<AnimatorLayerIndexInfo>();

    /// <summary>
    /// Raw look yaw in degrees chosen by Update and read again by LateUpdate, where the eyes cover
    /// the part the head has not turned yet.
    /// </summary>
    private float rotAngleDist;
    /// <summary>
    /// Vertical look angle in degrees, positive when the target is above; 0 while following
    /// movement direction or centring.
    /// </summary>
    private float vertRotAngleDist;

    public Animator animator;

    /// <summary>
    /// Set from outside or by the blink timer to start a blink; Update clears it the same frame and
    /// restarts the sequence at step 0 from the current blinkLerp.
    /// </summary>
    public bool forceBlink;


    /// <summary>
    /// Seconds until the next automatic blink; counts down only while automatic blinking is on and
    /// the body is visible.
    /// </summary>
    private float blinkIntervalTimer;

    private bool forceBlinking;
    /// <summary>
    /// Blink phase: 0 closing toward blinkLerpTarget, 1 holding shut for 0.07 seconds, 2 reopening
    /// to 0.
    /// </summary>
    private int forceBlinkStep;

    /// <summary>
    /// How closed the eyes are, 0 open to 1 shut; LateUpdate uses it to pull the top lid onto the
    /// bottom one.
    /// </summary>
    private float blinkLerp;
    /// <summary>
    /// Remaining hold time in phase 1 of a full blink.
    /// </summary>
    private float blinkTimer;

    /// <summary>
    /// Smoothed offsets shared by both eyes, eased each LateUpdate toward values derived from the
    /// head turn and clamped to ±40 degrees.
    /// </summary>
    public float sync_Eye_Y_Offset;
    public float sync_Eye_Z_Offset;
    /// <summary>
    /// Fixed per-eye offsets added to the shared ones before the eye bones are rotated.
    /// </summary>
    public float Eye_L_Y_Offset;
    public float Eye_L_Z_Offset;
    public float Eye_R_Y_Offset;
    public float Eye_R_Z_Offset;

    /// <summary>
    /// Per-eye totals rebuilt every LateUpdate; the Y totals also feed eyelid correction.
    /// </summary>
    private float Eye_L_Z_Offset_Final;
    private float Eye_L_Y_Offset_Final;
    private float Eye_R_Z_Offset_Final;
    private float Eye_R_Y_Offset_Final;

    /// <summary>
    /// Used instead of the automatic look when automaticHeadAndEyeTurn is false: head target here,
    /// eye target in manualEyeLookTarget.
    /// </summary>
    public Vector2 manualHeadTurnTarget;
    public Vector2 manualEyeLookTarget;
    /// <summary>
    /// Automatic head target: x is rotAngleDist × 0.6, y is the vertical angle unchanged.
    /// </summary>
    private Vector2 headTurnOffsetTarget;
    /// <summary>
    /// Smoothed head turn driving the animator parameters and, in automatic mode, the eye offsets.
    /// </summary>
    private Vector2 headTurn;
    private float headLerpSpeed;

    /// <summary>
    /// Scale the eye offsets for eye bones 2 to 5; bone 1 takes the full offset.
    /// </summary>
    public float EyeLayer2DeformMultiplier;
    public float EyeLayer3DeformMultiplier;
    public float EyeLayer4DeformMultiplier;
    public float EyeLayer5DeformMultiplier;

    public Transform wingCorrectionL_Transform;
    public Transform wingCorrectionR_Transform;

    public Transform Eye1_L;
    public Transform Eye2_L;
    public Transform Eye3_L;
    public Transform Eye4_L;
    public Transform Eye5_L;

    public Transform Eye1_R;
    public Transform Eye2_R;
    public Transform Eye3_R;
    public Transform Eye4_R;
    public Transform Eye5_R;

    /// <summary>
    /// When false, the four eyelid values are not recomputed and blinking has no visible effect;
    /// blend shapes still read whatever eyelid values remain, including the inspector values of the
    /// public left ones.
    /// </summary>
    public bool enableAutoEyelidCorrection;

    /// <summary>
    /// Shift the upper end of the eyelid clamp range, which is 0.08 without offset.
    /// </summary>
    public float eyelidUpperClampOffset_L;
    public float eyelidUpperClampOffset_R;

    /// <summary>
    /// Shift the lower end of the eyelid clamp range, which is -0.025 without offset.
    /// </summary>
    public float eyelidLowerClampOffset_L;
    public float eyelidLowerClampOffset_R;

    /// <summary>
    /// Body meshes decide visibility in Update and receive eyelid, jaw, lip, cheek and brow shapes
    /// in LateUpdate.
    /// </summary>
    public List<SkinnedMeshRenderer> bodyMeshList;
    public List<SkinnedMeshRenderer> eyelashMeshList;
    /// <summary>
    /// Receive iris and pupil dilation shapes 0 to 7.
    /// </summary>
    public List<SkinnedMeshRenderer> eyeMeshList;
    /// <summary>
    /// Shape 0 of each wing mesh follows the local z of the matching wing correction transform.
    /// </summary>
    public List<SkinnedMeshRenderer> wingLeftMeshList;
    public List<SkinnedMeshRenderer> wingRightMeshList;

    /// <summary>
    /// Local x of these transforms, negated, is the base eyelid value before the eye-driven
    /// correction.
    /// </summary>
    public Transform eyelidTop_L_Transform;
    public Transform eyelidBottom_L_Transform;

    public float eyelidTop_L;
    public float eyelidBottom_L;

    public Transform eyelidTop_R_Transform;
    public Transform eyelidBottom_R_Transform;

    private float eyelidTop_R;
    private float eyelidBottom_R;

    /// <summary>
    /// Local x and y of these transforms drive lip corner shapes 18 to 31; the right side reads y
    /// with the opposite sign.
    /// </summary>
    public Transform lipCorner_L_Transform;
    public Transform lipCorner_R_Transform;

    private int lipCorner_Excaggerate_L;
    private int lipCorner_Excaggerate_R;
    private int lipCorner_Smile_Big_L;
    private int lipCorner_Smile_Big_R;
    private int lipCorner_Smile_Big_Extra_L;
    private int lipCorner_Smile_Big_Extra_R;
    private int lipCorner_Smile_L;
    private int lipCorner_Smile_R;
    private int lipCorner_Frown_Big_L;
    private int lipCorner_Frown_Big_R;
    private int lipCorner_Frown_L;
    private int lipCorner_Frown_R;
    private int lipCorner_Pucker_L;
    private int lipCorner_Pucker_R;

    public Transform lowerLipFold_Transform;
    public Transform upperLipFold_Transform;

    private int lowerLipFold;
    private int upperLipFold;

    public Transform jaw_Transform;
    /// <summary>
    /// Local x splits the jaw shapes: at 0 or above they go to 32 and 34, at -0.01 or below to 33
    /// and 35, mixed in between.
    /// </summary>
    public Transform jawLipsCloseSwitch_Transform;

    private int jaw_15;
    private int jaw_30;

    private int jaw_15_closed;
    private int jaw_30_closed;

    private int jaw_L;
    private int jaw_R;

    /// <summary>
    /// Positive local x raises the full brow shapes 38 and 39, negative x drives 40 and 41.
    /// </summary>
    public Transform browFull_L_Transform;
    public Transform browFull_R_Transform;

    private int browFull_Down_L;
    private int browFull_Down_R;
    private int browFull_Up_L;
    private int browFull_Up_R;

    /// <summary>
    /// Local x picks which brow mid shapes apply, negative x for 48 to 51 and 62 to 65, positive
    /// for 52 to 55, and local y picks up or down within them.
    /// </summary>
    public Transform browMid_L_Transform;
    public Transform browMid_R_Transform;

    private int browMid_Raise_I_L;
    private int browMid_Raise_I_R;
    private int browMid_Raise_O_L;
    private int browMid_Raise_O_R;

    private int browMid_Raise_I_Fulldown_L;
    private int browMid_Raise_I_Fulldown_R;
    private int browMid_Raise_O_Fulldown_L;
    private int browMid_Raise_O_Fulldown_R;

    private int browMid_Lower_I_L;
    private int browMid_Lower_I_R;
    private int browMid_Lower_O_L;
    private int browMid_Lower_O_R;

    /// <summary>
    /// Local y drives shapes 42 and 43, positive x drives 44 and 45, and negative x the split pairs
    /// 46/60 and 47/61.
    /// </summary>
    public Transform browInner_L_Transform;
    public Transform browInner_R_Transform;

    private int browInner_Down_L;
    private int browInner_Down_R;
    private int browInner_Up_L;
    private int browInner_Up_R;

    private int browInner_Up_Fulldown_L;
    private int browInner_Up_Fulldown_R;

    private int browInner_Scrunch_L;
    private int browInner_Scrunch_R;

    public Transform cheekPuff_L_Transform;
    public Transform cheekPuff_R_Transform;

    private int cheekPuff_L;
    private int cheekPuff_R;

    public Transform cheekInflate_L_Transform;
    public Transform cheekInflate_R_Transform;

    private int cheekInflate_L;
    private int cheekInflate_R;

    public Transform correctiveArmOpen_L_Transform;
    public Transform correctiveArmOpen_R_Transform;

    public Transform correctiveLegOpen_L_Transform;
    public Transform correctiveLegOpen_R_Transform;

    private int correctiveArmOpen_L;
    private int correctiveArmOpen_R;

    private int correctiveLegOpen_L;
    private int correctiveLegOpen_R;

    /// <summary>
    /// Local x of these drives eye mesh shapes through one tent peaking at 0.02 and another at
    /// -0.02.
    /// </summary>
    public Transform irisDilate_L_Transform;
    public Transform irisDilate_R_Transform;

    public Transform pupilDilate_L_Transform;
    public Transform pupilDilate_R_Transform;

    private int irisDilate_L;
    private int irisDilate_R;

    private int pupilDilate_L;
    private int pupilDilate_R;

    /// <summary>
    /// When set, distances and directions to targets are measured from this transform instead of
    /// this object.
    /// </summary>
    public Transform referenceTransform;

    /// <summary>
    /// Key passed to LevelLookAtTargets.GetList in Awake.
    /// </summary>
    public LookAtTargetType lookAt;

    /// <summary>
    /// While true, only lookAtTargetOverride is considered and the level list is ignored.
    /// </summary>
    public bool useLookAtTargetOverride = false;
    public Transform lookAtTargetOverride;

    /// <summary>
    /// Set in Start; head turn values reach the animator only when both parameters exist.
    /// </summary>
    private bool animatorContainsHeadTurn;
    /// <summary>
    /// Set in Start; the layer-weight rule reads Kicking, ForwardSpeed, TurnRate and Jumping only
    /// when all four exist.
    /// </summary>
    private bool animatorContainsKickingFsTrJ;

    /// <summary>
    /// Parameters cached in Awake; ContainsParameter searches this array.
    /// </summary>
    private AnimatorControllerParameter[] animatorParameters;

    private int headTurnHorizontalHash;
    private int headTurnVerticalHash;
    private int kickingHash;
    private int forwardSpeedHash;
    private int turnRateHash;
    private int jumpingHash;
    private int heyListenHash;
    private int idlingHash;

    /// <summary>
    /// animator must be assigned by now, since its parameters are cached here and every later
    /// parameter check reads that cache.
    /// </summary>
    private void Awake()
    {
        animatorParameters = animator.parameters;
        headTurnHorizontalHash = Animator.StringToHash("HeadTurnHorizontal");
        headTurnVerticalHash = Animator.StringToHash("HeadTurnVertical");
        kickingHash = Animator.StringToHash("Kicking");
        forwardSpeedHash = Animator.StringToHash("ForwardSpeed");
        turnRateHash = Animator.StringToHash("TurnRate");
        jumpingHash = Animator.StringToHash("Jumping");
        // The hashed name includes spaces and punctuation, so the animator parameter must be named
        // exactly the same.
        heyListenHash = Animator.StringToHash("Hey, Listen!");
        idlingHash = Animator.StringToHash("Idling");


        // GetComponentInParent also checks this object; when no such component exists the
        // inspector list is kept.
        LevelLookAtTargets levelLookAtTargets = GetComponentInParent<LevelLookAtTargets>();
        if (levelLookAtTargets)
        {
            lookAtTargetsOfInterest = levelLookAtTargets.GetList(lookAt);
        }

    }

    /// <summary>
    /// Runs after Awake, so the parameter cache exists; the first blink wait is drawn here.
    /// </summary>
    private void Start()
    {

        BlinkIntervalSet();

        animatorContainsHeadTurn = ContainsParameter(headTurnHorizontalHash) && ContainsParameter(headTurnVerticalHash);
        animatorContainsKickingFsTrJ = ContainsParameter(kickingHash) && ContainsParameter(forwardSpeedHash) && ContainsParameter(turnRateHash) && ContainsParameter(jumpingHash);
    }

    /// <summary>
    /// Visibility gate, target search, head smoothing, blink stepping and layer fading run in that
    /// order; later steps read values set by earlier ones in the same frame.
    /// </summary>
    private void Update()
    {
        bodyVisible = false;
        foreach (var item in bodyMeshList)
        {
            if (item.isVisible)
                bodyVisible = true;

        }

        if (bodyVisible)
        {
            // Flattened forward so yaw angles ignore the body's pitch.
            Vector3 planarForward = Vector3.ProjectOnPlane(transform.forward, Vector3.up);

            // Distance 100 stays at or above the threshold, which CalculateLookTarget reads as no
            // target accepted yet; 130 degrees is the yaw window for the first pass.
            float distance = 100f;
            float distanceThresh = lookAtTargetsDistanceThresh;
            Vector3 direction = transform.forward;
            float angleDist = 0f;
            float vertAngleDist = 0f;
            float angleDistThresh = 130f;

            if (useLookAtTargetOverride)
            {
                if (lookAtTargetOverride && lookAtTargetOverride.gameObject.activeSelf)
                {
                    // The override is tested with a 360 degree window and a 10000-unit distance
                    // and threshold, so any active override within that range is taken, and the
                    // 360 survives because CalculateLookTarget leaves it untouched.
                    CalculateLookTarget(lookAtTargetOverride, planarForward, 0, 360f, 0f, 10000f, 10000f, direction, out distance, out distanceThresh, out direction, out angleDist, out vertAngleDist, out angleDistThresh);

                }
            }
            else
            {
                if (lookAtTargetsOfInterest.Count > 0)
                {
                    // Each call feeds back the previous best; once one target is accepted its
                    // distance is below the threshold, so later targets are rejected and the first
                    // qualifying entry wins, not the nearest.
                    foreach (var item in lookAtTargetsOfInterest)
                    {
                        if (item)
                            CalculateLookTarget(item.target, planarForward, angleDist, angleDistThresh, vertAngleDist, distance, distanceThresh, direction, out distance, out distanceThresh, out direction, out angleDist, out vertAngleDist, out angleDistThresh);
                    }

                }
            }

            // CalculateLookTarget may have narrowed angleDistThresh to 70 or 90 by speed, so a
            // target accepted at 100 degrees is still dropped here when the body moves faster than
            // 3 units per second.
            if ((((lookAtTargetsOfInterest.Count > 0 || useLookAtTargetOverride) && distance < distanceThresh && Mathf.Abs(angleDist) < angleDistThresh) || heyListen))
            {
                rotAngleDist = angleDist;
                vertRotAngleDist = vertAngleDist;
                headLerpSpeedModifier = .45f;

                // ContainsParameter scans the cache each frame, so a missing Hey, Listen!
                // parameter is skipped instead of set.
                if (ContainsParameter(heyListenHash))
                    animator.SetBool(heyListenHash, true);

            }
            else
            {

                // Without a target the head follows mlpCharacter.lastDirection, except under an
                // override, where it centres.
                if (mlpCharacter && !useLookAtTargetOverride)
                {
                    // Signed yaw from the flattened forward to the last movement direction,
                    // positive toward the right.
                    rotAngleDist = Vector3.SignedAngle(planarForward, mlpCharacter.lastDirection, Vector3.up);
                    vertRotAngleDist = 0;
                    headLerpSpeedModifier = Mathf.Lerp(headLerpSpeedModifier, 1f, Time.deltaTime * 3f);

                    if (ContainsParameter(heyListenHash))
                        animator.SetBool(heyListenHash, false);
                }
                else
                {
                    rotAngleDist = 0f;
                    vertRotAngleDist = 0f;
                    headLerpSpeedModifier = Mathf.Lerp(headLerpSpeedModifier, 1f, Time.deltaTime * 3f);

                    if (ContainsParameter(heyListenHash))
                        animator.SetBool(heyListenHash, false);
                }

            }

            // Compares the raw target yaw with the smoothed head yaw; a smaller target uses the
            // Out rate, a larger one the In rate.
            if (Mathf.Abs(rotAngleDist) < Mathf.Abs(headTurn.x))
            {
                headLerpSpeed = headLerpSpeedOut * headLerpSpeedModifier;
            }
            else
            {
                headLerpSpeed = headLerpSpeedIn * headLerpSpeedModifier;
            }

            if (automaticHeadAndEyeTurn)
            {
                // Horizontal target is scaled by 0.6: a 50 degree target yaw gives 30.
                headTurnOffsetTarget = new Vector2(rotAngleDist / (100f / 60f), vertRotAngleDist);
                // Vector2.Lerp clamps its factor to 1; with In speed 3 and modifier 0.45 at 60
                // frames per second, each frame covers about 2.25 percent of the gap.
                headTurn = Vector2.Lerp(headTurn, headTurnOffsetTarget, (headLerpSpeed) * Time.deltaTime);
            }
            else
            {
                headTurn = Vector2.Lerp(headTurn, manualHeadTurnTarget, (headLerpSpeed) * Time.deltaTime);
            }

            if (animatorContainsHeadTurn)
            {
                // Values are normalised, horizontal by 90 and vertical by 66.67, so a 30 degree
                // head yaw sends 0.333 and 20 degrees of pitch sends 0.3.
                animator.SetFloat(headTurnHorizontalHash, headTurn.x / 90.0f);
                animator.SetFloat(headTurnVerticalHash, headTurn.y / (100f / 1.5f));
            }


            if (allowAutomaticBlinking)
            {
                // The timer runs only on visible frames; reaching zero draws the next wait and
                // starts a blink.
                blinkIntervalTimer -= Time.deltaTime;
                if (blinkIntervalTimer <= 0)
                {
                    BlinkIntervalSet();
                    forceBlink = true;
                }
            }

            if (forceBlink)
            {
                forceBlink = false;
                forceBlinkStep = 0;
                forceBlinking = true;
            }

            if (forceBlinking)
            {
                if (forceBlinkStep == 0)
                {
                    // Closing rises by 22 per second, so a full close takes about 0.045 seconds.
                    blinkLerp = Mathf.Clamp01(blinkLerp + Time.deltaTime * 22f);
                    if (blinkLerp >= blinkLerpTarget)
                    {
                        // Partial blinks reopen at once; full blinks hold shut first.
                        if (blinkLerpTarget != 1f)
                        {
                            forceBlinkStep = 2;
                        }
                        else
                        {
                            forceBlinkStep = 1;
                        }
                        blinkTimer = 0.07f;
                    }
                }

                if (forceBlinkStep == 1)
                {
                    blinkTimer -= Time.deltaTime;
                    if (blinkTimer <= 0f)
                    {
                        forceBlinkStep = 2;
                    }
                }

                if (forceBlinkStep == 2)
                {
                    // Eased toward slightly below zero so the clamp lands exactly on 0 and ends
                    // the blink; easing toward 0 itself would only approach it.
                    blinkLerp = Mathf.Clamp01(Mathf.Lerp(blinkLerp, -0.001f, 25f * Time.deltaTime));
                    if (blinkLerp == 0f)
                    {
                        forceBlinkStep = 0;
                        forceBlinking = false;
                    }
                }
            }

            // Layer fading happens only for the Player with at least one listed layer.
            if (mode == Mode.Player && animatorLayers.Count > 0)
            {
                foreach (var item in animatorLayers)
                {
                    if (animator.layerCount > item.layerIndex)
                    {
                        float targetWeight;
                        // Weight 0 when the animator has the four parameters and either Kicking is
                        // set, for any listed layer, or, for layers 2 and 14 only, the character
                        // moves, turns, is not idling or is jumping; every other case gives 1.
                        if (animatorContainsKickingFsTrJ && (animator.GetBool(kickingHash) || ((animator.GetFloat(forwardSpeedHash) > 0.01f || Mathf.Abs(animator.GetFloat(turnRateHash)) > 0.01f || animator.GetBool(idlingHash) == false || animator.GetBool(jumpingHash) == true)
                            && (item.layerIndex == 2 || item.layerIndex == 14))))

                        {
                            targetWeight = 0;
                        }
                        else
                        {
                            targetWeight = 1f;
                        }

                        float currentWeight = animator.GetLayerWeight(item.layerIndex);

                        float fading;
                        // Layer 2 fades at 2.5 per second, slower than the default 10.
                        if (item.layerIndex == 2)
                        {
                            fading = 2.5f;
                        }
                        else
                        {
                            fading = layerWeightLerpSpeed;
                        }

                        // Lerps from the current weight each frame, so weights approach the target
                        // gradually; at 60 frames per second and rate 10, each frame covers about
                        // 17 percent of the gap.
                        animator.SetLayerWeight(item.layerIndex, Mathf.Lerp(currentWeight, targetWeight, fading * Time.deltaTime));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the wait before the next automatic blink and how far that blink closes. With defaults,
    /// random 0.3 squared is 0.09, giving 0.3 + 5.2 × 0.09 ≈ 0.77 seconds and a full blink; random
    /// 0.2 gives 0.51 seconds, under 0.75, so that blink only reaches 0.1 to 0.5.
    /// </summary>
    private void BlinkIntervalSet()
    {
        float rndVal = Random.Range(0f, 1f);
        blinkIntervalTimer = Mathf.Lerp(minBlinkInterval, maxBlinkInterval, Mathf.Pow(rndVal, powerBlinkInterval));
        if (blinkIntervalTimer < 0.75f)
        {
            blinkLerpTarget = Random.Range(0.1f, 0.5f);
        }
        else
        {
            blinkLerpTarget = 1f;
        }
    }

    /// <summary>
    /// Runs after the animator has posed the bones, so eye offsets are added on top of the animated
    /// rotation; this relies on the animator rewriting the eye bones each frame, otherwise the
    /// offsets would add up frame after frame. It runs whether or not the body is visible.
    /// </summary>
    void LateUpdate()
    {

        float sync_Eye_X_Offset;
        float sync_Eye_Y_Target;
        if (automaticHeadAndEyeTurn)
        {
            sync_Eye_X_Offset = headTurn.x;
            // Vertical eye target is the head pitch × 2/3 with the sign flipped.
            sync_Eye_Y_Target = -headTurn.y * (100f / 150f);
        }
        else
        {
            sync_Eye_X_Offset = manualEyeLookTarget.x;
            sync_Eye_Y_Target = manualEyeLookTarget.y;
        }

        // In automatic mode the Y target works out to headTurn.y / 3: pitch 30 gives 10 degrees,
        // clamped to ±40 and eased at rate 15.
        sync_Eye_Y_Offset = Mathf.Lerp(sync_Eye_Y_Offset, Mathf.Clamp(-sync_Eye_Y_Target / 2f, -40, 40), 15.0f * Time.deltaTime);
        // Z is half the yaw the head has not covered: target 50 with headTurn.x settled at 30
        // gives 10, while a head still at 0 gives 25. In manual mode manualEyeLookTarget.x takes
        // the place of headTurn.x.
        sync_Eye_Z_Offset = Mathf.Lerp(sync_Eye_Z_Offset, Mathf.Clamp((rotAngleDist - sync_Eye_X_Offset) / 2f, -40, 40), 15.0f * Time.deltaTime);

        Eye_L_Z_Offset_Final = Eye_L_Z_Offset + sync_Eye_Z_Offset;
        Eye_R_Z_Offset_Final = Eye_R_Z_Offset + sync_Eye_Z_Offset;

        Eye_L_Y_Offset_Final = Eye_L_Y_Offset + sync_Eye_Y_Offset;
        Eye_R_Y_Offset_Final = Eye_R_Y_Offset + sync_Eye_Y_Offset;

        // Positive Z on the left eye and negative Z on the right are cut to 45 percent, so with
        // zero fixed offsets a shared +20 turns the left eye 9 and the right 20.
        if (Eye_L_Z_Offset_Final > 0)
        {
            Eye_L_Z_Offset_Final *= 0.45f;
        }

        if (Eye_R_Z_Offset_Final < 0)
        {
            Eye_R_Z_Offset_Final *= 0.45f;

        }

        // Bone 1 takes the full offset, bones 2 to 5 their layer multiplier.
        Eye1_L.localRotation = ApplyEyeRotation(Eye1_L, 1f, Eye_L_Y_Offset_Final, Eye_L_Z_Offset_Final);
        Eye2_L.localRotation = ApplyEyeRotation(Eye2_L, EyeLayer2DeformMultiplier, Eye_L_Y_Offset_Final, Eye_L_Z_Offset_Final);
        Eye3_L.localRotation = ApplyEyeRotation(Eye3_L, EyeLayer3DeformMultiplier, Eye_L_Y_Offset_Final, Eye_L_Z_Offset_Final);
        Eye4_L.localRotation = ApplyEyeRotation(Eye4_L, EyeLayer4DeformMultiplier, Eye_L_Y_Offset_Final, Eye_L_Z_Offset_Final);
        Eye5_L.localRotation = ApplyEyeRotation(Eye5_L, EyeLayer5DeformMultiplier, Eye_L_Y_Offset_Final, Eye_L_Z_Offset_Final);

        Eye1_R.localRotation = ApplyEyeRotation(Eye1_R, 1f, Eye_R_Y_Offset_Final, Eye_R_Z_Offset_Final);
        Eye2_R.localRotation = ApplyEyeRotation(Eye2_R, EyeLayer2DeformMultiplier, Eye_R_Y_Offset_Final, Eye_R_Z_Offset_Final);
        Eye3_R.localRotation = ApplyEyeRotation(Eye3_R, EyeLayer3DeformMultiplier, Eye_R_Y_Offset_Final, Eye_R_Z_Offset_Final);
        Eye4_R.localRotation = ApplyEyeRotation(Eye4_R, EyeLayer4DeformMultiplier, Eye_R_Y_Offset_Final, Eye_R_Z_Offset_Final);
        Eye5_R.localRotation = ApplyEyeRotation(Eye5_R, EyeLayer5DeformMultiplier, Eye_R_Y_Offset_Final, Eye_R_Z_Offset_Final);
        
        if (enableAutoEyelidCorrection)
        {
            // Base lid value is the negated local x plus the eye's Y offset times the multiplier,
            // clamped: x -0.05 with offset 10 and multiplier 0.001 gives 0.06.
            eyelidTop_L = Mathf.Clamp(-eyelidTop_L_Transform.localPosition.x + Eye_L_Y_Offset_Final * eyelidCorrectionMultiplierTop, -0.025f + eyelidLowerClampOffset_L, 0.08f + eyelidUpperClampOffset_L);
            eyelidBottom_L = Mathf.Clamp(-eyelidBottom_L_Transform.localPosition.x + Eye_L_Y_Offset_Final * eyelidCorrectionMultiplierBottom, -0.025f + eyelidLowerClampOffset_L, 0.08f + eyelidUpperClampOffset_L);
            eyelidTop_R = Mathf.Clamp(-eyelidTop_R_Transform.localPosition.x + Eye_R_Y_Offset_Final * eyelidCorrectionMultiplierTop, -0.025f + eyelidLowerClampOffset_R, 0.08f + eyelidUpperClampOffset_R);
            eyelidBottom_R = Mathf.Clamp(-eyelidBottom_R_Transform.localPosition.x + Eye_R_Y_Offset_Final * eyelidCorrectionMultiplierBottom, -0.025f + eyelidLowerClampOffset_R, 0.08f + eyelidUpperClampOffset_R);
            



            // Lid gap times 15.25 serves as a 0 to 1 lerp factor, so gaps of about 0.066 or more
            // give the full 0.01 extra closure, while a 0.04 gap gives 0.0061.
            float EyeLid_L_Distance = Mathf.Abs(eyelidTop_L_Transform.localPosition.x - eyelidBottom_L_Transform.localPosition.x) * 15.25f;
            float EyeLid_R_Distance = Mathf.Abs(eyelidTop_R_Transform.localPosition.x - eyelidBottom_R_Transform.localPosition.x) * 15.25f;

            if (blinkLerp > 0)
            {
                float blinkLid_L = Mathf.Lerp(0f, 0.01f, EyeLid_L_Distance);
                float blinkLid_R = Mathf.Lerp(0f, 0.01f, EyeLid_R_Distance);

                // The top lid moves onto the bottom lid plus the extra and the bottom rises by the
                // same extra, so at blinkLerp 1 both lids meet; top goes first because it reads
                // the bottom before the next line changes it.
                eyelidTop_L = Mathf.Lerp(eyelidTop_L, eyelidBottom_L + blinkLid_L, blinkLerp);
                eyelidBottom_L = Mathf.Lerp(eyelidBottom_L, eyelidBottom_L + blinkLid_L, blinkLerp);
                eyelidTop_R = Mathf.Lerp(eyelidTop_R, eyelidBottom_R + blinkLid_R, blinkLerp);
                eyelidBottom_R = Mathf.Lerp(eyelidBottom_R, eyelidBottom_R + blinkLid_R, blinkLerp);

            }
        }



        // Wing shape 0 peaks at 100 when z is -0.05 and falls to 0 at -0.1 and at 0.
        foreach (var item in wingLeftMeshList)
        {
            SetBlendShapeWeight(item, 0, CaclulateBlendShapePoseIntensity100(wingCorrectionL_Transform.localPosition.z, -0.05f, -0.1f, 0f));
        }
        foreach (var item in wingRightMeshList)
        {
            SetBlendShapeWeight(item, 0, CaclulateBlendShapePoseIntensity100(wingCorrectionR_Transform.localPosition.z, -0.05f, -0.1f, 0f));
        }
        foreach (var item in bodyMeshList)
        {
            // Four tents per lid, peaking at 0.035, 0.06, 0.08 and -0.025. Neighbouring upper
            // tents cross-fade, so 0.0475 gives 50 on shape 0 and 50 on shape 2. Even indexes are
            // left, odd right.
            SetBlendShapeWeight(item, 0, CaclulateBlendShapePoseIntensity100(eyelidTop_L, 0.035f, 0f, 0.06f));
            SetBlendShapeWeight(item, 2, CaclulateBlendShapePoseIntensity100(eyelidTop_L, 0.06f, 0.035f, 0.08f));
            SetBlendShapeWeight(item, 4, CaclulateBlendShapePoseIntensity100(eyelidTop_L, 0.08f, 0.06f, 0.1f));
            SetBlendShapeWeight(item, 6, CaclulateBlendShapePoseIntensity100(eyelidTop_L, -0.025f, -0.05f, 0f));

            SetBlendShapeWeight(item, 8, CaclulateBlendShapePoseIntensity100(eyelidBottom_L, 0.035f, 0f, 0.06f));
            SetBlendShapeWeight(item, 10, CaclulateBlendShapePoseIntensity100(eyelidBottom_L, 0.06f, 0.035f, 0.08f));
            SetBlendShapeWeight(item, 12, CaclulateBlendShapePoseIntensity100(eyelidBottom_L, 0.08f, 0.06f, 0.1f));
            SetBlendShapeWeight(item, 14, CaclulateBlendShapePoseIntensity100(eyelidBottom_L, -0.025f, -0.05f, 0f));

            SetBlendShapeWeight(item, 1, CaclulateBlendShapePoseIntensity100(eyelidTop_R, 0.035f, 0f, 0.06f));
            SetBlendShapeWeight(item, 3, CaclulateBlendShapePoseIntensity100(eyelidTop_R, 0.06f, 0.035f, 0.08f));
            SetBlendShapeWeight(item, 5, CaclulateBlendShapePoseIntensity100(eyelidTop_R, 0.08f, 0.06f, 0.1f));
            SetBlendShapeWeight(item, 7, CaclulateBlendShapePoseIntensity100(eyelidTop_R, -0.025f, -0.05f, 0f));

            SetBlendShapeWeight(item, 9, CaclulateBlendShapePoseIntensity100(eyelidBottom_R, 0.035f, 0f, 0.06f));
            SetBlendShapeWeight(item, 11, CaclulateBlendShapePoseIntensity100(eyelidBottom_R, 0.06f, 0.035f, 0.08f));
            SetBlendShapeWeight(item, 13, CaclulateBlendShapePoseIntensity100(eyelidBottom_R, 0.08f, 0.06f, 0.1f));
            SetBlendShapeWeight(item, 15, CaclulateBlendShapePoseIntensity100(eyelidBottom_R, -0.025f, -0.05f, 0f));

            // Euler angles come back from 0 to 360; the conversion gives signed values, so 350
            // becomes -10.
            float jawRotationY = Rotation180to360Conversion(jaw_Transform.localRotation.eulerAngles.y);
            float jawRotationZ = Rotation180to360Conversion(jaw_Transform.localRotation.eulerAngles.z);
            // Shape 36 peaks at -10 degrees of jaw Z over -90 to 0, shape 37 at +10 over 0 to 90.
            SetBlendShapeWeight(item, 36, CaclulateBlendShapePoseIntensity100(jawRotationZ, -10f, -90f, 0f));
            SetBlendShapeWeight(item, 37, CaclulateBlendShapePoseIntensity100(jawRotationZ, 10f, 0f, 90f));
            // Shapes 32 and 33 get the same jaw-Y tent peaking at -15, 34 and 35 one peaking at
            // -30; the lines below split each pair by the lip switch.
            SetBlendShapeWeight(item, 32, CaclulateBlendShapePoseIntensity100(jawRotationY, -15f, -30f, 0f));
            SetBlendShapeWeight(item, 34, CaclulateBlendShapePoseIntensity100(jawRotationY, -30f, -179f, -15f));
            SetBlendShapeWeight(item, 33, CaclulateBlendShapePoseIntensity100(jawRotationY, -15f, -30f, 0f));
            SetBlendShapeWeight(item, 35, CaclulateBlendShapePoseIntensity100(jawRotationY, -30f, -179f, -15f));

            // Complementary multipliers: switch x at 0 or above gives 1 and 0, at -0.01 or below 0
            // and 1, and -0.005 gives 0.5 each.
            float jawMouthShape32Multiplier = Mathf.Clamp01((0.01f + jawLipsCloseSwitch_Transform.localPosition.x) / 0.01f);
            float jawMouthShape33Multiplier = Mathf.Clamp01((-jawLipsCloseSwitch_Transform.localPosition.x) / 0.01f);

            // Reads back the weights just written, so these must follow the writes above.
            SetBlendShapeWeight(item, 32, item.GetBlendShapeWeight(32) * jawMouthShape32Multiplier);
            SetBlendShapeWeight(item, 34, item.GetBlendShapeWeight(34) * jawMouthShape32Multiplier);

            SetBlendShapeWeight(item, 33, item.GetBlendShapeWeight(33) * jawMouthShape33Multiplier);
            SetBlendShapeWeight(item, 35, item.GetBlendShapeWeight(35) * jawMouthShape33Multiplier);

            // Both read the local Euler Y of the lip fold transforms; shape 59 peaks at 60 degrees
            // over 0 to 120, shape 58 at -60 over -120 to 0.
            float upperLipRotationX = Rotation180to360Conversion(upperLipFold_Transform.localRotation.eulerAngles.y);
            float lowerLipRotationX = Rotation180to360Conversion(lowerLipFold_Transform.localRotation.eulerAngles.y);
            SetBlendShapeWeight(item, 59, CaclulateBlendShapePoseIntensity100(upperLipRotationX, 60f, 0f, 120f));
            SetBlendShapeWeight(item, 58, CaclulateBlendShapePoseIntensity100(lowerLipRotationX, -60f, -120f, 0f));

            // Cheek puff peaks at x -0.04 and inflate at -0.03, both fading to 0 at -0.08 and at
            // 0.
            SetBlendShapeWeight(item, 16, CaclulateBlendShapePoseIntensity100(cheekPuff_L_Transform.localPosition.x, -0.04f, -0.08f, 0f));
            SetBlendShapeWeight(item, 17, CaclulateBlendShapePoseIntensity100(cheekPuff_R_Transform.localPosition.x, -0.04f, -0.08f, 0f));

            SetBlendShapeWeight(item, 66, CaclulateBlendShapePoseIntensity100(cheekInflate_L_Transform.localPosition.x, -0.03f, -0.08f, 0f));
            SetBlendShapeWeight(item, 67, CaclulateBlendShapePoseIntensity100(cheekInflate_R_Transform.localPosition.x, -0.03f, -0.08f, 0f));

            // Ramps that are 1 at x 0 and 0 at x -0.04; one minus them grows as the corner moves
            // toward -0.04.
            float mutualLipCornerDataLXmin0 = Mathf.Clamp01((-0.04f - lipCorner_L_Transform.localPosition.x) / (-0.04f));
            float mutualLipCornerDataRXmin0 = Mathf.Clamp01((-0.04f - lipCorner_R_Transform.localPosition.x) / (-0.04f));

            // Ramps that are 1 at x 0 and 0 at x 0.04; one minus them grows toward +0.04.
            float mutualLipCornerDataLXplus0 = Mathf.Clamp01((0.04f - lipCorner_L_Transform.localPosition.x) / 0.04f);
            float mutualLipCornerDataRXplus0 = Mathf.Clamp01((0.04f - lipCorner_R_Transform.localPosition.x) / 0.04f);

            // Scaled to 100: the left is 100 at y 0 or below and 0 at 0.08, the right mirrors this
            // with 0 at -0.08, so 100 minus it grows as the left corner rises or the right one
            // falls.
            float mutualLipCornerDataLYmin = Mathf.Clamp01((0.08f - lipCorner_L_Transform.localPosition.y) / 0.08f) * 100f;
            float mutualLipCornerDataRYmin = Mathf.Clamp01((-0.08f - lipCorner_R_Transform.localPosition.y) / (-0.08f)) * 100f;

            // 100 at y 0 and 0 once the left corner is 0.03 lower, or the right one 0.03 higher.
            float mutualLipCornerDataLYplus = Mathf.Clamp01((-0.03f - lipCorner_L_Transform.localPosition.y) / (-0.03f)) * 100f;
            float mutualLipCornerDataRYplus = Mathf.Clamp01((0.03f - lipCorner_R_Transform.localPosition.y) / 0.03f) * 100f;

            // 0 to 1 tent peaking at x -0.04, zero at -0.05 and at 0.
            float lipCornerExaggerateLX = CaclulateBlendShapePoseIntensity(lipCorner_L_Transform.localPosition.x, -0.04f, -0.05f, 0f);
            float lipCornerExaggerateRX = CaclulateBlendShapePoseIntensity(lipCorner_R_Transform.localPosition.x, -0.04f, -0.05f, 0f);

            // Works out to (x + 0.05) / 0.01 clamped: 0 at x -0.05 and 1 at -0.04 or above, so one
            // minus it grows over the last 0.01 toward -0.05.
            float lipCornerBigLX = Mathf.Clamp01((-0.01f - lipCorner_L_Transform.localPosition.x - 0.04f) / -0.01f);
            float lipCornerBigRX = Mathf.Clamp01((-0.01f - lipCorner_R_Transform.localPosition.x - 0.04f) / -0.01f);

            // Tent peaking at x 0 and zero at ±0.04.
            float lipCornerLX = CaclulateBlendShapePoseIntensity(lipCorner_L_Transform.localPosition.x, 0f, -0.04f, 0.04f);
            float lipCornerRX = CaclulateBlendShapePoseIntensity(lipCorner_R_Transform.localPosition.x, 0f, -0.04f, 0.04f);

            // Each corner shape multiplies a horizontal factor by a vertical one; a left corner at
            // y 0.04 and x 0 gives 50 × 1 = 50 on shape 18.
            SetBlendShapeWeight(item, 18, (100f - mutualLipCornerDataLYmin) * lipCornerLX);
            SetBlendShapeWeight(item, 19, (100f - mutualLipCornerDataRYmin) * lipCornerRX);
            SetBlendShapeWeight(item, 26, (1f - mutualLipCornerDataLXmin0) * mutualLipCornerDataLYmin);
            SetBlendShapeWeight(item, 27, (1f - mutualLipCornerDataRXmin0) * mutualLipCornerDataRYmin);
            SetBlendShapeWeight(item, 20, lipCornerExaggerateLX * (100f - mutualLipCornerDataLYmin));
            SetBlendShapeWeight(item, 21, lipCornerExaggerateRX * (100f - mutualLipCornerDataRYmin));
            SetBlendShapeWeight(item, 22, (1f - lipCornerBigLX) * (100f - mutualLipCornerDataLYmin));
            SetBlendShapeWeight(item, 23, (1f - lipCornerBigRX) * (100f - mutualLipCornerDataRYmin));

            if (characterType == CharacterType.Izzy)
            {
                SetBlendShapeWeight(item, 68, 0f);
                SetBlendShapeWeight(item, 69, 0f);
                SetBlendShapeWeight(item, 70, 0f);
                SetBlendShapeWeight(item, 71, 0f);
            }

            SetBlendShapeWeight(item, 28, (1f - mutualLipCornerDataLXplus0) * mutualLipCornerDataLYmin);
            SetBlendShapeWeight(item, 29, (1f - mutualLipCornerDataRXplus0) * mutualLipCornerDataRYmin);
            SetBlendShapeWeight(item, 24, (1f - mutualLipCornerDataLXplus0) * (100f - mutualLipCornerDataLYmin));
            SetBlendShapeWeight(item, 25, (1f - mutualLipCornerDataRXplus0) * (100f - mutualLipCornerDataRYmin));

            // Grow as the left corner drops or the right one rises, reaching 100 at 0.03.
            SetBlendShapeWeight(item, 30, 100f - mutualLipCornerDataLYplus);
            SetBlendShapeWeight(item, 31, 100f - mutualLipCornerDataRYplus);
            // Brow up shapes work out to 100 × clamp01(x / 0.09): 0 at x 0 and 100 at 0.09.
            SetBlendShapeWeight(item, 38, 100 * (1 - Mathf.Clamp01((0.09f - browFull_L_Transform.localPosition.x) / 0.09f)));
            SetBlendShapeWeight(item, 39, 100 * (1 - Mathf.Clamp01((0.09f - browFull_R_Transform.localPosition.x) / 0.09f)));
            // Brow down shapes reach 100 at x -0.03.
            SetBlendShapeWeight(item, 40, 100 * (1 - Mathf.Clamp01((-0.03f - browFull_L_Transform.localPosition.x) / (-0.03f))));
            SetBlendShapeWeight(item, 41, 100 * (1 - Mathf.Clamp01((-0.03f - browFull_R_Transform.localPosition.x) / (-0.03f))));
            // Inner brow y: the left shape grows as y falls to -0.03, the right one as y rises to
            // 0.03.
            SetBlendShapeWeight(item, 42, 100 * (1 - Mathf.Clamp01((-0.03f - browInner_L_Transform.localPosition.y) / (-0.03f))));
            SetBlendShapeWeight(item, 43, 100 * (1 - Mathf.Clamp01((0.03f - browInner_R_Transform.localPosition.y) / 0.03f)));
            SetBlendShapeWeight(item, 44, 100 * (1 - Mathf.Clamp01((0.08f - browInner_L_Transform.localPosition.x) / 0.08f)));
            SetBlendShapeWeight(item, 45, 100 * (1 - Mathf.Clamp01((0.08f - browInner_R_Transform.localPosition.x) / 0.08f)));

            // Reaches 100 at x -0.03.
            float browInner_L_X = 100 * (1 - Mathf.Clamp01((-0.03f - browInner_L_Transform.localPosition.x) / (-0.03f)));
            float browInner_R_X = 100 * (1 - Mathf.Clamp01((-0.03f - browInner_R_Transform.localPosition.x) / (-0.03f)));
            // Splits the inner value between a plain and a raised-brow shape by shape 38 or 39,
            // which must already be written this frame; 38 at 25 sends 75 percent to 46 and 25
            // percent to 60.
            SetBlendShapeWeight(item, 46, browInner_L_X * (1 - item.GetBlendShapeWeight(38) / 100f));
            SetBlendShapeWeight(item, 47, browInner_R_X * (1 - item.GetBlendShapeWeight(39) / 100f));
            SetBlendShapeWeight(item, 60, browInner_L_X * (item.GetBlendShapeWeight(38) / 100f));
            SetBlendShapeWeight(item, 61, browInner_R_X * (item.GetBlendShapeWeight(39) / 100f));


            // The y factor is 0.5 at y 0, 1 at 0.015 below and 0 at 0.015 above, mirrored on the
            // right; the x factor reaches 1 at x -0.03. Up and down y factors sum to 1 between
            // ±0.015.
            float browMid_L_Y_Down = 100 * (1 - Mathf.Clamp01((-0.015f - browMid_L_Transform.localPosition.y) / (-0.03f))) * (1 - Mathf.Clamp01((-0.03f - browMid_L_Transform.localPosition.x) / (-0.03f)));
            float browMid_R_Y_Down = 100 * (1 - Mathf.Clamp01((0.015f - browMid_R_Transform.localPosition.y) / 0.03f)) * (1 - Mathf.Clamp01((-0.03f - browMid_R_Transform.localPosition.x) / (-0.03f)));

            float browMid_L_Y_Up = 100 * (1 - Mathf.Clamp01((0.015f - browMid_L_Transform.localPosition.y) / 0.03f)) * (1 - Mathf.Clamp01((-0.03f - browMid_L_Transform.localPosition.x) / (-0.03f)));
            float browMid_R_Y_Up = 100 * (1 - Mathf.Clamp01((-0.015f - browMid_R_Transform.localPosition.y) / (-0.03f))) * (1 - Mathf.Clamp01((-0.03f - browMid_R_Transform.localPosition.x) / (-0.03f)));

            // Same split by shape 38 or 39 as the inner brow.
            SetBlendShapeWeight(item, 48, browMid_L_Y_Down * (1 - item.GetBlendShapeWeight(38) / 100f));
            SetBlendShapeWeight(item, 49, browMid_R_Y_Down * (1 - item.GetBlendShapeWeight(39) / 100f));
            SetBlendShapeWeight(item, 62, browMid_L_Y_Down * (item.GetBlendShapeWeight(38) / 100f));
            SetBlendShapeWeight(item, 63, browMid_R_Y_Down * (item.GetBlendShapeWeight(39) / 100f));
            SetBlendShapeWeight(item, 50, browMid_L_Y_Up * (1 - item.GetBlendShapeWeight(38) / 100f));
            SetBlendShapeWeight(item, 51, browMid_R_Y_Up * (1 - item.GetBlendShapeWeight(39) / 100f));
            SetBlendShapeWeight(item, 64, browMid_L_Y_Up * (item.GetBlendShapeWeight(38) / 100f));
            SetBlendShapeWeight(item, 65, browMid_R_Y_Up * (item.GetBlendShapeWeight(39) / 100f));

            // Same y factors, but the x factor reaches 1 at x +0.03, and these write shapes 52 to
            // 55 without the brow split.
            float browMid_L_Y_Up2 = 100 * (1 - Mathf.Clamp01((0.015f - browMid_L_Transform.localPosition.y) / 0.03f)) * (1 - Mathf.Clamp01((0.03f - browMid_L_Transform.localPosition.x) / 0.03f));
            float browMid_R_Y_Up2 = 100 * (1 - Mathf.Clamp01((-0.015f - browMid_R_Transform.localPosition.y) / (-0.03f))) * (1 - Mathf.Clamp01((0.03f - browMid_R_Transform.localPosition.x) / 0.03f));

            float browMid_L_Y_Down2 = 100 * (1 - Mathf.Clamp01((-0.015f - browMid_L_Transform.localPosition.y) / (-0.03f))) * (1 - Mathf.Clamp01((0.03f - browMid_L_Transform.localPosition.x) / 0.03f));
            float browMid_R_Y_Down2 = 100 * (1 - Mathf.Clamp01((0.015f - browMid_R_Transform.localPosition.y) / 0.03f)) * (1 - Mathf.Clamp01((0.03f - browMid_R_Transform.localPosition.x) / 0.03f));


            SetBlendShapeWeight(item, 52, browMid_L_Y_Down2);
            SetBlendShapeWeight(item, 53, browMid_R_Y_Down2);
            SetBlendShapeWeight(item, 54, browMid_L_Y_Up2);
            SetBlendShapeWeight(item, 55, browMid_R_Y_Up2);
        }

        // Eyelashes get the same sixteen eyelid tents as the body, so lashes follow the lids.
        foreach (var item in eyelashMeshList)
        {
            SetBlendShapeWeight(item, 0, CaclulateBlendShapePoseIntensity100(eyelidTop_L, 0.035f, 0f, 0.06f));
            SetBlendShapeWeight(item, 2, CaclulateBlendShapePoseIntensity100(eyelidTop_L, 0.06f, 0.035f, 0.08f));
            SetBlendShapeWeight(item, 4, CaclulateBlendShapePoseIntensity100(eyelidTop_L, 0.08f, 0.06f, 0.1f));
            SetBlendShapeWeight(item, 6, CaclulateBlendShapePoseIntensity100(eyelidTop_L, -0.025f, -0.05f, 0f));

            SetBlendShapeWeight(item, 8, CaclulateBlendShapePoseIntensity100(eyelidBottom_L, 0.035f, 0f, 0.06f));
            SetBlendShapeWeight(item, 10, CaclulateBlendShapePoseIntensity100(eyelidBottom_L, 0.06f, 0.035f, 0.08f));
            SetBlendShapeWeight(item, 12, CaclulateBlendShapePoseIntensity100(eyelidBottom_L, 0.08f, 0.06f, 0.1f));
            SetBlendShapeWeight(item, 14, CaclulateBlendShapePoseIntensity100(eyelidBottom_L, -0.025f, -0.05f, 0f));

            SetBlendShapeWeight(item, 1, CaclulateBlendShapePoseIntensity100(eyelidTop_R, 0.035f, 0f, 0.06f));
            SetBlendShapeWeight(item, 3, CaclulateBlendShapePoseIntensity100(eyelidTop_R, 0.06f, 0.035f, 0.08f));
            SetBlendShapeWeight(item, 5, CaclulateBlendShapePoseIntensity100(eyelidTop_R, 0.08f, 0.06f, 0.1f));
            SetBlendShapeWeight(item, 7, CaclulateBlendShapePoseIntensity100(eyelidTop_R, -0.025f, -0.05f, 0f));

            SetBlendShapeWeight(item, 9, CaclulateBlendShapePoseIntensity100(eyelidBottom_R, 0.035f, 0f, 0.06f));
            SetBlendShapeWeight(item, 11, CaclulateBlendShapePoseIntensity100(eyelidBottom_R, 0.06f, 0.035f, 0.08f));
            SetBlendShapeWeight(item, 13, CaclulateBlendShapePoseIntensity100(eyelidBottom_R, 0.08f, 0.06f, 0.1f));
            SetBlendShapeWeight(item, 15, CaclulateBlendShapePoseIntensity100(eyelidBottom_R, -0.025f, -0.05f, 0f));
        }

        foreach (var item in eyeMeshList)
        {
            // Iris shapes 0 and 4 peak at x 0.02, shapes 1 and 5 at -0.02, each over a 0.04 span;
            // pupils use 2 and 6, then 3 and 7, the same way.
            SetBlendShapeWeight(item, 0, CaclulateBlendShapePoseIntensity100(irisDilate_L_Transform.localPosition.x, 0.02f, 0f, 0.04f));
            SetBlendShapeWeight(item, 4, CaclulateBlendShapePoseIntensity100(irisDilate_R_Transform.localPosition.x, 0.02f, 0f, 0.04f));

            SetBlendShapeWeight(item, 1, CaclulateBlendShapePoseIntensity100(irisDilate_L_Transform.localPosition.x, -0.02f, -0.04f, 0f));
            SetBlendShapeWeight(item, 5, CaclulateBlendShapePoseIntensity100(irisDilate_R_Transform.localPosition.x, -0.02f, -0.04f, 0f));

            SetBlendShapeWeight(item, 2, CaclulateBlendShapePoseIntensity100(pupilDilate_L_Transform.localPosition.x, 0.02f, 0f, 0.04f));
            SetBlendShapeWeight(item, 6, CaclulateBlendShapePoseIntensity100(pupilDilate_R_Transform.localPosition.x, 0.02f, 0f, 0.04f));

            SetBlendShapeWeight(item, 3, CaclulateBlendShapePoseIntensity100(pupilDilate_L_Transform.localPosition.x, -0.02f, -0.04f, 0f));
            SetBlendShapeWeight(item, 7, CaclulateBlendShapePoseIntensity100(pupilDilate_R_Transform.localPosition.x, -0.02f, -0.04f, 0f));
        }
    }

    /// <summary>
    /// Skips meshes without a shared mesh and indexes at or beyond its blend shape count, so rigs
    /// with fewer shapes take only the ones they have.
    /// </summary>
    private void SetBlendShapeWeight(SkinnedMeshRenderer mesh, int idx, float value)
    {
        if (null != mesh.sharedMesh && mesh.sharedMesh.blendShapeCount > idx)
        {
            mesh.SetBlendShapeWeight(idx, value);
        }
    }

    /// <summary>
    /// Maps angles above 180 to negative ones, e.g. 270 to -90; 180 itself stays.
    /// </summary>
    private float Rotation180to360Conversion(float rot)
    {
        if (rot > 180f)
        {
            return rot - 360f;
        }
        return rot;
    }
    /// <summary>
    /// Keeps the current local Euler X and adds the scaled offsets to Y and Z; offset 10 with
    /// multiplier 0.5 adds 5 degrees.
    /// </summary>
    private Quaternion ApplyEyeRotation(Transform EyeTransform, float multiplier, float yOffset, float zOffset)
    {
        return Quaternion.Euler(EyeTransform.localRotation.eulerAngles.x, EyeTransform.localRotation.eulerAngles.y + yOffset * multiplier, EyeTransform.localRotation.eulerAngles.z + zOffset * multiplier);
    }
    /// <summary>
    /// Weighted sum of the four eyelid poses using the same peaks as the eyelid tents: open 1 with
    /// the rest 0 gives 0.06.
    /// </summary>
    private float CalculateEyelidIntensity(float openHalf, float open, float openFull, float close)
    {
        return (openHalf * 0.035f) + (open * 0.06f) + (openFull * 0.08f) + (close * -0.025f);
    }
    /// <summary>
    /// Tent from 0 to 100: 100 at threshold, falling linearly to 0 at start below and at end above,
    /// clamped outside. Value 0.0475 with threshold 0.035 and end 0.06 gives (1 - 0.0125 / 0.025) ×
    /// 100 = 50. A value equal to threshold takes the lower branch and still returns 100.
    /// </summary>
    private float CaclulateBlendShapePoseIntensity100(float eyelidPoseValue, float threshold, float start, float end)
    {
        if (eyelidPoseValue > threshold)
            return Mathf.Clamp((-(1 / (end - threshold) * (eyelidPoseValue - threshold)) + 1f) * 100f, 0, 100);
        else
            return Mathf.Clamp((-(1 / (start - threshold) * (eyelidPoseValue - threshold)) + 1f) * 100f, 0, 100);

    }
    /// <summary>
    /// Same tent scaled 0 to 1; x 0.02 with threshold 0 and end 0.04 gives 0.5.
    /// </summary>
    private float CaclulateBlendShapePoseIntensity(float eyelidPoseValue, float threshold, float start, float end)
    {
        if (eyelidPoseValue > threshold)
            return Mathf.Clamp01(-(1 / (end - threshold) * (eyelidPoseValue - threshold)) + 1f);
        else
            return Mathf.Clamp01(-(1 / (start - threshold) * (eyelidPoseValue - threshold)) + 1f);
    }


    /// <summary>
    /// Tests one target against the current best and returns either that target's values or the
    /// inputs unchanged. Acceptance needs the target closer than distanceThresh and its scaled yaw
    /// within angleDistThresh. It also needs no earlier acceptance, which is read from distance
    /// still being at or above the threshold.
    /// </summary>
    private void CalculateLookTarget(Transform trans, Vector3 planarForward, float angleDist, float angleDistThresh, float vertAngleDist, float distance, float distanceThresh, Vector3 direction, out float outDistance, out float outDistanceThresh, out Vector3 outDirection, out float outAngleDist, out float outVertAngleDist, out float outAngleDistThresh)
    {
        // Outputs start as the inputs, so a rejected or inactive target changes nothing.
        outDistance = distance;
        outDistanceThresh = distanceThresh;
        outDirection = direction;
        outAngleDist = angleDist;
        outVertAngleDist = vertAngleDist;
        outAngleDistThresh = angleDistThresh;

        if (null != trans && trans.gameObject.activeInHierarchy)
        {
            float dist;
            Vector3 xyzTargetDir;

            if (referenceTransform)
            {
                dist = Vector3.Distance(referenceTransform.position, trans.position);
                xyzTargetDir = (trans.position - referenceTransform.position).normalized;
            }
            else
            {
                dist = Vector3.Distance(transform.position, trans.position);
                xyzTargetDir = (trans.position - transform.position).normalized;
            }

            Vector3 zxTargetDir = new Vector3(xyzTargetDir.x, 0, xyzTargetDir.z);
            // Yaw to the flattened direction, positive to the right, scaled by 1.15: a target 40
            // degrees right counts as 46.
            float aDist = Vector3.SignedAngle(planarForward, zxTargetDir, Vector3.up) * 1.15f;
            // The angle between the flat and full direction is unsigned; the y check below makes
            // it negative for targets below.
            float vertADist = Vector3.Angle(zxTargetDir, xyzTargetDir);
            if (xyzTargetDir.y < 0)
            {
                vertADist = vertADist * -1f;
            }

            // The yaw window for later checks narrows with body speed: above 3 units per second it
            // is 70, above 1 it is 90, otherwise 130. Requires mlpCharacter.bodyController.body
            // whenever mlpCharacter is set.
            float defaultAngDistThresh = 130f;
            if (mlpCharacter)
            {
                Rigidbody bodyR = mlpCharacter.bodyController.body;
                if (bodyR.velocity.magnitude > 3f)
                {
                    defaultAngDistThresh = 70f;
                }
                else if (bodyR.velocity.magnitude > 1f)
                {
                    defaultAngDistThresh = 90f;
                }
            }

            if ((dist < distanceThresh) && Mathf.Abs(aDist) < angleDistThresh && distance >= distanceThresh)
            {
                outDistance = dist;
                outDirection = xyzTargetDir;
                outAngleDist = aDist;
                outVertAngleDist = vertADist;

                // The override's 360 window is kept, so Update's angle check passes for it.
                if (outAngleDistThresh != 360)
                {
                    outAngleDistThresh = defaultAngDistThresh;
                }
            }
        }
    }
    /// <summary>
    /// Turns the override on even when passed null; then no target qualifies and, since the
    /// override flag blocks the movement-direction branch, the head centres until
    /// ResetLookAtOverrides.
    /// </summary>
    public void LookAt(GameObject gameObject)
    {
        useLookAtTargetOverride = true;
        if (gameObject)
        {
            lookAtTargetOverride = gameObject.transform;
        }
        else
        {
            lookAtTargetOverride = null;
        }
    }
    /// <summary>
    /// Returns to the level target list and, when no target qualifies, to following movement
    /// direction.
    /// </summary>
    public void ResetLookAtOverrides()
    {
        lookAtTargetOverride = null;
        useLookAtTargetOverride = false;
    }
    /// <summary>
    /// Linear search of the cache filled in Awake; an animator with no parameters gives false.
    /// </summary>
    private bool ContainsParameter(int parametervalue)
    {
        foreach (var item in animatorParameters)
        {
            if (item.nameHash == parametervalue)
                return true;
        }
        return false;
    }
}
