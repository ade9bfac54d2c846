/*
 * A pluggable unit supplying AutoMapper maps, two type lists and an Initialize step.
 */
using System;

namespace Selnotor.DataModels
{
    public interface IModule
    {
        IMapCreator[] AutoMapperMappings { get; }

        Type[] SingletonTypes { get; }
        Type[] Types { get; }

        void Initialize();
    }
}
