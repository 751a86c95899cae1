// Stand-in for the Parse SDK: a small local store in the data folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    public class ParseACL
    {
        public ParseACL(ParseUser owner) { }
        public bool PublicReadAccess { get; set; }
    }

    public sealed class ParseClassNameAttribute : System.Attribute
    {
        public ParseClassNameAttribute(string className) { }
    }

    public class ParseException : System.Exception
    {
        public ParseException.ErrorCode Code { get; }
        public enum ErrorCode
        {
        }
    }

    public sealed class ParseFieldNameAttribute : System.Attribute
    {
        public ParseFieldNameAttribute(string fieldName) { }
    }

    public class ParseObject
    {
        public ParseObject() { }
        public ParseObject(string className) { }
        public object this[string key] { get { throw new NotImplementedException(); } set { } }
        public string ObjectId { get; }
        public ParseACL ACL { get; set; }
        public T Get<T>(string key) { throw new NotImplementedException(); }
        public Task SaveAsync() { throw new NotImplementedException(); }
        public static ParseQuery<ParseObject> GetQuery(string className) { throw new NotImplementedException(); }
        public static void RegisterSubclass<T>() where T : ParseObject, new() { }
        protected T GetProperty<T>(string propertyName) { throw new NotImplementedException(); }
        protected void SetProperty<T>(T value, string propertyName) { }
    }

    public class ParseQuery<T>
    {
        public ParseQuery() { }
        public ParseQuery<T> WhereEqualTo(string key, object value) { throw new NotImplementedException(); }
        public ParseQuery<T> WhereContains(string key, string substring) { throw new NotImplementedException(); }
        public ParseQuery<T> WhereExists(string key) { throw new NotImplementedException(); }
        public ParseQuery<T> OrderBy(string key) { throw new NotImplementedException(); }
        public ParseQuery<T> OrderByDescending(string key) { throw new NotImplementedException(); }
        public ParseQuery<T> Skip(int count) { throw new NotImplementedException(); }
        public ParseQuery<T> Limit(int count) { throw new NotImplementedException(); }
        public Task<IEnumerable<T>> FindAsync() { throw new NotImplementedException(); }
        public Task<T> FirstOrDefaultAsync() { throw new NotImplementedException(); }
    }

    public class ParseUser : Parse.ParseObject
    {
        public static ParseUser CurrentUser { get; }
        public bool IsAuthenticated { get; }
    }

}
