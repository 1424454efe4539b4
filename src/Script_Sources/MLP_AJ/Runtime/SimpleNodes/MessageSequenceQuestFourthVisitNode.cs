/*
 * Extends the message sequence node so that a skip first lets each listed EnableElementOnMessage
 * apply its state change, then runs the base skip.
 */
using System;

public class MessageSequenceQuestFourthVisitNode : MessageSequenceQuestNode
{
    public EnableElementOnMessage[] elementsForSkip;
    public override void Skip(Action skipDone) {
        for (int j = 0; j < elementsForSkip.Length; j++) {
            elementsForSkip[j].WorkDuringSkip();
        }
        base.Skip(skipDone);
    }
}
