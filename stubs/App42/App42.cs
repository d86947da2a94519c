// Stand-in for the App42 cloud storage SDK (plain, not the vendor's code; a game's server is not rebuilt): an
// in-process JSON document store kept in the file `app42_store.json` under Application.persistentDataPath.
// Inserts store the JSON text with a created-at time; finds filter by equality queries (and their AND), order by a
// key (numerically when both values are numbers), then apply offset and max. An empty result is App42Exception
// with app error code 2608 (HTTP 404). Callbacks are called at once, on the caller's (main) thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;
using com.shephertz.app42.paas.sdk.csharp.storage;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public interface App42CallBack
    {
        void OnSuccess(object response);
        void OnException(Exception e);
    }

    public class App42Exception : Exception
    {
        readonly int httpErrorCode, appErrorCode;
        public App42Exception(string message, int httpErrorCode, int appErrorCode) : base(message)
        {
            this.httpErrorCode = httpErrorCode;
            this.appErrorCode = appErrorCode;
        }
        public int GetHttpErrorCode() { return httpErrorCode; }
        public int GetAppErrorCode() { return appErrorCode; }
    }

    public static class App42Log
    {
        /// <summary>
        /// Empty body, so logging is never switched on here, whereas the App42 SDK's SetDebug turns
        /// on its debug logging of service calls.
        /// </summary>
        public static void SetDebug(bool value) { }
    }

    public static class App42API
    {
        /// <summary>
        /// The keys are ignored and no credentials are checked here; the App42 SDK keeps them and
        /// uses them to sign each later service request.
        /// </summary>
        public static void Initialize(string apiKey, string secretKey) { }
        public static StorageService BuildStorageService() { return new StorageService(); }
    }
}

namespace com.shephertz.app42.paas.sdk.csharp.storage
{
    public enum Operator { EQUALS, AND }

    public enum OrderByType { ASCENDING, DESCENDING }

    // Equality conditions, all of which must hold.
    public class Query
    {
        public readonly List<KeyValuePair<string, string>> conditions = new List<KeyValuePair<string, string>>();
    }

    public static class QueryBuilder
    {
        /// <summary>
        /// The op argument is ignored, so every condition is an equality test on the value's
        /// invariant-culture text; in the App42 SDK the operator decides how the key is compared.
        /// </summary>
        public static Query Build(string key, object value, Operator op)
        {
            Query q = new Query();
            q.conditions.Add(new KeyValuePair<string, string>(key, Convert.ToString(value, CultureInfo.InvariantCulture)));
            return q;
        }

        public static Query CompoundOperator(Query q1, Operator op, Query q2)
        {
            Query q = new Query();
            q.conditions.AddRange(q1.conditions);
            q.conditions.AddRange(q2.conditions);
            return q;
        }
    }

    public class Storage
    {
        public class JSONDocument
        {
            public string jsonDoc, createdAt;
            public string GetJsonDoc() { return jsonDoc; }
            public string GetCreatedAt() { return createdAt; }
        }

        public List<JSONDocument> jsonDocList = new List<JSONDocument>();
        public IList<JSONDocument> GetJsonDocList() { return jsonDocList; }
    }

    public class StorageService
    {
        class Record { public string db { get; set; } public string collection { get; set; } public string createdAt { get; set; } public string json { get; set; } }

        static string StorePath { get { return Path.Combine(Application.persistentDataPath, "app42_store.json"); } }

        static List<Record> ReadStore()
        {
            if (!File.Exists(StorePath)) return new List<Record>();
            return JsonSerializer.Deserialize<List<Record>>(File.ReadAllText(StorePath));
        }

        public void InsertJSONDocument(string dbName, string collectionName, string json, App42CallBack callBack)
        {
            List<Record> store = ReadStore();
            Record r = new Record
            {
                db = dbName, collection = collectionName, json = json,
                createdAt = DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture)
            };
            store.Add(r);
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllText(StorePath, JsonSerializer.Serialize(store));
            Storage result = new Storage();
            result.jsonDocList.Add(ToDocument(r));
            callBack.OnSuccess(result);
        }

        public void FindDocsWithQueryPagingOrderBy(string dbName, string collectionName, Query query, int max, int offset, string orderByKey, string type, App42CallBack callBack)
        {
            List<Record> store;
            try { store = ReadStore(); }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                // A store the server cannot read is a server error.
                callBack.OnException(new App42Exception("Storage unavailable: " + e.Message, 500, 1500));
                return;
            }
            List<Record> found = store.FindAll(r => r.db == dbName && r.collection == collectionName
                && query.conditions.TrueForAll(c => Field(r.json, c.Key) == c.Value));
            List<Record> sorted = new List<Record>(found);
            sorted.Sort((a, b) => Compare(Field(a.json, orderByKey), Field(b.json, orderByKey)));
            if (type == OrderByType.DESCENDING.ToString()) sorted.Reverse();
            List<Record> page = sorted.GetRange(Math.Min(offset, sorted.Count), Math.Max(0, Math.Min(max, sorted.Count - offset)));
            if (page.Count == 0)
            {
                callBack.OnException(new App42Exception("No document found in collection " + collectionName, 404, 2608));
                return;
            }
            Storage result = new Storage();
            foreach (Record r in page) result.jsonDocList.Add(ToDocument(r));
            callBack.OnSuccess(result);
        }

        static Storage.JSONDocument ToDocument(Record r)
        {
            return new Storage.JSONDocument { jsonDoc = r.json, createdAt = r.createdAt };
        }

        // A top-level value of the document as text (strings unquoted), or null when absent.
        static string Field(string json, string key)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                JsonElement v;
                if (key == null || !doc.RootElement.TryGetProperty(key, out v)) return null;
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
        }

        static int Compare(string a, string b)
        {
            double x, y;
            if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return x.CompareTo(y);
            return string.CompareOrdinal(a, b);
        }
    }
}
