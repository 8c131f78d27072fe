// Stand-in for the CAD host's API, which cannot be had here: how the stand-in keeps the open model
// and drawing in plain files. It is not the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures
{
    /// <summary>
    /// Reads and writes the stand-in's files. A record is one line: the type name, then tab
    /// separated name=value fields, where a name is a field path such as Attributes.Font.Height,
    /// a point is x,y,z and a list of points is x,y,z;x,y,z. Blank lines and lines that start with
    /// # are skipped.
    /// </summary>
    internal static class HostFile
    {
        private const BindingFlags FIELDS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// folder of the open model
        /// </summary>
        internal static string ModelPath
        {
            get { return Environment.GetEnvironmentVariable("TEKLA_MODEL_PATH"); }
        }

        /// <summary>
        /// read the records of a file; a missing file has none
        /// </summary>
        /// <param name="fileName">path of the file</param>
        /// <param name="nameSpace">namespace of the records' types</param>
        /// <returns>one object for each record</returns>
        internal static List<object> Read(string fileName, string nameSpace)
        {
            List<object> records = new List<object>();
            if (!File.Exists(fileName))
                return records;
            foreach (string line in File.ReadAllLines(fileName))
            {
                if (line.Trim() == "" || line.StartsWith("#"))
                    continue;
                string[] fields = line.Split('\t');
                Type type = typeof(HostFile).Assembly.GetType(nameSpace + "." + fields[0].Trim());
                if (type == null)
                    throw new FormatException(fileName + ": unknown record " + fields[0]);
                object record = Activator.CreateInstance(type, true);
                for (int index = 1; index < fields.Length; index++)
                    SetField(record, fields[index]);
                records.Add(record);
            }
            return records;
        }

        /// <summary>
        /// set one name=value field on an object
        /// </summary>
        internal static void SetField(object target, string field)
        {
            int separator = field.IndexOf('=');
            if (separator < 0)
                return;
            string[] names = field.Substring(0, separator).Trim().Split('.');
            string value = field.Substring(separator + 1).Trim();
            for (int index = 0; ; index++)
            {
                // A dictionary takes the rest of the path as its key.
                IDictionary<string, string> dictionary = target as IDictionary<string, string>;
                if (dictionary != null)
                {
                    dictionary[string.Join(".", names, index, names.Length - index)] = value;
                    return;
                }
                FieldInfo fieldInfo = target.GetType().GetField(names[index], FIELDS);
                if (fieldInfo == null)
                    throw new FormatException("unknown field " + field);
                if (index == names.Length - 1)
                {
                    fieldInfo.SetValue(target, Parse(fieldInfo.FieldType, value));
                    return;
                }
                object next = fieldInfo.GetValue(target);
                if (next == null)
                {
                    next = Activator.CreateInstance(fieldInfo.FieldType, true);
                    fieldInfo.SetValue(target, next);
                }
                target = next;
            }
        }

        /// <summary>
        /// write the public fields of an object as name=value fields
        /// </summary>
        /// <param name="source">object to write</param>
        /// <param name="prefix">path of the object, ending with a dot, or empty</param>
        /// <param name="fields">list the fields are added to</param>
        internal static void Dump(object source, string prefix, List<string> fields)
        {
            foreach (FieldInfo fieldInfo in source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                object value = fieldInfo.GetValue(source);
                if (value == null)
                    continue;
                if (value is Point || value is IList || value is Enum || value.GetType().Assembly != typeof(HostFile).Assembly)
                    fields.Add(prefix + fieldInfo.Name + "=" + Format(value));
                else
                    Dump(value, prefix + fieldInfo.Name + ".", fields);
            }
        }

        private static object Parse(Type type, string value)
        {
            if (type == typeof(Point) || type == typeof(Vector))
            {
                string[] parts = value.Split(',');
                Point point = new Point(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture));
                return type == typeof(Vector) ? new Vector(point) : point;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                IList points = (IList)Activator.CreateInstance(type);
                foreach (string point in value.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    points.Add(Parse(typeof(Point), point));
                return points;
            }
            if (type.IsEnum)
                return Enum.Parse(type, value);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static string Format(object value)
        {
            Point point = value as Point;
            if (point != null)
                return string.Join(",", Format(point.X), Format(point.Y), Format(point.Z));
            IList points = value as IList;
            if (points != null)
            {
                List<string> texts = new List<string>();
                foreach (object item in points)
                    texts.Add(Format(item));
                return string.Join(";", texts);
            }
            IFormattable formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }
    }

    /// <summary>
    /// Walks the objects that were found when it was made.
    /// </summary>
    public class ObjectEnumerator<T>
    {
        private List<T> items;      //!< the objects found
        private int index = -1;     //!< position of Current
        public bool SelectInstances = true;  //!< kept only; the stand-in selects nothing

        internal ObjectEnumerator(IEnumerable<T> found)
        {
            items = new List<T>(found);
        }

        public int GetSize()
        {
            return items.Count;
        }

        public bool MoveNext()
        {
            return ++index < items.Count;
        }

        public T Current
        {
            get { return items[index]; }
        }
    }
}
