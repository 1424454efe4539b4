/*
 * A bomb that pops once, on collision or, when characterOnly is set, when the character enters its
 * trigger. Blop spawns a PoppingCollectibles prefab and passes it the follow target, the bomb's
 * rigidbody and the collected state. It then plays the clip, raises onCollected, disables and
 * destroys itself and spawns an effect. SetCollectedState greys the renderer and clears
 * onCollected, so a bomb that was already collected notifies no listeners when it pops.
 */
using Fenmetro;
using System;
using UnityEngine;


public class PoppingBomb : MonoBehaviour
{
  public Action onCollected = () => { };

  public Rigidbody body;

  public GameObject poppingCollectiblesPrefab;

  public GameObject fxPrefab;

  public CharacterTrigger characterTrigger;

  public Renderer renderer;


  public Rigidbody followingObject;

  public AudioClip clip;

  bool done;
  public bool characterOnly;

  public bool collected;

  void OnEnable()
  {
    characterTrigger.onCharacterEnter += OnCharacterEnter;
    // The trigger object is active only for characterOnly bombs; otherwise collisions pop the
    // bomb.
    characterTrigger.gameObject.SetActive(characterOnly);
  }

  void OnDisable()
  {
    characterTrigger.onCharacterEnter -= OnCharacterEnter;
  }

  void OnCollisionEnter(Collision collision)
  {
    if (!done && !characterOnly)
    {
      Blop();
    }
  }

  void OnCollisionStay(Collision collision)
  {
    if (!done && !characterOnly)
    {
      Blop();
    }
  }

  void OnCharacterEnter(GameObject characterObject, GameObject other)
  {
    if (!done && characterOnly)
    {
      Blop();
    }
  }

  public void SetCollectedState(bool collected)
  {
    this.collected = collected;

    if (collected)
    {
      var col = Color.gray;
      // A MaterialPropertyBlock changes the colour on this renderer alone and leaves the shared
      // material untouched.
      var block = new MaterialPropertyBlock();
      renderer.GetPropertyBlock(block);
      block.SetColor("_BaseColor", col);
      renderer.SetPropertyBlock(block);

      onCollected = () => { };
    }
  }

  public void Blop()
  {
    if (!done)
    {
      done = true;

      var popC = Instantiate(poppingCollectiblesPrefab, transform.position, Quaternion.identity).GetComponent<PoppingCollectibles>();

      popC.followingObject = followingObject;

      popC.PopCollectibles(body, collected);

      BaseSystem bsSystem = Fenmetro.NonPersistentSingleton<BaseSystem>.Get();

      bsSystem.audioClipChannel.Play(clip);
      onCollected();
      gameObject.SetActive(false);
      Destroy(gameObject);
      Instantiate(fxPrefab).transform.position = transform.position;
    }
  }
}
