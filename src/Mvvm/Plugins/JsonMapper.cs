/*
 * Declares delegate shapes for JSON export and import, in internal untyped and public generic
 * forms. It also declares a factory for IJsonWrapper instances and a struct that pairs a reflected
 * member with its type and a field flag.
 */
using System;
using System.Reflection;

namespace Mvvm.Plugins
{
    internal delegate void ExporterFunc(object obj, JsonWriter writer);

    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    internal delegate object ImporterFunc(object input);

    public delegate TValue ImporterFunc<in TJson, out TValue>(TJson input);

    public delegate IJsonWrapper WrapperFactory();

    public struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool IsField;
        public Type Type;
    }
}
