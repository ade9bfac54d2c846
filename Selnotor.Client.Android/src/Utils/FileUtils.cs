/*
 * Copies a single file or a whole directory tree between Java.IO.File locations, overwriting
 * existing destination files.
 */
using System.IO;

namespace Selnotor.Client.Android.Utils
{
    public static class FileUtils
    {
        public static void Copy(Java.IO.File src, Java.IO.File dst)
        {
            using (var inStream = new Java.IO.FileInputStream(src))
            {
                using (var outStream = new Java.IO.FileOutputStream(dst, false))
                {
                    // Transfer bytes from in to out
                    var buffer = new byte[1024];
                    int length;

                    // Java's Read returns -1 at the end of the stream, which ends the loop.
                    while ((length = inStream.Read(buffer)) > 0)
                    {
                        outStream.Write(buffer, 0, length);
                    }
                }
            }
        }

        public static void CopyDirectory(Java.IO.File src, Java.IO.File dst)
        {
            // src must be an existing directory, because List returns null otherwise. dst must
            // already exist at the top level.
            var list = src.List();
            foreach (var file in list)
            {
                var srcFile = new Java.IO.File(src, file);
                var dstFile = new Java.IO.File(dst, file);

                if (srcFile.IsDirectory)
                {
                    if (!dstFile.Exists())
                    {
                        // Mkdir creates only one level, which is enough because the enclosing call
                        // already created the parent.
                        dstFile.Mkdir();
                    }

                    CopyDirectory(srcFile, dstFile);
                }
                else
                {
                    Copy(srcFile, dstFile);
                }
            }
        }
    }
}
