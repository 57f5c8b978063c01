// Stand-in for Mono.Android's Java bindings (Java.Lang, Java.IO, Java.Net): plain .NET objects and
// files of this machine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Does nothing in this stub. In Mono.Android, Dispose on a Java.Lang.Object releases its
        /// reference to the Java object.
        /// </summary>
        public void Dispose()
        {
        }

        public static explicit operator Java.Lang.String[](Java.Lang.Object value)
        {
            var list = new List<Java.Lang.String>();
            foreach (var item in (IEnumerable)value)
                list.Add(item as Java.Lang.String ?? new Java.Lang.String(Convert.ToString(item, System.Globalization.CultureInfo.InvariantCulture)));
            return list.ToArray();
        }
    }

    public sealed class Class : Object
    {
        public System.Type Type { get; }

        Class(System.Type type)
        {
            Type = type;
        }

        public static Class FromType(System.Type type) => new Class(type);
    }

    public sealed class String : Object
    {
        readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString() => _value;
    }

    public sealed class Boolean : Object
    {
        readonly bool _value;

        public Boolean(bool value)
        {
            _value = value;
        }

        public bool BooleanValue() => _value;

        public override string ToString() => _value ? "true" : "false";
    }

    public abstract class Number : Object
    {
        public abstract int IntValue();
    }

    public sealed class Long : Number
    {
        readonly long _value;

        public Long(long value)
        {
            _value = value;
        }

        public override int IntValue() => (int)_value;

        public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public sealed class Double : Number
    {
        readonly double _value;

        public Double(double value)
        {
            _value = value;
        }

        public override int IntValue() => (int)_value;

        public override string ToString() => _value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public interface ICharSequence
    {
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        readonly string _path;

        public File(string path)
        {
            _path = path;
        }

        public File(File parent, string child) : this(Join(parent._path, child))
        {
        }

        public File(string parent, string child) : this(Join(parent, child))
        {
        }

        static string Join(string parent, string child) => parent.TrimEnd('/') + "/" + child.TrimStart('/');

        public string AbsolutePath => System.IO.Path.GetFullPath(_path);

        public string Path => _path;

        public bool Exists() => System.IO.File.Exists(_path) || System.IO.Directory.Exists(_path);

        /// <summary>
        /// Returns false when the folder already exists, as Java does. A folder that cannot be made
        /// throws here, where Java's mkdirs returns false.
        /// </summary>
        public bool Mkdirs()
        {
            if (System.IO.Directory.Exists(_path))
                return false;
            System.IO.Directory.CreateDirectory(_path);
            return true;
        }

        public override string ToString() => _path;
    }

    public class FileNotFoundException : System.IO.IOException
    {
    }

    public class FileOutputStream : Java.Lang.Object
    {
    }

    public class FileWriter : Java.Lang.Object
    {
    }
}

namespace Java.Net
{
    public class MalformedURLException : System.Exception
    {
    }
}
