/*
 * Base for IDataChanged implementers; subclasses raise DataChanged by calling OnDataChanged, which
 * does nothing when there are no subscribers.
 */
using System;

namespace Selnotor.DataCache
{
    public abstract class DataChangedBase : IDataChanged
    {
        public event EventHandler DataChanged;

        protected virtual void OnDataChanged() => DataChanged?.Invoke(this, EventArgs.Empty);
    }
}
