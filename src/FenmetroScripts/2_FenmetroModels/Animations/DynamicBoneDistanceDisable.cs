/*
 * Each frame, enables the DynamicBone only while the camera is near enough and at least one listed
 * mesh is rendered. The distance limit scales with the quality LOD bias and inversely with camera
 * field of view relative to 35 degrees. It can also swap in other inert and elasticity values
 * while a mesh's first blend shape is at full weight.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicBoneDistanceDisable : MonoBehaviour
{
    public float baseDistance;
    private DynamicBone dynamicBone;

    public List<SkinnedMeshRenderer> meshes;
    
    public bool changeSettingOnBlendShapeChange;
    public float blendShapeInert;
    private float originalInert;
    public float blendShapeElasticity;
    private float originalElasticity;

    private void Start()
    {
        dynamicBone = GetComponent<DynamicBone>();
        originalInert = dynamicBone.m_Inert;
        originalElasticity = dynamicBone.m_Elasticity;
    }

    private void Update()
    {
        if(dynamicBone)
        {
            var lodBias = QualitySettings.lodBias;
            var camPos = Fenmetro.NonPersistentSingleton<BaseSystem>.Get().globalReferences.MainCamera.transform.position;
            // Example: a 70 degree field of view gives fovBias 0.5, so with baseDistance 10 and
            // lodBias 2 the limit is 10.
            var fovBias = 1f / (Fenmetro.NonPersistentSingleton<BaseSystem>.Get().globalReferences.MainCamera.fieldOfView / 35f);
            var objPos = this.transform.position;

            var distance = Vector3.Distance(camPos, objPos);
            bool visible = false;
            bool checkBlendShape = false;
            foreach (var mesh in meshes)
            {
                if(mesh.isVisible) { visible = true; }
                // checkBlendShape is set after the first iteration, so only the first mesh in the
                // list decides the settings swap.
                if(!checkBlendShape && changeSettingOnBlendShapeChange)
                {
                    if(mesh.GetBlendShapeWeight(0) == 100)
                    {
                        dynamicBone.m_Inert = blendShapeInert;
                        dynamicBone.m_Elasticity = blendShapeElasticity;
                    }
                    else
                    {
                        dynamicBone.m_Inert = originalInert;
                        dynamicBone.m_Elasticity = originalElasticity;
                    }
                }
                checkBlendShape = true;
            }
            // The bone is also disabled when no listed mesh is visible, which includes an empty
            // meshes list.
            if(distance > baseDistance * lodBias * fovBias || !visible)
            {
                dynamicBone.enabled = false;
            }
            else
            {
                dynamicBone.enabled = true;
            }
        }
    }
}
