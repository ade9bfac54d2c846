/*
 * Keeps a disk cache of binary blobs, one file per Guid, and tracks each file in an in-memory map
 * of filename, last access time and two flags. The flags are also encoded in the file extension
 * (.cache, .cacheLocked, .deleted, .deletedLocked), so the constructor can rebuild the map from
 * the platform's file list; every flag change renames the file. Add stores entries locked. Get
 * refreshes the access time and may trim the cache. Delete marks and locks an entry. Unlock makes
 * entries eligible for removal by Cleanup, PurgeDeleted or the size-based trim of older unlocked
 * entries. After construction, map changes happen under fileMapLock, which is also held during
 * most file operations.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.Services
{
    public sealed class FileCacheService : IFileCacheService
    {
        /// <summary>
        /// RebuildCache reads these back with Path.GetExtension, so each must remain a single
        /// extension distinct from the other three.
        /// </summary>
        private const string FileCached = ".cache";
        private const string FileCachedLocked = ".cacheLocked";
        private const string FileDeleted = ".deleted";
        private const string FileDeletedLocked = ".deletedLocked";
        
        private readonly IAppSettingsService appSettingsService;

        /// <summary>
        /// Holds the entries rebuilt from disk plus those added since; its keys are the Guids that
        /// also name the files.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<Guid, CacheContext> fileMap;

        // Lock object for all operations that change the file map.
        private readonly object fileMapLock;
        private readonly IPlatformTasksService platformTasksService;

        public FileCacheService(IPlatformTasksService platformTasksService, IAppSettingsService appSettingsService)
        {
            this.platformTasksService = platformTasksService;
            this.appSettingsService = appSettingsService;

            this.fileMapLock = new object();
            this.fileMap = new System.Collections.Generic.Dictionary<Guid, CacheContext>();

            // Runs once, without taking the lock, before the instance is shared.
            RebuildCache();
        }

        public Guid[] Files
        {
            get
            {
                lock (this.fileMapLock)
                {
                    // Returns a copy taken under the lock, so callers can enumerate it while the
                    // map changes.
                    return this.fileMap.Keys.ToArray();
                }
            }
        }

        public Guid[] LockedFiles
        {
            get
            {
                lock (this.fileMapLock)
                {
                    return this.fileMap.Where(pair => pair.Value.Locked).Select(pair => pair.Key).ToArray();
                }
            }
        }

        public Guid[] DeletedFiles
        {
            get
            {
                lock (this.fileMapLock)
                {
                    return this.fileMap.Where(pair => pair.Value.Deleted).Select(pair => pair.Key).ToArray();
                }
            }
        }

        /// <summary>
        /// Removes every unlocked entry and its file, deleted or not, regardless of age or the size
        /// limit. Locked entries remain, including locked deleted ones.
        /// </summary>
        public async Task Cleanup()
        {
            await Task.Run(() => {
                lock (this.fileMapLock)
                {
                    foreach (var pair in this.fileMap.Where(pair => !pair.Value.Locked).ToList())
                    {
                        this.platformTasksService.DeleteFile(pair.Value.Filename);
                        this.fileMap.Remove(pair.Key);
                    }
                }
            });
        }

        /// <summary>
        /// The file is written before the lock is taken, under the locked name
        /// ("&lt;id&gt;.cacheLocked"). A new entry therefore stays until Unlock, and adding an id
        /// again resets it to locked and not deleted.
        /// </summary>
        public async Task Add(Guid id, byte[] data)
        {
            await Task.Run(() => {
                var filename = GetFilename(id, true, false);
                this.platformTasksService.SaveFile(filename, data);

                lock (this.fileMapLock)
                {
                    // A file stored earlier under another extension is replaced, not left beside
                    // the new one.
                    if (this.fileMap.TryGetValue(id, out var old) && old.Filename != filename)
                    {
                        this.platformTasksService.DeleteFile(old.Filename);
                    }

                    this.fileMap[id] = new CacheContext
                    {
                        Filename = filename,
                        LastAccess = DateTime.UtcNow,
                        Locked = true,
                        Deleted = false
                    };
                }
            });
        }

        /// <summary>
        /// Returns null for an unknown id, which ImageService.Get treats as a cache miss. The file
        /// is loaded while the lock is held, and CleanupCache then may evict other entries. The
        /// entry just read has a fresh LastAccess, so it falls inside the 15-minute window and is
        /// kept.
        /// </summary>
        public async Task<byte[]> Get(Guid id)
        {
            return await Task.Run(() => {
                lock (this.fileMapLock) {
                    if (!this.fileMap.ContainsKey(id)) return null;

                    // update last access
                    var context = this.fileMap[id];
                    context.LastAccess = DateTime.UtcNow;
                    this.fileMap[id] = context;

                    var ret = this.platformTasksService.LoadFile(context.Filename);

                    CleanupCache();

                    return ret;
                }
            });
        }

        /// <summary>
        /// Marks the entry deleted and locks it, so the deletion survives until Unlock; after that,
        /// PurgeDeleted, Cleanup or a trim removes it. An unknown id does nothing.
        /// </summary>
        public async Task Delete(Guid id)
        {
            await Task.Run(() => {
                lock (this.fileMapLock)
                {
                    if (!this.fileMap.ContainsKey(id)) return;

                    // update last access and mark as deleted
                    var context = this.fileMap[id];
                    context.LastAccess = DateTime.UtcNow;
                    if (!context.Deleted)
                    {
                        context.Deleted = true;
                        // The deleted state is kept in the extension, also for an entry already
                        // locked, which Lock below leaves alone.
                        var filename = GetFilename(id, context.Locked, true);
                        // An unlocked entry goes from ".cache" to ".deleted" here and then to
                        // ".deletedLocked" in Lock; a locked entry goes from ".cacheLocked" to
                        // ".deletedLocked" in one step.
                        this.platformTasksService.RenameFile(context.Filename, filename);
                        context.Filename = filename;
                    }

                    this.fileMap[id] = context;

                    // Called while fileMapLock is held; C# lock is re-entrant for the same thread,
                    // so the nested lock inside Lock does not block.
                    Lock(id);
                }
            });
        }
        
        /// <summary>
        /// PurgeDeletedInternal and CleanupCache each take the lock separately, so other calls can
        /// run between the purge and the trim.
        /// </summary>
        public async Task PurgeDeleted()
        {
            await Task.Run(() => {
                PurgeDeletedInternal();
                CleanupCache();
            });
        }

        /// <summary>
        /// Unknown ids are ignored. The file is renamed only when the state changes, but LastAccess
        /// is refreshed on every call.
        /// </summary>
        public void Lock(Guid id)
        {
            lock (this.fileMapLock)
            {
                if (!this.fileMap.ContainsKey(id)) return;

                // update last access
                var context = this.fileMap[id];
                context.LastAccess = DateTime.UtcNow;
                if (!context.Locked)
                {
                    var filename = GetFilename(id, true, context.Deleted);
                    // lock file by renaming filename extension
                    this.platformTasksService.RenameFile(context.Filename, filename);
                    context.Filename = filename;
                    context.Locked = true;
                }

                this.fileMap[id] = context;
            }
        }

        /// <summary>
        /// For example, "&lt;id&gt;.deletedLocked" becomes "&lt;id&gt;.deleted", which the next
        /// PurgeDeleted, Cleanup or trim removes.
        /// </summary>
        public void Unlock(Guid id)
        {
            lock (this.fileMapLock) {
                if (!this.fileMap.ContainsKey(id)) return;

                // update last access
                var context = this.fileMap[id];
                context.LastAccess = DateTime.UtcNow;
                if (context.Locked)
                {
                    var filename = GetFilename(id, false, context.Deleted);
                    // unlock file by renaming filename extension
                    this.platformTasksService.RenameFile(context.Filename, filename);
                    context.Filename = filename;
                    context.Locked = false;
                }

                this.fileMap[id] = context;
            }
        }

        private void RebuildCache()
        {
            var files = this.platformTasksService.Files();
            // Access times are unknown after a restart, so every rebuilt entry is dated one day
            // back. That places them beyond CleanupCache's 15-minute window, so unlocked ones can
            // be evicted at once.
            var time = DateTime.UtcNow.AddDays(-1);
            foreach (var f in files) {
                if (f.EndsWith(FileCached) || f.EndsWith(FileCachedLocked) || f.EndsWith(FileDeleted) || f.EndsWith(FileDeletedLocked))
                {
                    // GetFileNameWithoutExtension strips only the last extension, so what remains
                    // must parse as a Guid; other names are skipped.
                    if (Guid.TryParse(Path.GetFileNameWithoutExtension(f), out Guid id)) {
                        var extension = Path.GetExtension(f);
                        var info = new CacheContext {
                            Filename = f,
                            LastAccess = time,
                            Locked = extension == FileCachedLocked || extension == FileDeletedLocked,
                            Deleted = extension == FileDeleted || extension == FileDeletedLocked
                        };
                        // If two files share an id under different extensions, Dictionary.Add
                        // throws ArgumentException and construction fails.
                        this.fileMap.Add(id, info);
                    }
                }
            }            
        }

        /// <summary>
        /// Acts only when the map holds more than CacheMaxImages entries. It first purges unlocked
        /// deleted entries. If still over the limit, it evicts, oldest LastAccess first, unlocked
        /// entries not used in the last 15 minutes. The count can stay above the limit when locked
        /// or recent entries fill it.
        /// </summary>
        private void CleanupCache()
        {
            // Delete file only after this date has reached (DateTime.UtcNow.AddMinutes(-15))
            var deleteZoneBorder = DateTime.UtcNow.AddMinutes(-15);
            
            // Read before the lock is taken; a missing or invalid setting throws from the getter
            // before anything is removed.
            var cacheMax = this.appSettingsService.CacheMaxImages;
            lock (this.fileMapLock) {
                if (this.fileMap.Count <= cacheMax) return;

                PurgeDeletedInternal();

                if (this.fileMap.Count <= cacheMax) return;

                // The (int) cast truncates: a limit of 50 gives 5 and 59 gives 5, and the floor of
                // 1 keeps at least one eviction per call.
                var lessCacheMax = (int)(cacheMax * 0.1); // delete 10% of max images
                if (lessCacheMax < 1)
                {
                    lessCacheMax = 1;
                }
                // start with less used files
                foreach (var pair in this.fileMap.Where(pair => !pair.Value.Locked 
                                                                && pair.Value.LastAccess < deleteZoneBorder)
                    .OrderBy(pair => pair.Value.LastAccess).Take(lessCacheMax).ToList())
                {
                    this.fileMap.Remove(pair.Key);
                    this.platformTasksService.DeleteFile(pair.Value.Filename);
                }
            }
        }
        
        private void PurgeDeletedInternal()
        {
            lock (this.fileMapLock)
            {
                // Locked deleted entries are kept until Unlock is called on them.
                foreach (var pair in this.fileMap.Where(pair => pair.Value.Deleted && !pair.Value.Locked).ToList())
                {
                    this.platformTasksService.DeleteFile(pair.Value.Filename);
                    this.fileMap.Remove(pair.Key);
                }
            }
        }

        /// <summary>
        /// Appends one of four extensions to the Guid's default text form, which is the same text
        /// RebuildCache parses back.
        /// </summary>
        private string GetFilename(Guid id, bool locked, bool deleted) {
            if (locked) {
                if (!deleted) {
                    return string.Format("{0}{1}", id, FileCachedLocked);
                } else {
                    return string.Format("{0}{1}", id, FileDeletedLocked);
                }
            } else {
                if (!deleted) {
                        return string.Format("{0}{1}", id, FileCached);
                } else {
                    return string.Format("{0}{1}", id, FileDeleted);
                }
            }
        }
        
        /// <summary>
        /// A value type: reading it from the map yields a copy, so every change must be written
        /// back into fileMap to take effect.
        /// </summary>
        private struct CacheContext
        {
            public string Filename { get; set; }

            public DateTime LastAccess { get; set; }

            public bool Locked { get; set; }
            
            public bool Deleted { get; set; }
        }
    }
}
