// Stand-in for Realm (not served here): an embedded object store. One store per file path, shared
// by every Realm instance of that path in the process; each committed write is saved to the path
// as a file, which a new process reads back.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Realms
{
    public class RealmConfiguration
    {
        public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

        /// <summary>
        /// Where a relative path is put: on the phone, the app's files folder.
        /// </summary>
        public static string DefaultFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public RealmConfiguration(string optionalPath = null)
        {
            DatabasePath = Path.GetFullPath(optionalPath ?? "default.realm", DefaultFolder);
        }

        public string DatabasePath { get; }

        public ulong SchemaVersion { get; set; }

        /// <summary>
        /// Runs when the file's schema version is lower than SchemaVersion.
        /// </summary>
        public MigrationCallbackDelegate MigrationCallback { get; set; }

        /// <summary>
        /// Empties the file instead of migrating it.
        /// </summary>
        public bool ShouldDeleteIfMigrationNeeded { get; set; }
    }

    public sealed class Realm : IDisposable
    {
        private readonly Store store;
        private bool disposed;

        internal Realm(RealmConfiguration config, Store store)
        {
            Config = config;
            this.store = store;
        }

        public RealmConfiguration Config { get; }

        /// <summary>
        /// Raised on the instance whose transaction committed.
        /// </summary>
        public event EventHandler RealmChanged;

        private Store Store => disposed ? throw new ObjectDisposedException(nameof(Realm)) : store;

        /// <summary>
        /// Opens the store of the path, reading its file when this process has not yet; throws when
        /// the file cannot be read or its migration fails.
        /// </summary>
        public static Realm GetInstance(RealmConfiguration config) => new Realm(config, Store.Get(config));

        /// <summary>
        /// Forgets the store of the path and deletes its file.
        /// </summary>
        public static void DeleteRealm(RealmConfiguration config) => Store.Delete(config.DatabasePath);

        /// <summary>
        /// The file is written whole on each commit, so it holds no free space to give back.
        /// </summary>
        public static bool Compact(RealmConfiguration config) => File.Exists(config.DatabasePath);

        public T Find<T>(string primaryKey) where T : RealmObject => (T)Store.Find(typeof(T), primaryKey);

        public IQueryable<T> All<T>() where T : RealmObject => Store.All<T>().AsQueryable();

        /// <summary>
        /// Adds the object and the unmanaged objects it links to; with update, an object stored
        /// under the same primary key takes its values instead.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObject => (T)Store.Add(obj, update);

        /// <summary>
        /// Drops the object from the store and from every link and list that holds it.
        /// </summary>
        public void Remove(RealmObject obj) => Store.Remove(obj);

        /// <summary>
        /// Waits for writes on other threads; disposing the transaction uncommitted rolls back.
        /// </summary>
        public Transaction BeginWrite()
        {
            Monitor.Enter(Store.Sync);
            return new Transaction(this, store);
        }

        public void Write(Action action)
        {
            using (var transaction = BeginWrite())
            {
                action();
                transaction.Commit();
            }
        }

        public void Dispose() => disposed = true;

        internal void OnChanged() => RealmChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Transaction : IDisposable
    {
        private readonly Realm realm;
        private readonly Store store;
        private bool finished;

        internal Transaction(Realm realm, Store store)
        {
            this.realm = realm;
            this.store = store;
        }

        public void Commit()
        {
            if (finished)
            {
                throw new InvalidOperationException("The transaction is finished.");
            }
            store.Commit();
            Finish();
            realm.OnChanged();
        }

        public void Dispose()
        {
            if (!finished)
            {
                store.Rollback();
                Finish();
            }
        }

        private void Finish()
        {
            finished = true;
            Monitor.Exit(store.Sync);
        }
    }

    /// <summary>
    /// OldRealm holds the data as the file had it; changes go to NewRealm.
    /// </summary>
    public sealed class Migration
    {
        internal Migration(Realm oldRealm, Realm newRealm)
        {
            OldRealm = oldRealm;
            NewRealm = newRealm;
        }

        public Realm OldRealm { get; }

        public Realm NewRealm { get; }
    }

    public static class QueryableExtensions
    {
        /// <summary>
        /// Conditions joined by OR or ||, each "Property == nil", "Property == 'text'" or
        /// "Property > OtherProperty"; a comparison with a null value is false.
        /// </summary>
        public static IQueryable<T> Filter<T>(this IQueryable<T> query, string predicate)
        {
            var conditions = Regex.Split(predicate.Trim(), @"\s+(?:OR|\|\|)\s+", RegexOptions.IgnoreCase).Select(Condition<T>).ToList();
            return query.AsEnumerable().Where(item => conditions.Any(condition => condition(item))).ToList().AsQueryable();
        }

        private static Func<T, bool> Condition<T>(string text)
        {
            var match = Regex.Match(text, @"^(\w+)\s*(==|>)\s*(nil|'[^']*'|\w+)$");
            if (!match.Success)
            {
                throw new NotSupportedException($"Filter condition '{text}' is not understood.");
            }
            var left = typeof(T).GetProperty(match.Groups[1].Value);
            var operand = match.Groups[3].Value;
            Func<T, object> right = operand == "nil" ? _ => null
                : operand.StartsWith("'") ? _ => operand.Trim('\'')
                : item => typeof(T).GetProperty(operand).GetValue(item);
            if (match.Groups[2].Value == "==")
            {
                return item => Equals(left.GetValue(item), right(item));
            }
            return item => left.GetValue(item) is object a && right(item) is object b && Comparer.Default.Compare(a, b) > 0;
        }
    }
}
