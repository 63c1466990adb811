namespace Shifter.Network
{
    /// <summary>
    /// Follows the phone's network access from the first read of Instance on.
    /// </summary>
    public class NetworkListener
    {
        private static NetworkListener instance;

        public static NetworkListener Instance => instance ??= new NetworkListener();

        public NetworkAccess CurrentNetworkState { get; private set; }

        private NetworkListener()
        {
            CurrentNetworkState = Connectivity.Current.NetworkAccess;
            Connectivity.Current.ConnectivityChanged += (sender, e) => CurrentNetworkState = e.NetworkAccess;
        }
    }
}
