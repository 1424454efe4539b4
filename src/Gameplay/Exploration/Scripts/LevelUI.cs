/*
 * Level UI for the magic bit count. Each MagicBitAddedToManager event increases the bits value
 * stored in the scores data object, refreshes the text and raises OnBitsChanged. It also shows the
 * rollers UI when the stored rollers flag is set, and toggles the bits panel through ShowBits.
 */
using System;
using Fenmetro;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;

public class LevelUI : MonoBehaviour
{
    public static LevelUI instance;

    public Text bitsText;
    public GameObject bitsPanel;
    public RollersUI rollersUI;
    public DataObject scoresDataObject;

    public event Action<int> OnBitsChanged = (_) => { };
    public event Action<bool> OnShow = (_) => { };

    private void Awake()
    {
        instance = this;
        // Registering in Awake pairs with unregistering in OnDestroy, so a destroyed LevelUI
        // receives no events.
        NonPersistentSingleton<BaseSystem>.Get().eventManager.Register<MagicBitAddedToManager>(OnMagicBitAdded);
    }

    private void Start()
    {
        bitsText.text = GetAmountOfBits().ToString();
        rollersUI.gameObject.SetActive(Json.GetBool(scoresDataObject.GetObject(), "rollers"));
    }

    private void OnDestroy()
    {
        BaseSystem baseSystem = NonPersistentSingleton<BaseSystem>.Get();
        // BaseSystem may already be gone during teardown, so the unregister call is guarded.
        if (null != baseSystem)
        {
            baseSystem.eventManager.Unregister<MagicBitAddedToManager>(OnMagicBitAdded);
        }
        if (instance == this)
        {
            instance = null;
        }
    }

    private void OnMagicBitAdded(MagicBitAddedToManager args)
    {
        OnCollected();
    }

    public void OnCollected()
    {
        // The count is read from the data object rather than cached; for example, a stored 4
        // becomes 5. The change stays in memory, because nothing here saves it.
        int bits = GetAmountOfBits() + 1;
        Json.Set(scoresDataObject.GetObject(), "bits", bits);
        bitsText.text = bits.ToString();
        OnBitsChanged(bits);
    }

    public int GetAmountOfBits()
    {
        // If the bits key is missing, the count is 0.
        return Json.GetInt(scoresDataObject.GetObject(), "bits", 0);
    }

    public void ShowBits(bool show)
    {
        bitsPanel.SetActive(show);
        OnShow(show);
    }
}
