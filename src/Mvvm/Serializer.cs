/*
 * Turns object graphs into JSON text and back. Serialize passes a value to Write, which picks a
 * branch by runtime type and recurses with a depth count. Deserialize parses the text, and Read
 * rebuilds a value from the requested type, handing off to ReadArray, ReadCollection and
 * ReadDictionary. Both directions, and CopyInto, rely on MembersOf, whose per-type lists sit in a
 * shared static cache. Obscured types go out through the implicit conversion ToPlain finds and
 * come back through the reverse conversion FromPlain finds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Mvvm
{
    /// <summary>
    /// JSON for the game's save data and network messages, written and parsed with LitJson. Objects
    /// carry their public fields and their public properties that can be both read and set, leaving
    /// out [JsonExclude] members; engine objects (textures, components) are written as null. The
    /// engine's value types and the obscured types are written as their plain values, DateTime as
    /// round-trip text, enums as numbers, arrays of two dimensions as arrays of rows.
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Write throws once nesting passes this depth, so a reference cycle ends in an exception
        /// instead of overflowing the stack.
        /// </summary>
        private const int MaxDepth = 64;

        /// <summary>
        /// Filled on the first use of each type and never cleared, so each type's members are
        /// reflected only once.
        /// </summary>
        private static readonly Dictionary<Type, MemberInfo[]> Members = new Dictionary<Type, MemberInfo[]>();

        public static string Serialize(object obj)
        {
            // The writer takes no bare value at the top, so the value goes in an array taken off
            // again.
            JsonWriter writer = new JsonWriter();
            writer.WriteArrayStart();
            Write(writer, obj, 0);
            writer.WriteArrayEnd();
            string json = writer.ToString();
            // Strips the wrapping brackets: 5 is written as [5] and returned as 5, and null is
            // written as [null] and returned as null.
            return json.Substring(1, json.Length - 2);
        }

        public static T Deserialize<T>(string json)
        {
            // Empty text and the literal null give default(T), so a value type gets its default
            // instead of an exception.
            if (string.IsNullOrEmpty(json) || json.Trim() == "null")
            {
                return default(T);
            }
            // Wrapping the text in brackets and taking element 0 lets a bare number or string
            // parse, as well as an object.
            return (T)Read(JsonMapper.ToObject("[" + json + "]")[0], typeof(T));
        }

        /// <summary>
        /// Copies the serialized members of source onto target (members of the same name), leaving
        /// the [JsonExclude] ones of target as they are.
        /// </summary>
        public static void CopyInto(object target, object source)
        {
            if (target == null || source == null)
            {
                return;
            }

            MemberInfo[] from = MembersOf(source.GetType());
            foreach (MemberInfo to in MembersOf(target.GetType()))
            {
                // Names must match exactly here, unlike in Read, which also accepts a key that
                // differs only in case.
                MemberInfo match = from.FirstOrDefault(o => o.Name == to.Name);
                if (match == null)
                {
                    continue;
                }
                object value = GetValue(match, source);
                // No conversion is done. A value whose type does not fit the target member, such
                // as an int going to a long, is skipped, and reference values are shared rather
                // than copied.
                if (value == null || TypeOf(to).IsInstanceOfType(value))
                {
                    SetValue(to, target, value);
                }
            }
        }

        #region Writing

        private static void Write(JsonWriter writer, object value, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new JsonException("Serializer: nesting deeper than " + MaxDepth + ", a reference cycle?");
            }

            // Engine objects are never walked, so references to components and textures never
            // enter the JSON.
            if (value == null || value is UnityEngine.Object)
            {
                writer.Write((string)null);
                return;
            }

            Type type = value.GetType();
            object plain;

            // Strings are caught here, before the IEnumerable branch, which would otherwise write
            // them as arrays of characters.
            if (value is string)
            {
                writer.Write((string)value);
            }
            else if (value is bool)
            {
                writer.Write((bool)value);
            }
            else if (value is char)
            {
                // A char goes out as a one-character string, and Read turns it back into a char
                // through Convert.ChangeType.
                writer.Write(value.ToString());
            }
            else if (type.IsEnum)
            {
                // Enums are written as their underlying number through Int64, so a member whose
                // value is 3 is written as 3.
                writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (value is float)
            {
                writer.Write((float)value);
            }
            else if (value is double)
            {
                writer.Write((double)value);
            }
            else if (value is decimal)
            {
                writer.Write((decimal)value);
            }
            else if (value is ulong)
            {
                // ulong gets its own branch because values above long.MaxValue would overflow the
                // Int64 conversion used below.
                writer.Write((ulong)value);
            }
            else if (value is long || value is uint)
            {
                // uint is widened to Int64 because its values above int.MaxValue do not fit Int32.
                writer.Write(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (type.IsPrimitive)
            {
                writer.Write(Convert.ToInt32(value, CultureInfo.InvariantCulture));
            }
            else if (value is DateTime)
            {
                // The round-trip pattern keeps the full ticks and the Kind, and Read restores both
                // with RoundtripKind.
                writer.Write(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            }
            else if (value is Vector2)
            {
                Vector2 v = (Vector2)value;
                // Engine vectors are written as objects of named floats, using the same names that
                // Float looks up when reading.
                WriteFloats(writer, "x", v.x, "y", v.y);
            }
            else if (value is Vector3)
            {
                Vector3 v = (Vector3)value;
                WriteFloats(writer, "x", v.x, "y", v.y, "z", v.z);
            }
            else if (value is Quaternion)
            {
                Quaternion q = (Quaternion)value;
                WriteFloats(writer, "x", q.x, "y", q.y, "z", q.z, "w", q.w);
            }
            else if (value is Color)
            {
                Color c = (Color)value;
                WriteFloats(writer, "r", c.r, "g", c.g, "b", c.b, "a", c.a);
            }
            else if (TryToPlain(value, out plain))
            {
                // The plain value is written in place of the obscured one, so an obscured int goes
                // out as its int. This branch comes before the collection and member branches, so
                // the wrapper's own members are never written.
                Write(writer, plain, depth + 1);
            }
            else if (value is IDictionary)
            {
                writer.WriteObjectStart();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    // Keys are written as their invariant text, and enum keys as their names,
                    // which ReadDictionary parses back.
                    writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    Write(writer, entry.Value, depth + 1);
                }
                writer.WriteObjectEnd();
            }
            else if (value is Array && ((Array)value).Rank == 2)
            {
                Array array = (Array)value;
                writer.WriteArrayStart();
                for (int i = 0; i < array.GetLength(0); i++)
                {
                    writer.WriteArrayStart();
                    for (int j = 0; j < array.GetLength(1); j++)
                    {
                        // Each cell sits two levels down, inside its row array, hence depth + 2.
                        Write(writer, array.GetValue(i, j), depth + 2);
                    }
                    writer.WriteArrayEnd();
                }
                writer.WriteArrayEnd();
            }
            else if (value is IEnumerable)
            {
                // Lists, sets and one-dimensional arrays all become JSON arrays. The source
                // collection type is not recorded, so Read relies on the requested type.
                writer.WriteArrayStart();
                foreach (object item in (IEnumerable)value)
                {
                    Write(writer, item, depth + 1);
                }
                writer.WriteArrayEnd();
            }
            else
            {
                writer.WriteObjectStart();
                foreach (MemberInfo member in MembersOf(type))
                {
                    writer.WritePropertyName(member.Name);
                    Write(writer, GetValue(member, value), depth + 1);
                }
                writer.WriteObjectEnd();
            }
        }

        /// <summary>
        /// Takes pairs of name and value. Each value must be a boxed float, because it is unboxed
        /// as one.
        /// </summary>
        private static void WriteFloats(JsonWriter writer, params object[] namesAndValues)
        {
            writer.WriteObjectStart();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                writer.WritePropertyName((string)namesAndValues[i]);
                writer.Write((float)namesAndValues[i + 1]);
            }
            writer.WriteObjectEnd();
        }

        #endregion

        #region Reading

        private static object Read(JsonData data, Type type)
        {
            // A nullable type reads null as null and anything else as its underlying type, so int?
            // read from 5 gives 5.
            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
            {
                return data == null ? null : Read(data, nullable);
            }

            if (data == null)
            {
                // A null for a non-nullable value type becomes that type's default, such as 0 for
                // int, rather than failing.
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }

            if (type == typeof(object))
            {
                // An object target gets the plain form, so a nested JSON object becomes a
                // Dictionary<string, object>.
                return ToPlainObject(data);
            }
            if (type == typeof(string))
            {
                // A non-string value is kept as its JSON text, so 5 reads as the string 5, and an
                // object reads as its whole JSON text.
                return data.IsString ? (string)data : data.ToJson();
            }
            if (type.IsEnum)
            {
                // Both forms are accepted: names parse case-insensitively, and numbers map
                // straight to members.
                return data.IsString
                    ? Enum.Parse(type, (string)data, true)
                    : Enum.ToObject(type, Convert.ToInt64(ToPlainObject(data), CultureInfo.InvariantCulture));
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                // The plain value is converted, so a JSON 3 read into a float gives 3f, and a
                // one-character string read into a char gives that char.
                return Convert.ChangeType(ToPlainObject(data), type, CultureInfo.InvariantCulture);
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse((string)data, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type == typeof(Vector2))
            {
                return new Vector2(Float(data, "x"), Float(data, "y"));
            }
            if (type == typeof(Vector3))
            {
                return new Vector3(Float(data, "x"), Float(data, "y"), Float(data, "z"));
            }
            if (type == typeof(Quaternion))
            {
                return new Quaternion(Float(data, "x"), Float(data, "y"), Float(data, "z"), Float(data, "w"));
            }
            if (type == typeof(Color))
            {
                return new Color(Float(data, "r"), Float(data, "g"), Float(data, "b"), Float(data, "a"));
            }

            MethodInfo fromPlain = FromPlain(type);
            if (fromPlain != null)
            {
                // The plain value is first read as the conversion's parameter type, then converted
                // back into the obscured type.
                return fromPlain.Invoke(null, new[] { Read(data, fromPlain.GetParameters()[0].ParameterType) });
            }

            if (type.IsArray)
            {
                return ReadArray(data, type);
            }
            // Any non-array type that is given a JSON array is filled as a collection.
            if (data.IsArray)
            {
                return ReadCollection(data, type);
            }
            // From here on only a JSON object is accepted, so a number or string read into a class
            // type throws.
            if (!data.IsObject)
            {
                throw new JsonException("Serializer: can't read " + data.ToJson() + " as " + type.Name);
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                return ReadDictionary(data, type);
            }

            // nonPublic true lets a type with only a private parameterless constructor be built.
            // Members absent from the JSON keep whatever that constructor set.
            object result = Activator.CreateInstance(type, true);
            MemberInfo[] members = MembersOf(type);
            foreach (string key in data.Keys)
            {
                // An exact name wins; otherwise the first case-insensitive match is used. Keys
                // that match no member are ignored.
                MemberInfo member = members.FirstOrDefault(o => o.Name == key)
                    ?? members.FirstOrDefault(o => string.Equals(o.Name, key, StringComparison.OrdinalIgnoreCase));
                if (member != null)
                {
                    SetValue(member, result, Read(data[key], TypeOf(member)));
                }
            }
            return result;
        }

        private static object ReadArray(JsonData data, Type type)
        {
            Type element = type.GetElementType();
            if (type.GetArrayRank() == 2)
            {
                // The column count is the longest row's length, so ragged rows fit: [[1,2],[3]]
                // gives a 2 by 2 grid whose cell [1,1] keeps the element default. A null row stays
                // entirely at defaults.
                int rows = data.Count;
                int columns = 0;
                for (int i = 0; i < rows; i++)
                {
                    columns = Math.Max(columns, data[i] == null ? 0 : data[i].Count);
                }
                Array grid = Array.CreateInstance(element, rows, columns);
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; data[i] != null && j < data[i].Count; j++)
                    {
                        grid.SetValue(Read(data[i][j], element), i, j);
                    }
                }
                return grid;
            }

            Array array = Array.CreateInstance(element, data.Count);
            for (int i = 0; i < data.Count; i++)
            {
                array.SetValue(Read(data[i], element), i);
            }
            return array;
        }

        /// <summary>
        /// A list, or any collection with an Add method; an interface such as IList&lt;T&gt; becomes
        /// a List&lt;T&gt;.
        /// </summary>
        private static object ReadCollection(JsonData data, Type type)
        {
            Type element = ElementOf(type);
            // Interfaces and abstract types cannot be instantiated, so a List of the element type
            // is created instead.
            Type concrete = type.IsInterface || type.IsAbstract ? typeof(List<>).MakeGenericType(element) : type;
            object collection = Activator.CreateInstance(concrete, true);
            // A public Add that takes exactly the element type is required. HashSet<T>'s Add
            // qualifies even though it returns bool.
            MethodInfo add = concrete.GetMethod("Add", new[] { element });
            if (add == null)
            {
                throw new JsonException("Serializer: can't fill " + type.Name + " from an array");
            }
            for (int i = 0; i < data.Count; i++)
            {
                add.Invoke(collection, new[] { Read(data[i], element) });
            }
            return collection;
        }

        private static object ReadDictionary(JsonData data, Type type)
        {
            // Non-generic dictionaries are treated as string keys mapped to object values.
            Type[] arguments = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(string), typeof(object) };
            Type concrete = type.IsInterface ? typeof(Dictionary<,>).MakeGenericType(arguments) : type;
            IDictionary dictionary = (IDictionary)Activator.CreateInstance(concrete, true);
            foreach (string key in data.Keys)
            {
                // JSON keys are always text, so each one is parsed into the key type: enum keys by
                // name, ignoring case, and other keys by ChangeType, so the key "7" becomes 7 for
                // an int key.
                object k = arguments[0].IsEnum
                    ? Enum.Parse(arguments[0], key, true)
                    : Convert.ChangeType(key, arguments[0], CultureInfo.InvariantCulture);
                // The indexer overwrites, so when two keys convert to the same value, the last one
                // wins.
                dictionary[k] = Read(data[key], arguments[1]);
            }
            return dictionary;
        }

        private static Type ElementOf(Type type)
        {
            // The type itself may be IEnumerable<T>. Otherwise its first implemented
            // IEnumerable<T> gives the element type, and a type with none falls back to object.
            Type enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(o => o.IsGenericType && o.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable != null ? enumerable.GetGenericArguments()[0] : typeof(object);
        }

        private static float Float(JsonData data, string key)
        {
            return data.ContainsKey(key) && data[key] != null
                ? Convert.ToSingle(ToPlainObject(data[key]), CultureInfo.InvariantCulture)
                : 0f;
        }

        /// <summary>
        /// A value as plain .NET data: string, bool, int, long, double, a list or a dictionary.
        /// </summary>
        private static object ToPlainObject(JsonData data)
        {
            if (data == null)
            {
                return null;
            }
            switch (data.GetJsonType())
            {
                case JsonType.String:
                    return (string)data;
                case JsonType.Boolean:
                    return (bool)data;
                // Numbers keep the width the parser chose (int, long or double), and callers
                // convert them with Convert as needed.
                case JsonType.Int:
                    return (int)data;
                case JsonType.Long:
                    return (long)data;
                case JsonType.Double:
                    return (double)data;
                case JsonType.Array:
                    List<object> list = new List<object>();
                    for (int i = 0; i < data.Count; i++)
                    {
                        list.Add(ToPlainObject(data[i]));
                    }
                    return list;
                case JsonType.Object:
                    return data.Keys.ToDictionary(o => o, o => ToPlainObject(data[o]));
                default:
                    return null;
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Public instance fields, and public instance properties with a getter and a setter, leaving
        /// out [JsonExclude] ones (on the member or on the interface member it implements).
        /// </summary>
        private static MemberInfo[] MembersOf(Type type)
        {
            MemberInfo[] members;
            if (Members.TryGetValue(type, out members))
            {
                return members;
            }

            List<MemberInfo> list = new List<MemberInfo>();
            // Fields are listed before properties, which sets the JSON member order. For duplicate
            // names, such as a hiding member, the first one found stays.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsInitOnly && !Excluded(type, field) && list.All(o => o.Name != field.Name))
                {
                    list.Add(field);
                }
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Indexers are left out. GetGetMethod and GetSetMethod without arguments return
                // only public accessors, so a property with a private setter is not serialized.
                if (property.GetIndexParameters().Length == 0 &&
                    property.GetGetMethod() != null && property.GetSetMethod() != null &&
                    !Excluded(type, property) && list.All(o => o.Name != property.Name))
                {
                    list.Add(property);
                }
            }

            Members[type] = members = list.ToArray();
            return members;
        }

        private static bool Excluded(Type type, MemberInfo member)
        {
            if (Attribute.IsDefined(member, typeof(JsonExcludeAttribute), true))
            {
                return true;
            }
            // The interface check lets [JsonExclude] on an interface property exclude the
            // same-named property of every implementing type. It applies to properties only.
            return member is PropertyInfo && type.GetInterfaces()
                .Select(o => o.GetProperty(member.Name))
                .Any(o => o != null && Attribute.IsDefined(o, typeof(JsonExcludeAttribute)));
        }

        internal static Type TypeOf(MemberInfo member)
        {
            // Assumes the member is a field or a property; any other MemberInfo fails the cast.
            return member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
        }

        internal static object GetValue(MemberInfo member, object target)
        {
            return member is FieldInfo ? ((FieldInfo)member).GetValue(target) : ((PropertyInfo)member).GetValue(target, null);
        }

        internal static void SetValue(MemberInfo member, object target, object value)
        {
            if (member is FieldInfo)
            {
                ((FieldInfo)member).SetValue(target, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(target, value, null);
            }
        }

        #endregion

        #region Obscured types

        /// <summary>
        /// An obscured value (CodeStage.AntiCheat) that converts implicitly to a plain type is
        /// written as that plain value.
        /// </summary>
        private static bool TryToPlain(object value, out object plain)
        {
            MethodInfo toPlain = ToPlain(value.GetType());
            // The conversion is invoked as a static method, with the obscured value as its only
            // argument.
            plain = toPlain == null ? null : toPlain.Invoke(null, new[] { value });
            return toPlain != null;
        }

        private static MethodInfo ToPlain(Type type)
        {
            // Only types in this one namespace are converted. Other types with implicit operators
            // are written member by member.
            if (!IsObscured(type))
            {
                return null;
            }
            // The first public implicit operator from the type to a different type decides the
            // plain type, such as int for a type that converts to int.
            return type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(o => o.Name == "op_Implicit" && o.ReturnType != type && o.GetParameters()[0].ParameterType == type);
        }

        private static MethodInfo FromPlain(Type type)
        {
            MethodInfo toPlain = ToPlain(type);
            if (toPlain == null)
            {
                return null;
            }
            // The reverse operator must take exactly the plain type that ToPlain returns, so a
            // type that converts out to int needs an implicit conversion from int back into it.
            return type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(o => o.Name == "op_Implicit" && o.ReturnType == type && o.GetParameters()[0].ParameterType == toPlain.ReturnType);
        }

        private static bool IsObscured(Type type)
        {
            return type.Namespace == "CodeStage.AntiCheat.ObscuredTypes";
        }

        #endregion
    }
}
