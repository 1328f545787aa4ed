using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Alsaren.Models.Base.Persistence
{
    /// <summary>
    /// Writes and reads saved data: XML attributes in the invariant culture, objects of
    /// <see cref="ISerializableData"/> types through their static <c>ToXml</c>/<c>ToObject</c>
    /// (found by the TypeName attribute), plain objects as XML files with a version, and JSON.
    /// </summary>
    public static class SerializeHelper
    {
        /// <summary>The attribute that holds the version of saved results.</summary>
        public const string VersionKey = "Version";

        /// <summary>The first format of saved results (features named by "Name").</summary>
        public static readonly Version Version1 = new Version(1, 0, 0, 0);

        /// <summary>The second format of saved results (features named by "Creator").</summary>
        public static readonly Version Version2 = new Version(2, 0, 0, 0);

        /// <summary>The version written with saved results.</summary>
        public static readonly Version CurrentVersion = Version2;

        private static readonly Dictionary<string, Type> _typesByName = new Dictionary<string, Type>();
        private static readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();

        /// <summary>An attribute holding <paramref name="value"/> as invariant text.</summary>
        public static XmlAttribute CreateAttribute(this XmlDocument xmlDoc, string name, object value)
        {
            var attribute = xmlDoc.CreateAttribute(name);
            attribute.Value = ToText(value);
            return attribute;
        }

        /// <summary>The text of attribute <paramref name="name"/>, or an empty string.</summary>
        public static string ParseAttributeValue(this XmlNode node, string name)
        {
            return ParseAttributeValue(node, name, string.Empty);
        }

        /// <summary>Attribute <paramref name="name"/> as <typeparamref name="T"/>, or <paramref name="defaultValue"/>.</summary>
        public static T ParseAttributeValue<T>(this XmlNode node, string name, T defaultValue)
        {
            return ParseAttributeValue(node?.Attributes?[name], defaultValue);
        }

        /// <summary><paramref name="attribute"/>'s value as <typeparamref name="T"/>, or <paramref name="defaultValue"/>.</summary>
        public static T ParseAttributeValue<T>(this XmlAttribute attribute, T defaultValue)
        {
            if (attribute == null)
            {
                return defaultValue;
            }
            object value;
            return TryParse(attribute.Value, typeof(T), out value) ? (T)value : defaultValue;
        }

        /// <summary>The element of <paramref name="obj"/> from its type's static ToXml, or null.</summary>
        public static XmlElement Serialize(ISerializableData obj, XmlDocument xmlDoc)
        {
            if (obj == null)
            {
                return null;
            }
            Register(obj.TypeName, obj.GetType());
            var method = FindStatic(obj.GetType(), "ToXml", typeof(ISerializableData), typeof(XmlDocument));
            return method == null ? null : method.Invoke(null, new object[] { obj, xmlDoc }) as XmlElement;
        }

        /// <summary>
        /// The object an element holds, made by the static ToObject of the type its TypeName
        /// attribute names; null when no type is known by that name.
        /// </summary>
        public static ISerializableData DeSerialize(object context, XmlNode node)
        {
            var element = node as XmlElement;
            var typeName = element.ParseAttributeValue("TypeName");
            var type = FindType(typeName);
            var method = type == null ? null : FindStatic(type, "ToObject", typeof(object), typeof(XmlElement));
            return method == null ? null : method.Invoke(null, new object[] { context, element }) as ISerializableData;
        }

        /// <summary>Saves <paramref name="obj"/> with <paramref name="version"/> to <paramref name="filePath"/>.</summary>
        public static void XmlSerialize<T>(T obj, string filePath, Version version)
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(directory);
            var document = new XmlDocument();
            var root = document.CreateElement("Data");
            root.Attributes.Append(CreateAttribute(document, VersionKey, version));
            document.AppendChild(root);
            var content = new XmlDocument();
            using (var writer = content.CreateNavigator().AppendChild())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
            }
            root.AppendChild(document.ImportNode(content.DocumentElement, true));
            document.Save(filePath);
        }

        /// <summary>Reads what <see cref="XmlSerialize{T}"/> saved; false when the file is missing or unreadable.</summary>
        public static bool XmlDeserialize<T>(string filePath, out T obj, out Version version)
        {
            obj = default(T);
            version = null;
            try
            {
                if (!File.Exists(filePath))
                {
                    return false;
                }
                var document = new XmlDocument();
                document.Load(filePath);
                var root = document.DocumentElement;
                version = root.Attributes[VersionKey].ParseAttributeValue<Version>(null);
                var child = root.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                if (child == null)
                {
                    return false;
                }
                using (var reader = new XmlNodeReader(child))
                {
                    obj = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary><paramref name="value"/> as JSON.</summary>
        public static string JsonSerialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>The <paramref name="type"/> value that <paramref name="json"/> holds.</summary>
        public static object JsonDeSerialize(Type type, string json)
        {
            return JsonConvert.DeserializeObject(json, type);
        }

        private static string ToText(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            }
            var formattable = value as IFormattable;
            return formattable != null && !(value is Enum) ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        private static bool TryParse(string text, Type type, out object value)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                {
                    value = text;
                    return true;
                }
                if (type.IsEnum)
                {
                    value = Enum.Parse(type, text, true);
                    return true;
                }
                if (type == typeof(DateTime))
                {
                    value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return true;
                }
                if (type == typeof(Version))
                {
                    value = new Version(text);
                    return true;
                }
                value = TypeDescriptor.GetConverter(type).ConvertFromString(null, CultureInfo.InvariantCulture, text);
                return value != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static MethodInfo FindStatic(Type type, string name, params Type[] parameters)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var method = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        private static void Register(string typeName, Type type)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return;
            }
            lock (_typesByName)
            {
                if (!_typesByName.ContainsKey(typeName))
                {
                    _typesByName.Add(typeName, type);
                }
            }
        }

        /// <summary>
        /// The type tagged <paramref name="typeName"/>: one seen when saving, else one whose static
        /// TypeName field, or whose TypeName property on a blank instance, gives that tag.
        /// </summary>
        private static Type FindType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            lock (_typesByName)
            {
                Type type;
                if (_typesByName.TryGetValue(typeName, out type))
                {
                    return type;
                }
                // Only this assembly and those built against it can hold such types.
                var home = typeof(ISerializableData).Assembly;
                foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !_scanned.Contains(a) && (a == home || a.GetReferencedAssemblies().Any(n => n.Name == home.GetName().Name))).ToList())
                {
                    _scanned.Add(assembly);
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types.Where(t => t != null).ToArray();
                    }
                    foreach (var candidate in types)
                    {
                        try
                        {
                            if (!typeof(ISerializableData).IsAssignableFrom(candidate) || FindStatic(candidate, "ToObject", typeof(object), typeof(XmlElement)) == null)
                            {
                                continue;
                            }
                            var tag = ReadTypeName(candidate);
                            if (tag != null && !_typesByName.ContainsKey(tag))
                            {
                                _typesByName.Add(tag, candidate);
                            }
                        }
                        catch (Exception)
                        {
                            // A type whose members need an assembly that is not here (WPF under
                            // Mono) cannot be read back anyway.
                        }
                    }
                }
                return _typesByName.TryGetValue(typeName, out type) ? type : null;
            }
        }

        private static string ReadTypeName(Type type)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly;
            var field = type.GetField("TypeName", flags);
            if (field != null && field.FieldType == typeof(string))
            {
                return field.GetValue(null) as string;
            }
            if (type.IsAbstract || type.ContainsGenericParameters)
            {
                return null;
            }
            try
            {
                var blank = FormatterServices.GetUninitializedObject(type);
                var property = type.GetProperty("TypeName", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                return property?.GetValue(blank) as string ?? (blank as ISerializableData)?.TypeName;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
