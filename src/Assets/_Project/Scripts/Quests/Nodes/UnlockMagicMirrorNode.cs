/*
 * Unlocks the magic mirror, checks the stored bits score for further unlocks, and finishes
 * immediately within OnEnable.
 */
using MiniJSON;

public class UnlockMagicMirrorNode : GameNode
{
    private void OnEnable()
    {
        MagicMirror magicMirror = GetResource<MagicMirror>("");
        magicMirror.Unlock();

        // unlock endless by bits count
        DataObject scoreData = GetResource<DataObject>("ScoresDataObject");
        int bits = (int)Json.GetFloat(scoreData.GetObject(), "bits");
        // The mirror's data is saved here only when CheckForBitsUnlocks returns false.
        if (!magicMirror.CheckForBitsUnlocks(bits))
        {
            magicMirror.dataObject.Save();
        }
        
        onStepDone(this);
    }
}
