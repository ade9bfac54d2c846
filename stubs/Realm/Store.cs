// Stand-in for Realm's storage (not served here): the objects of one file path, saved as JSON that
// keeps which object links to which.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Realms.Schema;

namespace Realms
{
    internal sealed class Store
    {
        private static readonly Dictionary<string, Store> Opened = new Dictionary<string, Store>();
        private static readonly ConcurrentDictionary<Type, Shape> Shapes = new ConcurrentDictionary<Type, Shape>();
        /// <summary>
        /// Realm keeps its own binary file format, but this store writes JSON with $type names and
        /// $id/$ref references, so an object reached through two links loads back as one instance.
        /// </summary>
        private static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        };

        /// <summary>
        /// Held by the write transaction; readers of other threads wait for it.
        /// </summary>
        internal readonly object Sync = new object();

        private readonly string path;
        private readonly List<RealmObject> touched = new List<RealmObject>();
        private ulong version;
        private List<RealmObject> objects = new List<RealmObject>();
        private HashSet<RealmObject> managed = new HashSet<RealmObject>(ReferenceEqualityComparer.Instance);
        private Dictionary<(Type, object), RealmObject> keyed = new Dictionary<(Type, object), RealmObject>();
        private string committed;

        private Store(string path, ulong version)
        {
            this.path = path;
            this.version = version;
            committed = Serialize();
        }

        internal static Store Get(RealmConfiguration config)
        {
            Store store;
            lock (Opened)
            {
                if (!Opened.TryGetValue(config.DatabasePath, out store))
                {
                    store = new Store(config.DatabasePath, config.SchemaVersion);
                    if (File.Exists(config.DatabasePath))
                    {
                        store.Load(File.ReadAllText(config.DatabasePath));
                    }
                    Opened[config.DatabasePath] = store;
                }
            }
            store.Upgrade(config);
            return store;
        }

