/*
 * Gives a model a settable Guid identity; ModelBase and SynchronizationInfo implement it.
 */
using System;

namespace Selnotor.DataModels
{
    public interface IGuidModel
    {
        Guid Id { get; set; }
    }
}
