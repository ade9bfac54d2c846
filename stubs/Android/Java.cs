// Stand-in for the Java runtime types of Xamarin.Android (Java.Lang, Java.IO) that the app calls:
// boxed numbers, Class by .NET type, runnables, and files on the local disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
        }

        public virtual void Dispose()
        {
        }

        public static explicit operator string(Object value) => value?.ToString();
    }

    public sealed class String : Object
    {
        private readonly string value;
        public String(string value) => this.value = value;
        public override string ToString() => value;
    }

    public abstract class Number : Object
    {
        public abstract long LongValue();
    }

    public sealed class Long : Number
    {
        private readonly long value;
        public Long(long value) => this.value = value;
        public override long LongValue() => value;
        public override bool Equals(object obj) => obj is Long other && other.value == value;
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    /// <summary>
    /// Unlike Long, this class does not override Equals, so two Integers holding the same number
    /// compare unequal here, while Java's Integer.equals compares values.
    /// </summary>
    public sealed class Integer : Number
    {
        private readonly int value;
        public Integer(int value) => this.value = value;
        public static Integer ValueOf(int value) => new Integer(value);
        public override long LongValue() => value;
        public static implicit operator int(Integer value) => value.value;
        public override string ToString() => value.ToString();
    }

    public sealed class Float : Number
    {
        private readonly float value;
        public Float(float value) => this.value = value;
        public override long LongValue() => (long)value;
        public override string ToString() => value.ToString();
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public sealed class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>A Java class stands for the .NET type of the app; no other classes exist here.</summary>
    public sealed class Class : Object
    {
        private Class(Type type) => Type = type;
        public Type Type { get; }
        public string Name => Type.FullName;
        public static Class FromType(Type type) => new Class(type);
        /// <summary>
        /// Every name throws here, including the app's own classes; Java's Class.forName returns
        /// any class that can be loaded.
        /// </summary>
        public static Class ForName(string name) => throw new ClassNotFoundException(name);
        /// <summary>
        /// Throws for every name, where Java gives the field, or NoSuchFieldException when it is
        /// missing.
        /// </summary>
        public Reflect.Field GetField(string name) => throw new ClassNotFoundException(name);
    }

    public interface IRunnable
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        private readonly Action action;
        public Runnable(Action action) => this.action = action;
        public void Run() => action();
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        public int GetInt(Java.Lang.Object obj) => throw new NotSupportedException();
    }
}

namespace Java.IO
{
    /// <summary>A path on the local disk.</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = System.IO.Path.GetFullPath(path);
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.AbsolutePath, child))
        {
        }

        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child))
        {
        }

        public string AbsolutePath { get; }
        public string Path => AbsolutePath;
        public string Name => System.IO.Path.GetFileName(AbsolutePath);
        public bool IsDirectory => Directory.Exists(AbsolutePath);
        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);
        public long Length() => System.IO.File.Exists(AbsolutePath) ? new FileInfo(AbsolutePath).Length : 0;
        /// <summary>
        /// Creates any missing parent folders and returns true even when the folder already exists;
        /// Java's mkdir returns false in both cases.
        /// </summary>
        public bool Mkdir() => Directory.CreateDirectory(AbsolutePath).Exists;

        /// <summary>
        /// Throws when the path is not a folder, where Java's list() returns null.
        /// </summary>
        public string[] List() => Directory.GetFileSystemEntries(AbsolutePath).Select(System.IO.Path.GetFileName).ToArray();
        public File[] ListFiles() => Directory.GetFileSystemEntries(AbsolutePath).Select(p => new File(p)).ToArray();

        public bool Delete()
        {
            if (System.IO.File.Exists(AbsolutePath)) System.IO.File.Delete(AbsolutePath);
            else if (Directory.Exists(AbsolutePath) && List().Length == 0) Directory.Delete(AbsolutePath);
            else return false;
            return true;
        }

        public bool RenameTo(File dest)
        {
            if (!System.IO.File.Exists(AbsolutePath) || dest.Exists()) return false;
            System.IO.File.Move(AbsolutePath, dest.AbsolutePath);
            return true;
        }

        /// <summary>
        /// No check of the prefix length, which Java requires to be at least three characters. The
        /// folder is created when missing.
        /// </summary>
        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            Directory.CreateDirectory(directory.AbsolutePath);
            var file = new File(directory, prefix + Guid.NewGuid().ToString("N").Substring(0, 8) + suffix);
            System.IO.File.WriteAllBytes(file.AbsolutePath, new byte[0]);
            return file;
        }

        public override string ToString() => AbsolutePath;
    }

    public sealed class FileInputStream : Java.Lang.Object
    {
        private readonly Stream stream;
        public FileInputStream(File file) => stream = System.IO.File.OpenRead(file.AbsolutePath);

        /// <summary>Bytes read, or -1 at the end of the file.</summary>
        public int Read(byte[] buffer)
        {
            var read = stream.Read(buffer, 0, buffer.Length);
            return read == 0 ? -1 : read;
        }

        public override void Dispose() => stream.Dispose();
    }

    public sealed class FileOutputStream : Java.Lang.Object
    {
        private readonly Stream stream;
        public FileOutputStream(File file, bool append) => stream = new FileStream(file.AbsolutePath, append ? FileMode.Append : FileMode.Create);
        public void Write(byte[] buffer, int offset, int count) => stream.Write(buffer, offset, count);
        public override void Dispose() => stream.Dispose();
    }
}