        internal static void Delete(string path)
        {
            lock (Opened)
            {
                Opened.Remove(path);
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        internal RealmObject Find(Type type, string primaryKey)
        {
            var writing = Monitor.IsEntered(Sync);
            lock (Sync)
            {
                if (writing)
                {
                    // Objects set on links during this write count as added, as they would be
                    // when set.
                    touched.ToList().ForEach(AddLinked);
                }
                keyed.TryGetValue((type, primaryKey), out var found);
                if (writing && found != null)
                {
                    touched.Add(found);
                }
                return found;
            }
        }

        internal List<T> All<T>()
        {
            // Realm's results are live and its reads see a snapshot without waiting, but this list
            // is a copy taken under the write lock and does not follow later changes.
            lock (Sync)
            {
                return objects.OfType<T>().ToList();
            }
        }

        internal RealmObject Add(RealmObject obj, bool update)
        {
            RequireWrite();
            var type = obj.GetType();
            lock (RealmSchema.DefaultTypes)
            {
                if (RealmSchema.DefaultTypes.Count > 0 && !RealmSchema.DefaultTypes.Contains(type))
                {
                    throw new InvalidOperationException($"{type.Name} is not in the schema.");
                }
            }
            if (managed.Contains(obj))
            {
                return obj;
            }
            var key = Key(obj);
            if (key != null && keyed.TryGetValue((type, key), out var existing))
            {
                if (!update)
                {
                    // Realm throws RealmDuplicatePrimaryKeyValueException in this case, while this
                    // stub throws InvalidOperationException, so a catch written for Realm's type
                    // does not see it.
                    throw new InvalidOperationException($"A {type.Name} with primary key '{key}' is stored already.");
                }
                foreach (var property in type.GetProperties().Where(p => p.SetMethod != null))
                {
                    property.SetValue(existing, property.GetValue(obj));
                }
                foreach (var property in Shape.Of(type).Lists)
                {
                    var list = (IList)property.GetValue(existing);
                    list.Clear();
                    foreach (var item in (IList)property.GetValue(obj))
                    {
                        list.Add(item);
                    }
                }
                obj = existing;
            }
            else
            {
                objects.Add(obj);
                managed.Add(obj);
                if (key != null)
                {
                    keyed[(type, key)] = obj;
                }
            }
            touched.Add(obj);
            AddLinked(obj);
            return obj;
        }

        internal void Remove(RealmObject obj)
        {
            RequireWrite();
            if (!managed.Remove(obj))
            {
                throw new InvalidOperationException("Only a stored object can be removed.");
            }
            objects.RemoveAll(o => ReferenceEquals(o, obj));
            var key = Key(obj);
            if (key != null)
            {
                keyed.Remove((obj.GetType(), key));
            }
            foreach (var owner in objects)
            {
                var shape = Shape.Of(owner.GetType());
                foreach (var link in shape.Links.Where(link => ReferenceEquals(link.GetValue(owner), obj)))
                {
                    link.SetValue(owner, null);
                }
                foreach (var list in shape.Lists.Select(list => (IList)list.GetValue(owner)))
                {
                    while (list.Contains(obj))
                    {
                        list.Remove(obj);
                    }
                }
            }
        }

        internal void Commit()
        {
            objects.ToList().ForEach(AddLinked);
            Save();
        }

        internal void Rollback() => Load(committed);

        /// <summary>
        /// Brings the store to the configuration's schema version, running its migration in one
        /// write; a failed migration leaves the store as it was and throws.
        /// </summary>
        private void Upgrade(RealmConfiguration config)
        {
            lock (Sync)
            {
                if (version > config.SchemaVersion)
                {
                    throw new InvalidOperationException($"'{path}' has schema version {version}, above {config.SchemaVersion}.");
                }
                if (version == config.SchemaVersion)
                {
                    return;
                }
                var oldVersion = version;
                try
                {
                    if (config.ShouldDeleteIfMigrationNeeded)
                    {
                        // Realm deletes the file and starts a new one, but this stub empties the
                        // store in place and then saves it under the new schema version.
                        Load(new Store(path, version).committed);
                    }
                    else
                    {
                        var old = new Store(null, version);
                        old.Load(committed);
                        config.MigrationCallback?.Invoke(new Migration(new Realm(config, old), new Realm(config, this)), oldVersion);
                    }
                    version = config.SchemaVersion;
                    Commit();
                }
                catch
                {
                    Rollback();
                    throw;
                }
            }
        }

        private void AddLinked(RealmObject owner)
        {
            var shape = Shape.Of(owner.GetType());
            var linked = shape.Links.Select(link => link.GetValue(owner))
                .Concat(shape.Lists.SelectMany(list => ((IList)list.GetValue(owner)).Cast<object>()));
            foreach (var obj in linked.OfType<RealmObject>().Where(o => !managed.Contains(o)).ToList())
            {
                Add(obj, false);
            }
        }

        /// <summary>
        /// Realm throws RealmInvalidTransactionException for a change outside a write, but this
        /// stub throws InvalidOperationException, and only Add and Remove are checked: setting a
        /// property of a stored object outside a write goes through unnoticed, where Realm would
        /// throw.
        /// </summary>
        private void RequireWrite()
        {
            if (!Monitor.IsEntered(Sync))
            {
                throw new InvalidOperationException("Changes need a write transaction.");
            }
        }

        private static object Key(RealmObject obj) => Shape.Of(obj.GetType()).Key?.GetValue(obj);

        private string Serialize() => JsonConvert.SerializeObject(new Content { SchemaVersion = version, Objects = objects }, Json);

        private void Save()
        {
            committed = Serialize();
            touched.Clear();
            if (path != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, committed);
            }
        }

        private void Load(string json)
        {
            var content = JsonConvert.DeserializeObject<Content>(json, Json) ?? throw new InvalidDataException($"'{path}' holds no realm.");
            version = content.SchemaVersion;
            objects = content.Objects;
            managed = new HashSet<RealmObject>(objects, ReferenceEqualityComparer.Instance);
            keyed = objects.Where(o => Key(o) != null).ToDictionary(o => (o.GetType(), Key(o)));
            committed = json;
            touched.Clear();
        }

        internal sealed class Content
        {
            public ulong SchemaVersion { get; set; }

            public List<RealmObject> Objects { get; set; }
        }

        /// <summary>
        /// A stored type's primary key, links to single objects and get-only lists.
        /// </summary>
        private sealed class Shape
        {
            public PropertyInfo Key;
            public PropertyInfo[] Links;
            public PropertyInfo[] Lists;

            public static Shape Of(Type type) => Shapes.GetOrAdd(type, t => new Shape
            {
                Key = RealmObject.PrimaryKey(t),
                Links = RealmObject.LinkProperties(t).ToArray(),
                Lists = RealmObject.ListProperties(t).ToArray(),
            });
        }
    }
}
