/*
 * Empty module: each read returns a new empty array, Types returns null, and Initialize does
 * nothing.
 */
using System;

namespace Selnotor.DataModels
{
    public sealed class Module : IModule
    {
        public IMapCreator[] AutoMapperMappings => new IMapCreator[]
        {
        };

        public Type[] SingletonTypes => new Type[]
        {
        };

        public Type[] Types => null;

        public void Initialize()
        {
            
        }
    }
}
