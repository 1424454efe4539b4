/// <summary>
/// Contract for granting a reward, given the RewardNode passed in.
/// </summary>
public interface IReward
{
    void GetReward(RewardNode node);
}
