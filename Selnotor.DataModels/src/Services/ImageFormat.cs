/*
 * Enumerates JPEG and PNG as image formats, numbered 0 and 1 by default.
 */
namespace Selnotor.DataModels.Services
{
    public enum ImageFormat
    {
        JPEG,
        PNG        
    }
}
