/*
 * A quest attached under a character, either timed or untimed. Enabling it reports the start and
 * sets a countdown from timeQuest, Update lowers the countdown every frame, and OnQuestDone
 * reports whether the quest succeeded. A timeQuest of zero means the quest has no timer.
 */
using UnityEngine;
using System;

public class MinigameQuest : MonoBehaviour
{
    public Action<MinigameQuest, bool> onMinigameQuestDone = (MinigameQuest a, bool b) => { };
    public Action<MinigameQuest> onMinigameQuestStarted = (MinigameQuest a) => { };
    public Action<MinigameQuest> onMinigameError = (MinigameQuest a) => { };
    public Action<bool> onInteractable = (bool a) => { };

    public float timeQuest;
    public float _timerQuest;

    private MLPCharacter character
    {
        get
        {
            // Looked up again on every access from the parent object.
            return transform.parent.GetComponent<MLPCharacter>();
        }
    }

    protected virtual void OnEnable()
    {
        OnQuestStarted();
    }

    public MLPCharacter GetCharacter()
    {
        return character;
    }

    public virtual void OnQuestStarted()
    {
        onMinigameQuestStarted(this);

        if (timeQuest != 0f)
        {
            _timerQuest = timeQuest;
        }
    }

    public virtual void OnQuestDone()
    {
        // Succeeds if untimed or if the countdown has reached zero or below. With timeQuest 5,
        // finishing after 3 seconds leaves 2 and reports false.
        onMinigameQuestDone(this, (timeQuest == 0f || (timeQuest != 0f && _timerQuest <= 0f)) ? true : false);
    }

    void Update()
    {
        if (timeQuest != 0f)
        {
            _timerQuest -= Time.deltaTime;
        }
    }

    public virtual void OnCharacterEnter(GameObject characterObject, GameObject otherObject)
    {

    }

    public virtual void OnCharacterExit(GameObject characterObject, GameObject otherObject)
    {

    }
}
