/*
 * Registers nothing: Initialize does no work, and the mapping and both type lists are always empty
 * arrays.
 */
using System;
using Selnotor.DataModels;

namespace Selnotor.DataCache
{
    public sealed class Module : IModule
    {
        public void Initialize()
        {
        }

        public IMapCreator[] AutoMapperMappings => Array.Empty<IMapCreator>();

        public Type[] SingletonTypes => Array.Empty<Type>();

        public Type[] Types => Array.Empty<Type>();
    }
}
