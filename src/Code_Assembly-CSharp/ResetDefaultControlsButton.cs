/*
 * MonoBehaviour holding inspector references to controller and keyboard panels, their icon lists,
 * a disclaimer object and a set of Selectables. Of its methods only Awake has a body, caching the
 * BaseSystem singleton, while SetDefaults, OnEnable and OnDisable are empty.
 */
using System.Collections.Generic;
using Fenmetro;
using UnityEngine;
using UnityEngine.EventSystems;

public class ResetDefaultControlsButton : MonoBehaviour
{
    public GameObject controllers;

    public GameObject keyboards;

    public List<GameObject> controllerIcons;

    public List<GameObject> keyboardIcons;

    public GameObject stadiaDisclaimer;

    /// <summary>
    /// The Space attributes only add gaps in the inspector layout.
    /// </summary>
    [Space]
    public Selectables selectables;

    [Space]
    public Selectable defaultControls;

    [Space]
    public Selectable deleteButton;

    public Selectable rotateButton;

    public Selectable jumpButton;

    public Selectable interactButton;

    public Selectable rollerbladesButton;

    public Selectable selectButton;

    public Selectable menuLeftButton;

    public GameObject text;

    public GameObject icon;

    public UnityEngine.UI.Image image;

    private BaseSystem baseSystem;

    private PlatformNativeFunctionsStadia nativeFunctionsStadia;

    private void Awake()
    {
        baseSystem = NonPersistentSingleton<BaseSystem>.Get();
    }

    public void SetDefaults()
    {
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
