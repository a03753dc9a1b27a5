// The reward that an ad network reports for a watched rewarded ad: currency type and amount (written from its callers).
namespace AdMediator
{
    public class MediatorReward
    {
        public string Type;
        public double Amount;

        public override string ToString()
        {
            return Type + " " + Amount;
        }
    }
}
