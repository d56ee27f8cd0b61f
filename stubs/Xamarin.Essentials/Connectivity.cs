// Stand-in for Xamarin.Essentials.Connectivity: the phone's network state, changed by PhoneState.SetOnline.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Only two states here; the Xamarin.Essentials enum also has Unknown, Local and
    /// ConstrainedInternet.
    /// </summary>
    public enum NetworkAccess { None, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess { get; internal set; } = NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void RaiseChanged(NetworkAccess access) =>
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
    }
}
