/*
 * A connectivity flag and a change event whose argument is the service itself, so handlers can
 * read IsDataConnected.
 */
using System;

namespace Selnotor.DataModels.Services
{
    public interface IPlatformNetworkStatusService
    {
        bool IsDataConnected { get; }

        event EventHandler<IPlatformNetworkStatusService> NetworkStatusChanged;
    }
}
