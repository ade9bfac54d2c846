/*
 * Reports whether the device currently has internet access. It re-raises Xamarin.Essentials
 * connectivity changes as its own event, passing the original sender and this service so handlers
 * can read IsDataConnected. The subscription is made in the constructor.
 */
using System;
using Selnotor.DataModels.Services;
using Xamarin.Essentials;
using NetworkAccess = Xamarin.Essentials.NetworkAccess;

namespace Selnotor.Client.Android.Services
{
    public sealed class PlatformNetworkStatusService : IPlatformNetworkStatusService
    {
        public PlatformNetworkStatusService()
        {
            Connectivity.ConnectivityChanged += this.Connectivity_ConnectivityChanged;
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            this.NetworkStatusChanged?.Invoke(sender, this);
        }

        /// <summary>
        /// Only full internet access counts; local or constrained access reads as false.
        /// </summary>
        public bool IsDataConnected => Connectivity.NetworkAccess == NetworkAccess.Internet;

        public event EventHandler<IPlatformNetworkStatusService> NetworkStatusChanged;
    }
}
