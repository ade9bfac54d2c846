using System;
using System.Threading;
using System.Threading.Tasks;
using Selnotor.BusinessLayer.Services.SyncTasks;
using Selnotor.DataCache;
using Selnotor.DataModels.Models;
using Selnotor.DataModels.Services;

namespace Selnotor.BusinessLayer.Services
{
    public sealed class ImageService : IImageService
    {
        private readonly IFileCacheService fileCacheService;
        private readonly IRepository<FileInformation> repository;
        private readonly ISyncService syncService;

        public ImageService(IFileCacheService fileCacheService, IRepository<FileInformation> repository, ISyncService syncService)
        {
            this.fileCacheService = fileCacheService;
            this.repository = repository;
            this.syncService = syncService;
        }

        /// <summary>
        /// Get image data with/without loading it from the web backend
        /// in background if the image is is not in the file cache.
        /// </summary>
        /// <exception cref="AggregateException">When a problem occurred.</exception>
        /// <param name="id">The file id for the image data</param>
        /// <returns>Image data, or null, when the image could not be loaded.</returns>
        public async Task<byte[]> Get(Guid id)
        {
            var ret = await this.fileCacheService.Get(id);
            // Check if image is already locally stored
            if (ret == null)
            {
                // Load async the image
                AutoResetEvent resetEvent = new AutoResetEvent(false);
                var task = new FileSyncTask(id);
                task.Finished += (sender, args) => resetEvent.Set();
                this.syncService.AddTask(task);

                resetEvent.WaitOne(TimeSpan.FromSeconds(60));
                // The cache is read again only if the task reports completion; a finished but
                // failed task leaves the result null.
                if (task.Completed) {
                    ret = await this.fileCacheService.Get(id);
                }
            }

            return ret;
        }

        public async Task<FileInformation> GetInformation(Guid id)
        {
            return await Task.Run(() => this.repository.Get(id));
        }

        public async Task<FileInformation> Add(Guid id, byte[] data, ImageFormat format)
        {
            await this.fileCacheService.Add(id, data);

            // i know that this can be more fancier, but i don't see any point in that for now
            string mimetype = null;
            string originalFileName = null;
                
            // Formats other than Jpeg and Png leave the mime type and original file name null.
            switch (format)
            {
                case ImageFormat.JPEG:
                    mimetype = "image/jpeg";
                    originalFileName = $"{id}.jpg";
                    break;
                    
                case ImageFormat.PNG:
                    mimetype = "image/png";
                    originalFileName = $"{id}.png";
                    break;                    
            }
            
            var fileInformation = new FileInformation {
                Id = id,
                Description = string.Empty,
                MimeType = mimetype,
                OriginalFilename = originalFileName,
                Deleted = false,
                LastModified = DateTime.UtcNow, LastSynchronized = null
            };
            
            // The record is written with LastSynchronized null, marking it as not yet uploaded.
            this.repository.Write(fileInformation);
            return fileInformation;
        }

        public async Task Delete(Guid id)
        {
            // The record is read before the cache entry is marked deleted so its modification time
            // can be set for the delete upload.
            var fileInfo = this.repository.Get(id);
            await this.fileCacheService.Delete(id);
            fileInfo.LastModified = DateTime.UtcNow;
            this.repository.Delete(fileInfo);
        }

        public void CommitChanges()
        {
            // Upload and delete-upload tasks are queued together; this only schedules them and
            // does not wait.
            this.syncService.AddTask(new FileUploadSyncTask(), new FileUploadDeleteSyncTask() );
        }
    }
}
