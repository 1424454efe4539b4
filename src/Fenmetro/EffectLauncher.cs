/*
 * Starts and controls effects through MainSystem.effectsManager for this object's hierarchy.
 * Effects are identified to the manager by name only. A launch passes the given object's name,
 * plus a child transform found below this object as the spawn context.
 */
using UnityEngine;

namespace Fenmetro
{
    public class EffectLauncher : MonoBehaviour
    {
        /// <summary>
        /// Entry point for animation events: the event's object parameter supplies the effect and
        /// its string parameter the child name, and the launched object is discarded.
        /// </summary>
        public void launchEffect(AnimationEvent anim_event)
        {
            launchEffect(anim_event.objectReferenceParameter as GameObject, anim_event.stringParameter);
        }

        public GameObject launchEffect(GameObject effectLauncher, string child)
        {
            if (effectLauncher == null)
            {
                Debug.LogError("EffectLauncher::launchEffect: effect GameObject is null");
                return null;
            }

            EffectsManager.TEffectContext effectContext = new EffectsManager.TEffectContext();
            GameObject effect = effectLauncher;

            effectContext.transform = transform.FindChildRecursively(child);
            if (effectContext.transform == null)
            {
                Debug.LogError("[EffectLauncher] Error launching '" + effectLauncher.name + "' effect: Child '" + child + "' not found in parent '" + this.name + "'.");
                return null;
            }

            // Only effect.name reaches the manager, so for example a prefab named Spark launches
            // whatever the manager knows as Spark.
            return MainSystem.effectsManager.LaunchEffect(effect.name, effectContext);
        }

        public void KillEffect(GameObject effect)
        {
            // Takes a spawned instance carrying an Effect component and passes its prefab's name,
            // matching the name key used at launch.
            MainSystem.effectsManager.KillEffect(effect.GetComponent<Effect>().effectPrefab.name);
        }

        public void KillParticleSystem(GameObject effect)
        {
            MainSystem.effectsManager.KillParticleSystem(effect.GetComponent<Effect>().effectPrefab.name);
        }

        public void HideEffect(string effectName)
        {
            // Addressed directly by name, unlike the kill methods, which take an instance.
            MainSystem.effectsManager.SetEffectHidden(effectName, true);
        }

        public void UnhideEffect(string effectName)
        {
            MainSystem.effectsManager.SetEffectHidden(effectName, false);
        }

    }
}
