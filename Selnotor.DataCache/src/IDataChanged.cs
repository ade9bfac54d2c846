/*
 * Declares the DataChanged event shared by repositories and database services.
 */
using System;
using Selnotor.DataModels;

namespace Selnotor.DataCache
{
    public interface IDataChanged
    {
        event EventHandler DataChanged;
    }
}
