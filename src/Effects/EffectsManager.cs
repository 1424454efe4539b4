/*
 * Loads effect prefabs from packs into pools keyed by name, then hands out pooled instances that
 * are placed, rotated and scaled relative to a caller-supplied context, optionally tracking it.
 * Each launch stamps the instance with a fresh id. Delayed kills scheduled for an earlier launch
 * therefore do nothing once that instance has been killed and reused. Launched instances are kept
 * in a list. Scene loads, KillAllEffects and KillEffectsOnObject drain it through KillEffect,
 * which deactivates an instance and puts it back under its grouping parent. Lookups by name
 * compare name hashes against the launched list and act on the first match.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenmetro
{
    public class EffectsManager : MonoBehaviour
    {
        /// <summary>
        /// Packs are loaded in array order during Awake. When two resources share a name, only the
        /// first is kept and the later one is logged as already loaded.
        /// </summary>
        [SerializeField] private EffectPack[] _effectPacks;

        /// <summary>
        /// Keyed by the pack resource's GameObject name, not the effect prefab's name. LaunchEffect
        /// needs this entry and a pool under the same key.
        /// </summary>
        private Dictionary<string, Effect> _effectDefs = new Dictionary<string, Effect>();
        /// <summary>
        /// A definition can exist without a pool when its effect prefab is missing. Launching that
        /// name then logs "Effect Pool not found".
        /// </summary>
        private Dictionary<string, GameObjectPool> _effectPools = new Dictionary<string, GameObjectPool>();
        /// <summary>
        /// Instances currently handed out. The kill-all loops always kill index 0 and rely on
        /// KillEffect removing it, so each pass shrinks the list.
        /// </summary>
        private List<GameObject> _launchedEffects = new List<GameObject>();
        /// <summary>
        /// Entries stay after a kill; only the next launch overwrites them. An instance that was
        /// never launched reads 0, which no launch is given.
        /// </summary>
        private Dictionary<GameObject, int> _launchIds = new Dictionary<GameObject, int>();
        /// <summary>
        /// Pre-incremented before use, so the first launch gets id 1.
        /// </summary>
        private int _nextLaunchId = 0;

        /// <summary>
        /// Child of this manager named "Effects". Pooled objects end up one level deeper, under
        /// per-name "&lt;name&gt; Instances" children.
        /// </summary>
        private GameObject _effectRoot;

        void Awake()
        {
            // Created before any pack loads, because LoadPack passes this transform to every pool
            // it builds.
            _effectRoot = new GameObject("Effects");
            _effectRoot.transform.SetParent(transform);

            foreach (EffectPack effectPack in _effectPacks)
            {
                LoadPack(effectPack);
            }

            // From here on, every scene load kills all launched effects.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        /// <summary>
        /// TryGetValue leaves id at 0 on a miss, so unknown objects return 0.
        /// </summary>
        private int GetLaunchId(GameObject obj)
        {
            int id;
            _launchIds.TryGetValue(obj, out id);
            return id;
        }

        /// <summary>
        /// For each resource with an Effect component, registers the definition and builds a pool
        /// of numPoolesObjects prefab copies under the effect root. Each pooled object is then
        /// regrouped under its name child. A bad entry is logged and skipped, and the loop goes on
        /// with the next one.
        /// </summary>
        public void LoadPack(EffectPack effectPack)
        {
            for (int i = 0; i < effectPack.effectResources.Length; i++)
            {
                EffectPack.Effect pack_effect = effectPack.effectResources[i];
                GameObject effect_res = pack_effect.resource;
                if (effect_res == null)
                {
                    Debug.LogError("Missing effect res in pack effect '???'");
                }
                else
                {
                    Effect effRef = effect_res.GetComponent<Effect>();
                    if (effRef == null)
                    {
                        Debug.LogError("Missing effect def in resource '" + effect_res.name + "'");
                    }
                    else
                    {
                        // Checked first because Dictionary.Add throws on an existing key.
                        if (_effectDefs.ContainsKey(effect_res.name))
                        {
                            Debug.LogError("[Effect Manager::LoadPack] Effect '" + effect_res.name + "' is already loaded.");
                        }
                        else
                        {
                            // Registered before the prefab check, so a missing prefab leaves a
                            // definition with no pool.
                            _effectDefs.Add(effect_res.name, effRef);

                            if (effRef.effectPrefab == null)
                            {
                                Debug.LogError("Missing effect prefab in EffectLauncher '" + effect_res.name + "'");
                            }
                            else
                            {
                                GameObjectPool pool = new GameObjectPool(effRef.effectPrefab, pack_effect.numPoolesObjects, _effectRoot.transform);
                                // Moves every pooled object from the effect root into its "<prefab
                                // name> Instances" child.
                                pool.DoToEveryObject((GameObject obj) => AddToEffectsParent(obj));
                                _effectPools.Add(effect_res.name, pool);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The launched list is cleared without calling KillEffect, so those instances are not
        /// deactivated here. Launch ids and grouping children are left as they are.
        /// </summary>
        public void UnloadAll()
        {
            _launchedEffects.Clear();
            _effectDefs.Clear();

            foreach (KeyValuePair<string, GameObjectPool> pair in _effectPools)
                pair.Value.Clear();
            _effectPools.Clear();
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
        {
            // Terminates because KillEffect removes the instance it is given, even when that
            // instance is null or already inactive.
            while (_launchedEffects.Count > 0)
                KillEffect(_launchedEffects[0]);
        }

        /// <summary>
        /// Needs both a pool and a definition under the name. If the pool's GetItem returns null,
        /// null is returned without any log.
        /// </summary>
        public GameObject LaunchEffect(string name, TEffectContext context)
        {
            if (_effectPools.ContainsKey(name))
            {
                if (!_effectDefs.ContainsKey(name))
                {
                    Debug.LogError("Effect Def '" + name + "' not found!");
                    return null;
                }

                GameObject effectInstance = _effectPools[name].GetItem();
                if (effectInstance != null)
                    return LaunchEffect(effectInstance, _effectDefs[name], context);
            }
            else
            {
                Debug.LogError("Effect Pool '" + name + "' not found!");
            }
            return null;
        }

        GameObject LaunchEffect(GameObject effectInstance, Effect effectDef, TEffectContext context)
        {
            // Checked before activation, so on a null anchor the instance is neither activated,
            // given an id nor added to the launched list.
            if (context.transform == null)
            {
                Debug.LogError("Launching an effect in a null transform!");
                return null;
            }

            effectInstance.SetActive(true);
            // A reused instance gets a new id here, which invalidates any delayed kill still
            // pending from its previous launch.
            int launchId = ++_nextLaunchId;
            _launchIds[effectInstance] = launchId;

            // Jitter only on world x and y; z is always 0.
            Vector3 random_offset = new Vector3(UnityEngine.Random.Range(effectDef.minRandomizeOffset.x, effectDef.maxRandomizeOffset.x),
                                                UnityEngine.Random.Range(effectDef.minRandomizeOffset.y, effectDef.maxRandomizeOffset.y),
                                                0);

            // The definition's launchOffset is expressed in the anchor's local axes. For an anchor
            // rotated 90° about Y, forward is (1,0,0) and right is (0,0,-1), so an offset of
            // (1,0,2) becomes (2,0,-1) in world space.
            Vector3 launchOffset = context.transform.forward * effectDef.launchOffset.z +
                                   context.transform.right * effectDef.launchOffset.x +
                                   context.transform.up * effectDef.launchOffset.y;

            // Position is the anchor position, plus the rotated launch offset, plus the random
            // jitter, plus the context's world-space offset.
            effectInstance.transform.position = context.transform.transform.position + launchOffset + random_offset + context.offset;
            // Non-local scale is set here. Local scale is set later, after tracking is configured.
            // Either way the result is multiplied by the context scale at the end.
            if (!effectDef.localScale)
                effectInstance.transform.localScale = effectDef.scale;

            if (effectDef.lookAtObject)
            {
                Vector3 lookat_pos = context.lookat_pos + effectDef.lookAtOffset;
                ExtGameObject.LookAtXY(effectInstance, lookat_pos);
            }

            // Per-axis random Euler angles in degrees, added to rotationOffset below.
            Vector3 random_rotation = new Vector3(UnityEngine.Random.Range(effectDef.minRandomRotation.x, effectDef.maxRandomRotation.x),
                                                  UnityEngine.Random.Range(effectDef.minRandomRotation.y, effectDef.maxRandomRotation.y),
                                                  UnityEngine.Random.Range(effectDef.minRandomRotation.z, effectDef.maxRandomRotation.z));

            Vector3 rotation = effectDef.rotationOffset + random_rotation;

            // The tracker is only configured when some tracking flag is set. Otherwise a tracker
            // left on a reused instance keeps whatever state KillEffect gave it.
            if (effectDef.tracksPosition || effectDef.tracksRotationX || effectDef.tracksRotationY || effectDef.tracksRotationZ || effectDef.worldRotationTrackingY)
            {
                EffectTracker effect_tracker = effectInstance.GetComponent<EffectTracker>();
                if (effect_tracker == null)
                    effect_tracker = effectInstance.AddComponent<EffectTracker>();

                effect_tracker._tracksPosition = effectDef.tracksPosition;
                effect_tracker._tracksRotationX = effectDef.tracksRotationX;
                effect_tracker._tracksRotationY = effectDef.tracksRotationY;
                effect_tracker._tracksRotationZ = effectDef.tracksRotationZ;
                effect_tracker._worldRotationTracking = effectDef.worldRotationTrackingY;
                effect_tracker._hideWithTrackedObject = effectDef.hideWithTrackedObject;
                effect_tracker.SetTrackedObject(context.transform.gameObject);
                // The tracker receives the raw launchOffset, not the rotated offset, the jitter or
                // the context offset.
                effect_tracker._positionOffset = effectDef.launchOffset;
                effect_tracker._rotationOffset = Quaternion.Euler(rotation);
            }

            effectInstance.transform.localRotation = Quaternion.Euler(rotation);
            // A negative _timeToKill means no automatic stop. Zero or more schedules
            // KillParticleSystem after that delay.
            if (effectDef._timeToKill >= 0)
            {
                MainSystem.asyncUtils.DelayedAction(() =>
                {
                    // Compares against the id captured at launch. For example, if launch 5 is
                    // killed and the instance is relaunched as 6, the old callback sees 6 ≠ 5 and
                    // does nothing.
                    if (GetLaunchId(effectInstance) == launchId)
                        KillParticleSystem(effectInstance);
                }, effectDef._timeToKill, true);
            }

            _launchedEffects.Add(effectInstance);

            if (effectDef.localScale)
                effectInstance.transform.localScale = effectDef.scale;

            //Multiply the effect scale so that it "carries" the master scale;
            Vector3 scale = effectInstance.transform.localScale;
            // Component-wise product. For example, scale (2,2,2) with context scale (0.5,1,3)
            // gives (1,2,6).
            effectInstance.transform.localScale = new Vector3(scale.x * context.scale.x, scale.y * context.scale.y, scale.z * context.scale.z);

            return effectInstance;
        }

        /// <summary>
        /// Transform.Find with a plain name matches a direct child only. The "&lt;name&gt;
        /// Instances" group is created on first use, and null objects are ignored.
        /// </summary>
        public void AddToEffectsParent(GameObject obj)
        {
            if (null != obj)
            {
                string path = obj.name + " Instances";
                Transform obj_trans = this._effectRoot.transform.Find(path);
                if (obj_trans == null)
                {
                    obj_trans = new GameObject(path).transform;
                    obj_trans.SetParent(this._effectRoot.transform);
                }

                obj.transform.SetParent(obj_trans);
            }
        }

        /// <summary>
        /// Takes an instance from the pool without activating it, stamping an id or adding it to
        /// the launched list.
        /// </summary>
        public GameObject GetEffectPrefab(string effect_name)
        {
            if (!this._effectPools.ContainsKey(effect_name))
            {
                Debug.LogError("GetEffect: Prefab '" + effect_name + "' not found.");
                return null;
            }
            return this._effectPools[effect_name].GetItem();
        }

        private GameObject GetLaunchedEffect(string effect_name)
        {
            // Matches by comparing name hashes. FindAll keeps launch order, so the oldest matching
            // launched instance is returned.
            List<GameObject> obj_list = this._launchedEffects.FindAll((GameObject obj) => { return HHash.GetHash(obj.name) == HHash.GetHash(effect_name); });
            if (obj_list.Count == 0)
            {
                Debug.LogError("[EffectManager::GetLaunchedEffect] Object '" + effect_name + "' was not launched. Maybe are you trying to kill the launcher?");
                return null;
            }

            return obj_list[0];
        }

        /// <summary>
        /// Passes includeInactive as true, so inactive pooled instances under the effect root are
        /// included.
        /// </summary>
        public T[] GetEffectComponentsOfType<T>() where T : MonoBehaviour
        {
            return _effectRoot.GetComponentsInChildren<T>(true);
        }

        /// <summary>
        /// When nothing matches, KillEffect still runs with null. It then only removes null from
        /// the list and skips regrouping.
        /// </summary>
        public void KillEffect(string effect_name)
        {
            GameObject obj = GetLaunchedEffect(effect_name);
            KillEffect(obj);
        }

        public void KillParticleSystem(string effect_name)
        {
            // Only considers launched instances whose root has a ParticleSystem that is still
            // emitting. With no match, null is passed on and ignored.
            GameObject particleEffect = _launchedEffects.Find((effect) =>
            {
                ParticleSystem particles = effect.GetComponent<ParticleSystem>();

                return particles != null && particles.isEmitting && HHash.GetHash(effect.name) == HHash.GetHash(effect_name);
            });

            KillParticleSystem(particleEffect);
        }

        /// <summary>
        /// Stops every child particle system, then kills the instance once the longest
        /// startLifetime.constantMax / simulationSpeed has passed. For example, systems with 2 s at
        /// speed 0.5 and 3 s at speed 1 give a 4 s delay.
        /// </summary>
        public void KillParticleSystem(GameObject particleEffect)
        {
            if (particleEffect != null)
            {
                // With no particle systems the delay stays 0.
                float totalTime = 0.0f;

                ParticleSystem[] allPS = particleEffect.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particleSystem in allPS)
                {
                    particleSystem.Stop();

                    float time = particleSystem.main.startLifetime.constantMax / particleSystem.main.simulationSpeed;
                    if (time > totalTime)
                    {
                        totalTime = time;
                    }
                }

                // kill the entire prefab after
                int launchId = GetLaunchId(particleEffect);
                // Captures the id now, so a kill followed by a relaunch before the delay ends
                // turns this callback into a no-op.
                MainSystem.asyncUtils.DelayedAction(() =>
                {
                    if (GetLaunchId(particleEffect) == launchId)
                        KillEffect(particleEffect);
                }, totalTime, true);
            }
        }

        /// <summary>
        /// Kills an effect prefab instance. 
        /// </summary>
        public void KillEffect(GameObject effectInstance)
        {
            // Null is tolerated; the removal and regrouping below still run.
            if (effectInstance != null)
            {
                // Only an active instance is reset, so deactivation and the tracker reset happen
                // once. An inactive one is still removed from the list and regrouped.
                if (effectInstance.activeSelf)
                {
                    // Includes inactive children, so a reused instance starts with every renderer
                    // enabled again.
                    Renderer[] allRenderers = effectInstance.GetComponentsInChildren<Renderer>(true);
                    foreach (Renderer r in allRenderers)
                        r.enabled = true;

                    effectInstance.SetActive(false);

                    EffectTracker effect_tracker = effectInstance.GetComponent<EffectTracker>();
                    if (effect_tracker != null)
                    {
                        // Only position tracking and hiding are cleared; the rotation tracking
                        // flags keep their values.
                        effect_tracker._tracksPosition = false;
                        effect_tracker._hideWithTrackedObject = false;
                    }
                }
            }

            _launchedEffects.Remove(effectInstance);
            // Regrouping also detaches the instance from any object it had been parented under.
            AddToEffectsParent(effectInstance);
        }

        /// <summary>
        /// Walks the hierarchy recursively. The index only advances when the child was not killed,
        /// because a killed child is reparented away and the next sibling moves into slot i.
        /// </summary>
        public void KillEffectsOnObject(GameObject obj)
        {
            Transform t = obj.transform;
            for (int i = 0; i < t.childCount;)
            {
                GameObject child = t.GetChild(i).gameObject;
                if (_launchedEffects.Contains(child))
                {
                    // Detached before the kill, so the children of obj shift down at once.
                    child.transform.SetParent(null);
                    KillEffect(child);
                }
                else
                {
                    i++;
                }

                KillEffectsOnObject(child);
            }
        }

        /// <summary>
        /// Same drain as on scene load, so it ends once every launched instance has been removed.
        /// </summary>
        public void KillAllEffects()
        {
            while (_launchedEffects.Count > 0)
                KillEffect(_launchedEffects[0]);
        }

        /// <summary>
        /// Acts on the first launched instance with a matching name hash. Without an EffectTracker
        /// nothing changes.
        /// </summary>
        public void SetEffectHidden(string effect_name, bool how)
        {
            GameObject obj = GetLaunchedEffect(effect_name);
            if (obj)
            {
                EffectTracker effect_tracker = obj.GetComponent<EffectTracker>();
                if (effect_tracker != null)
                    effect_tracker.SetHidden(how);
            }
        }

        /// <summary>
        /// The transform must be non-null or launching fails. lookat_pos is only read when the
        /// definition's lookAtObject is set, offset is in world space, and scale multiplies the
        /// final local scale.
        /// </summary>
        public class TEffectContext
        {
            public Vector3 lookat_pos = Vector3.zero;
            public Transform transform = null;
            public Vector3 offset = Vector3.zero;
            public Vector3 scale = Vector3.one;
        }
    }
}
