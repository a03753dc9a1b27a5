// Passes one network's events on to the Mediator, naming the network that sent them (written from its callers).
namespace AdMediator
{
    /// <summary>
    /// Each IAdMediatorListener call goes to the IAdNetworkListener method of the same name with
    /// the stored network put first. The other arguments pass through unchanged, and no event is
    /// filtered, delayed or reordered.
    /// </summary>
    public class MediatorNetworkListener : IAdMediatorListener
    {
        /// <summary>
        /// Set once in the constructor, so one instance speaks for one network only. The receiver
        /// tells which network raised an event by this first argument.
        /// </summary>
        private readonly IAdMediator network;
        private readonly IAdNetworkListener listener;

        /// <summary>
        /// Neither argument is checked here; a null listener throws a NullReferenceException only
        /// when the first event arrives.
        /// </summary>
        public MediatorNetworkListener(IAdMediator network, IAdNetworkListener listener)
        {
            this.network = network;
            this.listener = listener;
        }

        public void OnInitialized()
        {
            listener.OnInitialized(network);
        }

        public void OnAdLoaded(string adId)
        {
            listener.OnAdLoaded(network, adId);
        }

        public void OnAdClosed(string adId, string viewId)
        {
            listener.OnAdClosed(network, adId, viewId);
        }

        public void OnAdFailed(string adId, string error)
        {
            listener.OnAdFailed(network, adId, error);
        }

        public void OnAdOpening(string adId, string viewId)
        {
            listener.OnAdOpening(network, adId, viewId);
        }

        public void OnAdClicked(string adId)
        {
            listener.OnAdClicked(network, adId);
        }

        public void OnAdBegan(string adId, string viewId)
        {
            listener.OnAdBegan(network, adId, viewId);
        }

        public void OnAdEnded(string adId, string viewId)
        {
            listener.OnAdEnded(network, adId, viewId);
        }

        /// <summary>
        /// The same reward instance the network reported reaches the receiver.
        /// </summary>
        public void OnAdRewarded(string adId, string viewId, MediatorReward reward)
        {
            listener.OnAdRewarded(network, adId, viewId, reward);
        }
    }
}
