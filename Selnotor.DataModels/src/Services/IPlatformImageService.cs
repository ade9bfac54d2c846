/*
 * Starts camera or gallery capture for a Guid; the bytes and format arrive later through the
 * callback.
 */
using System;

namespace Selnotor.DataModels.Services
{
    public interface IPlatformImageService
    {
        void StartTakePicture(Guid guid, Action<byte[], ImageFormat> result);
        void StartChoosePicture(Guid guid, Action<byte[], ImageFormat> result);
        void EndTakePicture();
    }
}
