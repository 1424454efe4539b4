/*
 * Timeline mixer that writes blended float and Color shader properties onto the material bound to
 * the track, each frame. Which properties to write comes from the first input's parameter lists.
 * For each one, the weighted values of inputs defining the same key are summed, and any weight
 * short of 1 is filled with the material's value cached the first time that key was seen. Those
 * cached originals are written back and cleared when the playable is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Fenmetro
{
    public class MaterialMixer : PlayableBehaviour
    {
        /// <summary>
        /// Built lazily on the first processed frame and dropped on destroy.
        /// </summary>
        MaterialData _materialData;

        // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if (_materialData == null)
            {
                // The material is captured only when _materialData is null. A binding that is not
                // a Material gives null here, and every frame returns early.
                _materialData = new MaterialData() { material = playerData as Material };
            }

            if (_materialData.material == null)
            {
                return;
            }

            ApplyKeyValues<float, MaterialBehaviour.KeyValueFloat>(_materialData, playable, (behaviour) => behaviour.parameters.keyValueFloats);
            ApplyKeyValues<Color, MaterialBehaviour.KeyValueColor>(_materialData, playable, (behaviour) => behaviour.parameters.keyValueColors);
        }

        /// <summary>
        /// T is the property value type, and U is the key-value entry type returned by
        /// keyValuesGetter for each behaviour.
        /// </summary>
        public static void ApplyKeyValues<T, U>(MaterialData materialData, Playable playable, System.Func<MaterialBehaviour, List<U>> keyValuesGetter) where U : MaterialBehaviour.KeyValue<T>
        {
            // Input 0 decides which keys are written. Keys found only on other inputs are ignored.
            ScriptPlayable<MaterialBehaviour> sp = (ScriptPlayable<MaterialBehaviour>)playable.GetInput(0);
            MaterialBehaviour materialBehaviourInitial = sp.GetBehaviour();
            List<U> keyValuesInitial = keyValuesGetter(materialBehaviourInitial);

            //No key-values specified then return
            if (keyValuesInitial.Count <= 0)
            {
                return;
            }

            //Find out the type of the value
            MaterialBehaviour.KeyValue<T> keyValueInitial = keyValuesInitial[0];
            // Only float and Color are handled. For any other T nothing is cached, blended or set.
            System.Type type = typeof(T);
            bool isFloat = type == typeof(float);
            bool isColor = type == typeof(Color);

            //Iterate the params to seek the key-values
            for (int i = 0; i < keyValuesInitial.Count; i++)
            {
                //Check if we cached the default value for the parameter. If not try to query it.
                if (isFloat) AddDefaultParam(materialData, keyValuesInitial[i].parameterKey, materialData.material.GetFloat, materialData.defaultFloatValues);
                else if (isColor) AddDefaultParam(materialData, keyValuesInitial[i].parameterKey, materialData.material.GetColor, materialData.defaultColorValues);

                // The blended fields are shared across keys and both types, so they are reset for
                // every key.
                materialData.blendedFloat = 0;
                materialData.blendedColor = new Color(0, 0, 0, 0);

                float totalWeight = 0f;

                //Loop the input clips to apply
                for (int j = 0, inputCount = playable.GetInputCount(); j < inputCount; j++)
                {
                    float inputWeight = playable.GetInputWeight(j);

                    //Blend value
                    ScriptPlayable<MaterialBehaviour> inputPlayable = (ScriptPlayable<MaterialBehaviour>)playable.GetInput(j);
                    MaterialBehaviour input = inputPlayable.GetBehaviour();
                    // The first entry with the same key string is used. Inputs without that key
                    // add neither value nor weight.
                    MaterialBehaviour.KeyValue<T> keyValue = keyValuesGetter(input).Find(kv => kv.parameterKey == keyValuesInitial[i].parameterKey);
                    if (keyValue == null)
                    {
                        continue;
                    }

                    if (isFloat)
                    {
                        float value = (float)(object)keyValue.parameterValue;
                        materialData.blendedFloat += value * inputWeight;
                    } else if (isColor)
                    {
                        Color color = (Color)(object)keyValue.parameterValue;
                        materialData.blendedColor += color * inputWeight;
                    }    

                    // Only inputs that define the key count toward the weight.
                    totalWeight += inputWeight;
                }

                //Fill the remaining weight with the cached default value
                if (totalWeight < 1f)
                {
                    // The gap is filled from the cached default. For example, one input with
                    // weight 0.25 and value 4, plus a default of 2, gives 1 + 2 × 0.75 = 2.5. With
                    // no cached default the gap counts as 0, and weights above 1 are not
                    // normalised.
                    float defaultFloat;
                    Color defaultColor;
                    if (isFloat && materialData.defaultFloatValues.TryGetValue(keyValuesInitial[i].parameterKey, out defaultFloat))
                    {
                        materialData.blendedFloat += defaultFloat * (1f - totalWeight);
                    }
                    else if (isColor && materialData.defaultColorValues.TryGetValue(keyValuesInitial[i].parameterKey, out defaultColor))
                    {
                        materialData.blendedColor += defaultColor * (1f - totalWeight);
                    }
                }

                //Set properties
                if (isFloat)
                {
                    materialData.material.SetFloat(keyValuesInitial[i].parameterKey, materialData.blendedFloat);
                }
                else if (isColor)
                {
                    materialData.material.SetColor(keyValuesInitial[i].parameterKey, materialData.blendedColor);
                }
                    
            }
        }

        //Add a value to the default param dictionary if the value does not exist already
        public static void AddDefaultParam<T>(MaterialData materialData, string key, System.Func<string, T> shaderPropGetter, Dictionary<string, T> defaultValues)
        {
            // A value is cached only once and only when the material has the property, so the
            // cache keeps the value from before this mixer first wrote it.
            if (!defaultValues.ContainsKey(key) && materialData.material.HasProperty(key))
            {
                T defaultValue = shaderPropGetter(key);
                defaultValues.Add(key, defaultValue);
            }
        }

        // NOTE: This function is called at runtime and edit time.  Keep that in mind when setting the values of properties.
        public override void OnPlayableDestroy(Playable playable)
        {
            // Nothing to restore if no frame captured a material.
            if (_materialData == null || _materialData.material == null)
            {
                return;
            }

            RestoreDefaults(_materialData);
            // Cleared so that a later ProcessFrame starts over with fresh defaults.
            _materialData = null;
        }

        /// <summary>
        /// Writes back every cached original, then empties both caches so a second call does
        /// nothing.
        /// </summary>
        public static void RestoreDefaults(MaterialData materialData)
        {
            foreach (KeyValuePair<string, float> defaultValuePair in materialData.defaultFloatValues)
            {
                materialData.material.SetFloat(defaultValuePair.Key, defaultValuePair.Value);
            }
            materialData.defaultFloatValues.Clear();

            foreach (KeyValuePair<string, Color> defaultValuePair in materialData.defaultColorValues)
            {
                materialData.material.SetColor(defaultValuePair.Key, defaultValuePair.Value);
            }
            materialData.defaultColorValues.Clear();
        }

        /// <summary>
        /// Holds the bound material, the per-key blend scratch values and the caches of original
        /// property values.
        /// </summary>
        public class MaterialData
        {
            public Material material;
            public float blendedFloat;
            public Color blendedColor;

            public Dictionary<string, float> defaultFloatValues = new Dictionary<string, float>();
            public Dictionary<string, Color> defaultColorValues = new Dictionary<string, Color>();
        }
    }
}
