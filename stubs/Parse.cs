// Stand-in for the Parse SDK: objects, queries, users and ACLs kept in a local store, the file
// parse.json of the data folder (GAME_DATA_DIR), so a second start finds what the first stored.
// Every call completes at once; failures are faulted tasks holding a ParseException, as the SDK's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse
{
    /// <summary>Who may read and write an object: everyone (public flags) and single users.</summary>
    public class ParseACL
    {
        internal readonly HashSet<string> Readers = new HashSet<string>();
        internal readonly HashSet<string> Writers = new HashSet<string>();

        internal ParseACL() { }

        public ParseACL(ParseUser owner)
        {
            if (owner == null || owner.ObjectId == null)
                throw new ArgumentException("The owner of an ACL must be a saved user.");
            Readers.Add(owner.ObjectId);
            Writers.Add(owner.ObjectId);
        }

        public bool PublicReadAccess { get; set; }

        public bool PublicWriteAccess { get; set; }

        internal bool CanRead(string userId) => PublicReadAccess || userId != null && Readers.Contains(userId);

        internal bool CanWrite(string userId) => PublicWriteAccess || userId != null && Writers.Contains(userId);

        internal ParseACL Copy()
        {
            var copy = new ParseACL { PublicReadAccess = PublicReadAccess, PublicWriteAccess = PublicWriteAccess };
            copy.Readers.UnionWith(Readers);
            copy.Writers.UnionWith(Writers);
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ParseClassNameAttribute : Attribute
    {
        public ParseClassNameAttribute(string className) { ClassName = className; }
        internal string ClassName { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParseFieldNameAttribute : Attribute
    {
        public ParseFieldNameAttribute(string fieldName) { FieldName = fieldName; }
        internal string FieldName { get; }
    }

    public class ParseException : Exception
    {
        internal ParseException(ErrorCode code, string message) : base(message) { Code = code; }

        public ErrorCode Code { get; }

        /// <summary>The service's codes, only those this stand-in gives.</summary>
        public enum ErrorCode
        {
            ConnectionFailed = 100,
            ObjectNotFound = 101,
            InvalidEmailAddress = 125,
            UsernameMissing = 200,
            PasswordMissing = 201,
            UsernameTaken = 202,
            EmailTaken = 203,
            EmailMissing = 204,
            EmailNotFound = 205,
            SessionMissing = 206,
            MustCreateUserThroughSignup = 207,
        }
    }

    public class ParseObject
    {
        private static readonly Dictionary<string, Type> subclasses = new Dictionary<string, Type>();
        private static readonly Dictionary<(Type, string), string> fieldNames = new Dictionary<(Type, string), string>();
        internal Dictionary<string, object> Fields = new Dictionary<string, object>();

        protected ParseObject()
        {
            ClassName = ClassNameOf(GetType()) ?? throw new InvalidOperationException(
                "A ParseObject subclass needs [ParseClassName]: " + GetType().Name);
        }

        public ParseObject(string className)
        {
            if (string.IsNullOrEmpty(className))
                throw new ArgumentException("A ParseObject needs a class name.");
            ClassName = className;
        }

        /// <summary>
        /// Internal in this stub, while the SDK exposes ClassName as a public property.
        /// </summary>
        internal string ClassName { get; }

        public string ObjectId { get; internal set; }

        public ParseACL ACL { get; set; }

        public object this[string key]
        {
            get => Fields.TryGetValue(key, out object value) ? value : throw new KeyNotFoundException("Key not found: " + key);
            set => Fields[key] = value;
        }

        public T Get<T>(string key) => ParseStore.Convert<T>(this[key]);

        public Task SaveAsync() => ParseStore.Run(() => ParseStore.Save(this));

        public static ParseQuery<ParseObject> GetQuery(string className) => new ParseQuery<ParseObject>(className);

        public static void RegisterSubclass<T>() where T : ParseObject, new()
        {
            string name = ClassNameOf(typeof(T)) ?? throw new ArgumentException(typeof(T).Name + " has no [ParseClassName].");
            lock (subclasses)
                subclasses[name] = typeof(T);
        }

        protected T GetProperty<T>(string propertyName)
        {
            return Fields.TryGetValue(FieldOf(propertyName), out object value) ? ParseStore.Convert<T>(value) : default(T);
        }

        protected void SetProperty<T>(T value, string propertyName)
        {
            Fields[FieldOf(propertyName)] = value;
        }

        /// <summary>The stored field of a property: its [ParseFieldName], else its own name.</summary>
        private string FieldOf(string propertyName)
        {
            var key = (GetType(), propertyName);
            lock (fieldNames)
            {
                if (!fieldNames.TryGetValue(key, out string field))
                {
                    PropertyInfo property = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    fieldNames[key] = field = property?.GetCustomAttribute<ParseFieldNameAttribute>()?.FieldName ?? propertyName;
                }
                return field;
            }
        }

        internal static string ClassNameOf(Type type) => type.GetCustomAttribute<ParseClassNameAttribute>(true)?.ClassName;

        /// <summary>Makes the object a stored row comes back as: the registered subclass, else the asked type.</summary>
        internal static ParseObject Create(string className, Type asked)
        {
            Type type;
            lock (subclasses)
                subclasses.TryGetValue(className, out type);
            if (type == null && asked != typeof(ParseObject) && ClassNameOf(asked) == className)
                type = asked;
            if (type == null && className == "_User")
                type = typeof(ParseUser);
            return type == null ? new ParseObject(className) : (ParseObject)Activator.CreateInstance(type, true);
        }
    }

    /// <summary>A query on one class; each method returns a new query, as the SDK's do.</summary>
    public class ParseQuery<T> where T : ParseObject
    {
        private readonly string className;
        private readonly List<Func<Dictionary<string, object>, bool>> filters = new List<Func<Dictionary<string, object>, bool>>();
        private string orderKey;
        private bool descending;
        private int skip;
        private int limit = 100;

        public ParseQuery() : this(ParseObject.ClassNameOf(typeof(T)) ?? throw new InvalidOperationException(typeof(T).Name + " has no [ParseClassName].")) { }

        internal ParseQuery(string className) { this.className = className; }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            object wanted = ParseStore.Normalize(value);
            return With(q => q.filters.Add(f => ParseStore.Compare(f.TryGetValue(key, out object v) ? v : null, wanted) == 0));
        }

        public ParseQuery<T> WhereContains(string key, string substring)
        {
            return With(q => q.filters.Add(f => f.TryGetValue(key, out object v) && v is string s && s.Contains(substring ?? "", StringComparison.Ordinal)));
        }

        public ParseQuery<T> WhereExists(string key) => With(q => q.filters.Add(f => f.TryGetValue(key, out object v) && v != null));

        public ParseQuery<T> OrderBy(string key) => With(q => { q.orderKey = key; q.descending = false; });

        public ParseQuery<T> OrderByDescending(string key) => With(q => { q.orderKey = key; q.descending = true; });

        public ParseQuery<T> Skip(int count) => With(q => q.skip = Math.Max(0, count));

        public ParseQuery<T> Limit(int count) => With(q => q.limit = Math.Max(0, count));

        public Task<IEnumerable<T>> FindAsync() => ParseStore.Run(() => (IEnumerable<T>)Find(limit));

        public Task<T> FirstOrDefaultAsync() => ParseStore.Run(() => Find(Math.Min(limit, 1)).FirstOrDefault());

        private List<T> Find(int take)
        {
            return ParseStore.Find(className, filters, orderKey, descending, skip, take)
                .Select(row => (T)ParseStore.Load(className, row, typeof(T))).ToList();
        }

        private ParseQuery<T> With(Action<ParseQuery<T>> change)
        {
            var copy = new ParseQuery<T>(className) { orderKey = orderKey, descending = descending, skip = skip, limit = limit };
            copy.filters.AddRange(filters);
            change(copy);
            return copy;
        }
    }

    [ParseClassName("_User")]
    public class ParseUser : ParseObject
    {
        private static ParseUser current;
        private static string currentFolder;

        public ParseUser() { }

        public string Username
        {
            get => Fields.TryGetValue("username", out object v) ? v as string : null;
            set => Fields["username"] = value;
        }

        public string Email
        {
            get => Fields.TryGetValue("email", out object v) ? v as string : null;
            set => Fields["email"] = value;
        }

        public string Password { internal get; set; }

        public static ParseUser CurrentUser
        {
            get
            {
                lock (ParseStore.Sync)
                {
                    string id = ParseStore.CurrentUserId;
                    if (id == null)
                        return current = null;
                    if (current == null || current.ObjectId != id || currentFolder != Application.dataFolder)
                    {
                        Dictionary<string, object> row = ParseStore.Row("_User", id);
                        current = row == null ? null : (ParseUser)ParseStore.Load("_User", row, typeof(ParseUser));
                        currentFolder = Application.dataFolder;
                    }
                    return current;
                }
            }
        }

        public bool IsAuthenticated => ObjectId != null && ObjectId == ParseStore.CurrentUserId;

        public Task SignUpAsync() => ParseStore.Run(() =>
        {
            ParseStore.SignUp(this);
            current = this;
            currentFolder = Application.dataFolder;
        });

        public static Task<ParseUser> LogInAsync(string username, string password) => ParseStore.Run(() =>
        {
            ParseUser user = ParseStore.LogIn(username, password);
            current = user;
            currentFolder = Application.dataFolder;
            return user;
        });

        public static Task RequestPasswordResetAsync(string email) => ParseStore.Run(() => ParseStore.RequestPasswordReset(email));

        public static void LogOut()
        {
            lock (ParseStore.Sync)
            {
                ParseStore.CurrentUserId = null;
                current = null;
            }
        }
    }

    /// <summary>Signs in with a Facebook account: the store's user linked to its id.</summary>
    public static class ParseFacebookUtils
    {
        /// <summary>
        /// accessToken and tokenExpiration are ignored and nothing is checked with Facebook, unlike
        /// the SDK, which sends them to the service to validate the token before signing in.
        /// </summary>
        public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime tokenExpiration) => ParseStore.Run(() =>
            ParseStore.LogInWithFacebook(userId));
    }

    /// <summary>
    /// The store: rows by class, each row the fields plus "objectId", "createdAt", "updatedAt",
    /// "ACL" and, for users, the password hash; written to parse.json on every change and read
    /// again when the data folder or the file changes.
    /// </summary>
    internal static class ParseStore
    {
        internal static readonly object Sync = new object();
        private static readonly string[] reserved = { "objectId", "createdAt", "updatedAt", "ACL", "_password", "_facebookId" };
        private static readonly Regex emailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static Dictionary<string, List<Dictionary<string, object>>> classes;
        private static string currentUserId;
        private static string loadedPath;
        private static DateTime loadedStamp;

        private static string FilePath => Path.Combine(Application.dataFolder, "parse.json");

        internal static string CurrentUserId
        {
            get { lock (Sync) { Refresh(); return currentUserId; } }
            set
            {
                lock (Sync)
                {
                    Refresh();
                    if (currentUserId == value)
                        return;
                    currentUserId = value;
                    Write();
                }
            }
        }

        internal static Task Run(Action action) => Run(() => { action(); return true; });

        internal static Task<TResult> Run<TResult>(Func<TResult> action)
        {
            try
            {
                lock (Sync)
                    return Task.FromResult(action());
            }
            catch (Exception e)
            {
                return Task.FromException<TResult>(e);
            }
        }

        internal static Dictionary<string, object> Row(string className, string id)
        {
            Refresh();
            return Rows(className).FirstOrDefault(r => (string)r["objectId"] == id);
        }

        internal static IEnumerable<Dictionary<string, object>> Find(string className, List<Func<Dictionary<string, object>, bool>> filters,
            string orderKey, bool descending, int skip, int take)
        {
            Refresh();
            string user = currentUserId;
            IEnumerable<Dictionary<string, object>> rows = Rows(className).Where(r => Acl(r) == null || Acl(r).CanRead(user))
                .Where(r => filters.All(f => f(r)));
            if (orderKey != null)
            {
                Func<Dictionary<string, object>, object> key = r => r.TryGetValue(orderKey, out object v) ? v : null;
                var order = Comparer<object>.Create(Compare);
                rows = descending ? rows.OrderByDescending(key, order) : rows.OrderBy(key, order);
            }
            return rows.Skip(skip).Take(take).ToList();
        }

        internal static ParseObject Load(string className, Dictionary<string, object> row, Type asked)
        {
            ParseObject obj = ParseObject.Create(className, asked);
            obj.ObjectId = (string)row["objectId"];
            obj.ACL = Acl(row)?.Copy();
            foreach (var pair in row.Where(p => !reserved.Contains(p.Key)))
                obj.Fields[pair.Key] = pair.Value;
            return obj;
        }

        internal static void Save(ParseObject obj)
        {
            Refresh();
            var values = obj.Fields.ToDictionary(p => p.Key, p => Normalize(p.Value));
            Dictionary<string, object> row;
            if (obj is ParseUser user)
            {
                if (obj.ObjectId == null)
                    throw new ParseException(ParseException.ErrorCode.MustCreateUserThroughSignup, "A new user must be created through SignUpAsync.");
                if (obj.ObjectId != currentUserId)
                    throw new ParseException(ParseException.ErrorCode.SessionMissing, "Cannot modify user " + obj.ObjectId + ".");
                CheckUnique(user, obj.ObjectId);
                row = Row("_User", obj.ObjectId) ?? throw NotFound();
                if (!string.IsNullOrEmpty(user.Password))
                    row["_password"] = Hash(obj.ObjectId, user.Password);
                user.Password = null;
            }
            else if (obj.ObjectId == null)
            {
                row = NewRow(obj.ClassName);
            }
            else
            {
                row = Row(obj.ClassName, obj.ObjectId);
                if (row == null || Acl(row) != null && !Acl(row).CanWrite(currentUserId))
                    throw NotFound();
            }
            foreach (var pair in values.Where(p => !reserved.Contains(p.Key)))
                row[pair.Key] = pair.Value;
            row["updatedAt"] = Now();
            if (obj.ACL != null)
                row["ACL"] = obj.ACL.Copy();
            else
                row.Remove("ACL");
            obj.ObjectId = (string)row["objectId"];
            Write();
        }

        internal static void SignUp(ParseUser user)
        {
            Refresh();
            if (string.IsNullOrEmpty(user.Username))
                throw new ParseException(ParseException.ErrorCode.UsernameMissing, "Cannot sign up user with an empty name.");
            if (string.IsNullOrEmpty(user.Password))
                throw new ParseException(ParseException.ErrorCode.PasswordMissing, "Cannot sign up user with an empty password.");
            CheckUnique(user, null);
            var values = user.Fields.ToDictionary(p => p.Key, p => Normalize(p.Value));
            Dictionary<string, object> row = NewUserRow();
            foreach (var pair in values.Where(p => !reserved.Contains(p.Key)))
                row[pair.Key] = pair.Value;
            row["_password"] = Hash((string)row["objectId"], user.Password);
            user.ObjectId = (string)row["objectId"];
            user.ACL = ((ParseACL)row["ACL"]).Copy();
            user.Password = null;
            currentUserId = user.ObjectId;
            Write();
        }

        /// <summary>Signs in the user linked to the Facebook id, made with a name of its own at the first sign-in.</summary>
        internal static ParseUser LogInWithFacebook(string facebookId)
        {
            Refresh();
            Dictionary<string, object> row = Rows("_User").FirstOrDefault(r => r.TryGetValue("_facebookId", out object v) && (string)v == facebookId);
            if (row == null)
            {
                row = NewUserRow();
                row["username"] = row["objectId"];
                row["_facebookId"] = facebookId;
            }
            currentUserId = (string)row["objectId"];
            Write();
            return (ParseUser)Load("_User", row, typeof(ParseUser));
        }

        /// <summary>A new user's row: everyone reads it, only the user writes it.</summary>
        private static Dictionary<string, object> NewUserRow()
        {
            Dictionary<string, object> row = NewRow("_User");
            var acl = new ParseACL { PublicReadAccess = true };
            acl.Writers.Add((string)row["objectId"]);
            acl.Readers.Add((string)row["objectId"]);
            row["ACL"] = acl;
            return row;
        }

        internal static ParseUser LogIn(string username, string password)
        {
            Refresh();
            if (string.IsNullOrEmpty(username))
                throw new ParseException(ParseException.ErrorCode.UsernameMissing, "username/email is required.");
            if (string.IsNullOrEmpty(password))
                throw new ParseException(ParseException.ErrorCode.PasswordMissing, "password is required.");
            Dictionary<string, object> row = Rows("_User").FirstOrDefault(r => r.TryGetValue("username", out object v) && (string)v == username);
            if (row == null || (string)row["_password"] != Hash((string)row["objectId"], password))
                throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Invalid username/password.");
            currentUserId = (string)row["objectId"];
            Write();
            return (ParseUser)Load("_User", row, typeof(ParseUser));
        }

        internal static void RequestPasswordReset(string email)
        {
            Refresh();
            if (string.IsNullOrEmpty(email))
                throw new ParseException(ParseException.ErrorCode.EmailMissing, "you must provide an email");
            if (!Rows("_User").Any(r => SameEmail(r, email)))
                throw new ParseException(ParseException.ErrorCode.EmailNotFound, "No user found with email " + email + ".");
            // Only this log line is written and no mail goes out, where the service would mail a
            // reset link.
            Debug.Log("Parse: a password reset mail would go to " + email);
        }

        private static void CheckUnique(ParseUser user, string self)
        {
            var others = Rows("_User").Where(r => (string)r["objectId"] != self).ToList();
            if (others.Any(r => r.TryGetValue("username", out object v) && (string)v == user.Username))
                throw new ParseException(ParseException.ErrorCode.UsernameTaken, "Account already exists for this username.");
            if (string.IsNullOrEmpty(user.Email))
                return;
            if (!emailPattern.IsMatch(user.Email))
                throw new ParseException(ParseException.ErrorCode.InvalidEmailAddress, "Email address format is invalid.");
            if (others.Any(r => SameEmail(r, user.Email)))
                throw new ParseException(ParseException.ErrorCode.EmailTaken, "Account already exists for this email address.");
        }

        private static bool SameEmail(Dictionary<string, object> row, string email)
        {
            return row.TryGetValue("email", out object v) && string.Equals(v as string, email, StringComparison.OrdinalIgnoreCase);
        }

        private static ParseException NotFound() => new ParseException(ParseException.ErrorCode.ObjectNotFound, "Object not found.");

        private static ParseACL Acl(Dictionary<string, object> row) => row.TryGetValue("ACL", out object acl) ? (ParseACL)acl : null;

        private static List<Dictionary<string, object>> Rows(string className)
        {
            if (!classes.TryGetValue(className, out var rows))
                classes[className] = rows = new List<Dictionary<string, object>>();
            return rows;
        }

        private static Dictionary<string, object> NewRow(string className)
        {
            // Ids look like the service's and repeat from run to run for the same seed and store.
            int count = classes.Values.Sum(r => r.Count);
            int.TryParse(Environment.GetEnvironmentVariable("GAME_SEED"), out int seed);
            var random = new System.Random(seed * 7919 + count);
            const string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            string id;
            do
                id = new string(Enumerable.Range(0, 10).Select(i => letters[random.Next(letters.Length)]).ToArray());
            while (classes.Values.Any(rows => rows.Any(r => (string)r["objectId"] == id)));
            var row = new Dictionary<string, object> { ["objectId"] = id, ["createdAt"] = Now() };
            Rows(className).Add(row);
            return row;
        }

        private static DateTime Now() => (DateTime)Normalize(DateTime.UtcNow);

        private static string Hash(string salt, string password)
        {
            return System.Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + ":" + password)));
        }

        /// <summary>The values as the service keeps them: whole numbers as long, others as double,
        /// dates in UTC to the millisecond, lists and maps of such values.</summary>
        internal static object Normalize(object value)
        {
            switch (value)
            {
                case null: return null;
                case string s: return s;
                case bool b: return b;
                case Enum e: return System.Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _: case long _:
                    return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case float _: case double _: case decimal _: return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case DateTime d:
                    d = d.Kind == DateTimeKind.Local ? d.ToUniversalTime() : DateTime.SpecifyKind(d, DateTimeKind.Utc);
                    return new DateTime(d.Ticks - d.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
                case IDictionary map:
                    return map.Keys.Cast<object>().ToDictionary(k => k.ToString(), k => Normalize(map[k]));
                case IEnumerable list: return list.Cast<object>().Select(Normalize).ToList();
                default: throw new ArgumentException("Parse cannot store a value of type " + value.GetType().Name + ".");
            }
        }

        /// <summary>Reads a stored value as the type the caller asks for.</summary>
        internal static T Convert<T>(object value)
        {
            if (value == null)
                return default(T);
            if (value is T same)
                return same;
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
                return (T)(value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture)));
            if (type == typeof(DateTime) && value is string iso)
                return (T)(object)DateTime.Parse(iso, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
                return (T)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            throw new InvalidCastException("Cannot read a " + value.GetType().Name + " as " + typeof(T).Name + ".");
        }

        /// <summary>Orders values as the service does: missing first, then numbers, text, dates, flags.</summary>
        internal static int Compare(object a, object b)
        {
            int rank(object v) => v == null ? 0 : v is long || v is double ? 1 : v is string ? 2 : v is DateTime ? 3 : v is bool ? 4 : 5;
            a = Normalize(a);
            b = Normalize(b);
            int ra = rank(a), rb = rank(b);
            if (ra != rb)
                return ra.CompareTo(rb);
            switch (ra)
            {
                case 0: return 0;
                case 1: return System.Convert.ToDouble(a).CompareTo(System.Convert.ToDouble(b));
                case 2: return string.CompareOrdinal((string)a, (string)b);
                case 3: return ((DateTime)a).CompareTo((DateTime)b);
                case 4: return ((bool)a).CompareTo((bool)b);
                default: return Equals(a, b) ? 0 : 1;
            }
        }

        /// <summary>Reads the file again when the data folder changed or another process wrote it.</summary>
        private static void Refresh()
        {
            string path = FilePath;
            DateTime stamp = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            if (classes != null && path == loadedPath && stamp == loadedStamp)
                return;
            classes = new Dictionary<string, List<Dictionary<string, object>>>();
            currentUserId = null;
            loadedPath = path;
            loadedStamp = stamp;
            if (stamp == DateTime.MinValue)
                return;
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
                JsonElement root = doc.RootElement;
                if (root.TryGetProperty("currentUser", out JsonElement user) && user.ValueKind == JsonValueKind.String)
                    currentUserId = user.GetString();
                foreach (JsonProperty cls in root.GetProperty("classes").EnumerateObject())
                    classes[cls.Name] = cls.Value.EnumerateArray().Select(ReadRow).ToList();
            }
            catch (Exception e) when (e is IOException || e is JsonException || e is KeyNotFoundException || e is InvalidOperationException)
            {
                classes = null;
                throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "The store " + path + " cannot be read: " + e.Message);
            }
        }

        private static void Write()
        {
            var file = new Dictionary<string, object>
            {
                ["currentUser"] = currentUserId,
                ["classes"] = classes.ToDictionary(c => c.Key, c => c.Value.Select(WriteRow).ToList()),
            };
            string path = FilePath;
            try
            {
                File.WriteAllText(path + ".tmp", JsonSerializer.Serialize(file, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(path + ".tmp", path, true);
            }
            catch (IOException e)
            {
                throw new ParseException(ParseException.ErrorCode.ConnectionFailed, "The store " + path + " cannot be written: " + e.Message);
            }
            loadedStamp = File.GetLastWriteTimeUtc(path);
        }

        private static Dictionary<string, object> WriteRow(Dictionary<string, object> row)
        {
            return row.ToDictionary(p => p.Key, p => p.Value is ParseACL acl ? WriteAcl(acl) : Encode(p.Value));
        }

        private static Dictionary<string, object> ReadRow(JsonElement element)
        {
            return element.EnumerateObject().ToDictionary(p => p.Name, p => p.Name == "ACL" ? ReadAcl(p.Value) : Decode(p.Value));
        }

        private static object WriteAcl(ParseACL acl)
        {
            var result = new Dictionary<string, Dictionary<string, bool>>();
            void add(string who, string right)
            {
                if (!result.ContainsKey(who))
                    result[who] = new Dictionary<string, bool>();
                result[who][right] = true;
            }
            if (acl.PublicReadAccess) add("*", "read");
            if (acl.PublicWriteAccess) add("*", "write");
            foreach (string id in acl.Readers) add(id, "read");
            foreach (string id in acl.Writers) add(id, "write");
            return result;
        }

        private static ParseACL ReadAcl(JsonElement element)
        {
            var acl = new ParseACL();
            foreach (JsonProperty who in element.EnumerateObject())
            {
                bool read = who.Value.TryGetProperty("read", out JsonElement r) && r.GetBoolean();
                bool write = who.Value.TryGetProperty("write", out JsonElement w) && w.GetBoolean();
                if (who.Name == "*")
                {
                    acl.PublicReadAccess = read;
                    acl.PublicWriteAccess = write;
                    continue;
                }
                if (read) acl.Readers.Add(who.Name);
                if (write) acl.Writers.Add(who.Name);
            }
            return acl;
        }

        private static object Encode(object value)
        {
            switch (value)
            {
                case DateTime d: return new Dictionary<string, object> { ["__type"] = "Date", ["iso"] = d.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture) };
                case Dictionary<string, object> map: return map.ToDictionary(p => p.Key, p => Encode(p.Value));
                case List<object> list: return list.Select(Encode).ToList();
                default: return value;
            }
        }

        private static object Decode(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.TryGetInt64(out long l) ? l : element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Array: return element.EnumerateArray().Select(Decode).ToList();
                case JsonValueKind.Object:
                    if (element.TryGetProperty("__type", out JsonElement type) && type.GetString() == "Date")
                        return DateTime.Parse(element.GetProperty("iso").GetString(), CultureInfo.InvariantCulture,
                            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                    return element.EnumerateObject().ToDictionary(p => p.Name, p => Decode(p.Value));
                default: return null;
            }
        }
    }
}
