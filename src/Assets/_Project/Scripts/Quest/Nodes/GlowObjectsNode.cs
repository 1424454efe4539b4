/*
 * Animates emissive strength on every MeshRenderer material under the listed objects over duration
 * seconds, following animationCurve mapped onto 0 to 50. With holdFlow false the step completes as
 * soon as the animation starts; with holdFlow true it completes when the animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlowObjectsNode : GameNode
{
    public List<GameObject> gameObjects;
    public float duration = 1.5f;
    public bool holdFlow;
    public AnimationCurve animationCurve;

    List<Material> glowMaterials = new List<Material>();

    void OnEnable()
    {
        foreach(var g_obj in gameObjects)
        {
            foreach(var mr in g_obj.GetComponentsInChildren<MeshRenderer>())
            {
                glowMaterials.AddRange(mr.materials);
            }
        }

        // The coroutine is started on parent rather than on this node, so its lifetime follows
        // parent.
        parent.StartCoroutine(GlowAnimation());
        
        if(!holdFlow)
            onStepDone(this);
    }

    IEnumerator GlowAnimation()
    {
        
        float T = 0;
        float normalizedT = 0;
        // Using <= gives a last frame at or just past 1. For example, duration 1.5 with 0.5 s
        // frames evaluates t = 0, 0.33, 0.67 and 1, then stops at 1.33.
        while(normalizedT <= 1)
        {
            float v = animationCurve.Evaluate(normalizedT);
            v = Mathf.Lerp(0, 50, v);

            foreach(var m in glowMaterials)
            {
                if(m.HasProperty("_EmissiveStrength"))
                    m.SetFloat("_EmissiveStrength", v);
            }

            T+= Time.deltaTime;
            normalizedT = T / duration;
            yield return null;
        }

        if(holdFlow)
            onStepDone(this);
    }
}
