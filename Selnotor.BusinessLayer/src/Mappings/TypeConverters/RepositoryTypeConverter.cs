/*
 * An AutoMapper converter base that turns a source key into a repository model and memoises each
 * result in a per-instance dictionary for two minutes. Convert checks the cache first, resolves
 * the repository from the MvvmCross IoC container on the first miss, and hands the actual lookup
 * to ConvertInternal in a subclass. When the cache already holds more than 100 entries, each
 * insertion first drops expired entries. If fewer than 20 were expired, it then evicts the least
 * recently accessed entries to make up the difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using MvvmCross;
using Selnotor.DataCache;
using Selnotor.DataModels.Models;

namespace Selnotor.BusinessLayer.Mappings.TypeConverters
{
    public abstract class RepositoryTypeConverter<TSource, TDestination>
        : ITypeConverter<TSource, TDestination> where TDestination : ModelBase
    {
        private const int MaxCacheSize = 100;
        private const double ReduceCacheValue = 0.2;
        private const int MaxMinutesOld = 2;

        private readonly int itemsToRemove;
        private readonly Dictionary<TSource, CacheContext> objectCache;

        private IRepository<TDestination> repository;

        protected RepositoryTypeConverter()
        {
            repository = null;
            objectCache = new Dictionary<TSource, CacheContext>(MaxCacheSize);

            itemsToRemove = 20;
        }

        public TDestination Convert(TSource source, TDestination destination, ResolutionContext context)
        {
            // A null source maps to the default (null) destination without touching the cache or
            // the repository.
            if (source == null)
            {
                return default;
            }

            var now = DateTime.UtcNow;
            var oldest = now.AddMinutes(-MaxMinutesOld);

            TDestination convertedObject;

            if (objectCache.ContainsKey(source))
            {
                var item = objectCache[source];
                // An entry is served only while Created is within the last two minutes; refreshing
                // LastAccessed does not extend its life, it only ranks the entry for eviction.
                if (item.Created > oldest)
                {
                    item.LastAccessed = now;
                    return item.Value;
                }

                objectCache.Remove(source);
            }

            if (repository == null)
            {
                repository = Mvx.IoCProvider.Resolve<IRepository<TDestination>>();
            }

            convertedObject = ConvertInternal(source, destination, repository, context);

            if (objectCache.Count > MaxCacheSize)
            {
                var itemsToClean = objectCache
                    .Where(pair => pair.Value.Created <= oldest)
                    .ToList();

                foreach (var itemToClean in itemsToClean)
                {
                    objectCache.Remove(itemToClean.Key);
                }

                // Example: with 101 entries of which 5 are expired, those 5 go first and the 15
                // least recently accessed follow, leaving 81 before the new entry is added.
                var itemCountToRemove = itemsToRemove - itemsToClean.Count;
                if (itemCountToRemove > 0)
                {
                    var itemsToRemove = objectCache
                        .OrderBy(pair => pair.Value.LastAccessed)
                        .Take(itemCountToRemove);

                    foreach (var itemToRemove in itemsToRemove)
                    {
                        objectCache.Remove(itemToRemove.Key);
                    }
                }
            }

            // Add cannot hit a duplicate key here, because a fresh hit has already returned and a
            // stale entry was removed above.
            objectCache.Add(source, new CacheContext(now, convertedObject));

            return convertedObject;
        }

        protected abstract TDestination ConvertInternal(TSource source, TDestination destination,
            IRepository<TDestination> repository, ResolutionContext context);

        private sealed class CacheContext
        {
            public readonly DateTime Created;
            public readonly TDestination Value;

            public DateTime LastAccessed;

            public CacheContext(DateTime now, TDestination value)
            {
                Created = now;
                LastAccessed = now;
                Value = value;
            }
        }
    }
}
