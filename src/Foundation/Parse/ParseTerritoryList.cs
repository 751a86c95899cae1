/*
 * Fills the global territory list when the lobby becomes ready. It reads CSV text from a Parse
 * TerritoryStat row, or from the bundled Territories text asset when offline or when that query
 * fails or finds nothing. Both sources go through ReadCsv, which turns each data row into a
 * TerritoryStats and stores the array on the Globals singleton. Awake registers TerritoryStatDBO,
 * which has to happen before OnReadyAsync queries it. A context-menu command runs the reverse
 * path, uploading the bundled CSV as a new row.
 */
namespace Foundation.Parse
{
    using System.Collections;
    using System.Linq;
    using Mvvm;
    using UnityEngine;
    using global::Parse;


    [AddComponentMenu("Foundation/Services/ParseTerritoryList")]
    public class ParseTerritoryList : LobbyBehaviour
    {
        /// <summary>
        /// Unity only supports Awake on components.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            // Registering the subclass makes Parse hand back TerritoryStatDBO instances, so the
            // query in OnReadyAsync can read their Data property.
            ParseObject.RegisterSubclass<TerritoryStatDBO>();
        }

        /// <summary>
        /// this overrides the method instead of using the OnReady event.
        /// This gives us the extra return value we need.
        /// This gives us smoothly busy experience, as the lobby is not ready until its done loading.
        /// </summary>
        protected override IEnumerator OnReadyAsync()
        {
            // wait 1 frame so DataService has time to set its Fetched value to true in its OnReady event.
            yield return 1;

            // without a connection use the local file
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Offline, the bundled CSV is parsed at once and the coroutine ends without
                // touching the network.
                ReadLocal();
                yield break;
            }

            // start web request
            var task = new ParseQuery<TerritoryStatDBO>().FirstOrDefaultAsync();
            // Poll once per frame; yielding a plain value makes Unity resume the coroutine on the
            // next frame.
            while (!task.IsCompleted)
            {
                yield return 1;
            }

            // fall back to the local file, or read the downloaded data.
            if (task.IsFaulted || task.Result == null)
            {
                // A faulted query and an empty table both fall back to the bundled file, so the
                // game still gets a territory list.
                Debug.LogWarning("Failed To Load Territories");
                ReadLocal();
            }
            else
            {
                // Data holds the whole CSV text as written by UploadToParseAsync, so both sources
                // go through the same parser.
                ReadCsv(task.Result.Data);
                Debug.Log("Loaded Territories");

            }
        }

        private void ReadLocal()
        {
            // Resources.Load returns null when no asset named Territories exists under a Resources
            // folder, and then the global list is left as it was.
            var file = Resources.Load<TextAsset>("Territories");
            if (file == null)
            {
                Debug.LogError("Territories file not found");
                return;
            }

            ReadCsv(file.text);

        }

        private void ReadCsv(string text)
        {
            var territories = new System.Collections.Generic.List<TerritoryStats>();

            var rows = CsvReader.ReadCSV(text);
            // The first row is a header and is dropped before parsing.
            rows.RemoveAt(0);
            foreach (var row in rows)
            {
                // Columns are read by fixed position up to index 9, so every data row needs at
                // least ten columns or the array indexer throws.
                var columns = row.ToArray();
                var t = new TerritoryStats
                {
                    territoryName = columns[0],
                    territoryIndex = ToInt(columns[1]),
                    territoryOwnerIndex = ToInt(columns[2]),
                    territoryPrestigeValue = ToInt(columns[3]),
                    aiSpecialImportanceValue = ToInt(columns[4]),
                    territoryNeighbors = ToIntArray(columns[5]),
                    territoryTerrainName = columns[6],
                    territoryHasBase = ToBool(columns[7]),
                    territoryStartingGroundForces = ToObjectType(columns[9]),
                };
                territories.Add(t);
            }

            // The whole array is replaced in one assignment, so readers of loadedTerritoryList
            // never see a partly filled list.
            SingletonPersistent<Globals>.Instance.loadedTerritoryList = territories.ToArray();
        }


        [ContextMenu("UploadToParse")]
        public void UploadToParse()
        {
            // Coroutines and the Parse client only run in play mode, so the context-menu command
            // refuses to start otherwise.
            if (!Application.isPlaying)
            {
                Debug.LogWarning("Must be running");
                return;
            }

            StartCoroutine(UploadToParseAsync());
        }

        private IEnumerator UploadToParseAsync()
        {
            // load local file
            var resource = Resources.Load<TextAsset>("Territories");
            if (resource == null)
            {
                Debug.LogError("Territories file not found");
                yield break;
            }

            // write to parse
            var territory = new TerritoryStatDBO
            {
                Data = resource.text
            };
            // Saving a newly constructed object creates a new TerritoryStat row each time, holding
            // the raw CSV text.
            var task = territory.SaveAsync();
            while (!task.IsCompleted)
            {
                yield return 1;
            }

            if (task.IsCanceled || task.IsFaulted)
            {
                Debug.LogWarning("Failed to save Territories");
                yield break;
            }

            Debug.Log("Uploaded Territories");
        }

        private int ToInt(string s)
        {
            // Blank or single-space cells mean zero; any other text must be a valid integer, or
            // int.Parse throws and aborts the whole read.
            if (string.IsNullOrEmpty(s) || s == " ")
            {
                return 0;
            }
            return int.Parse(s);
        }

        private bool ToBool(string s)
        {
            if (string.IsNullOrEmpty(s) || s == " ")
            {
                return false;
            }
            return bool.Parse(s);
        }

        private int[] ToIntArray(string t)
        {
            if (string.IsNullOrEmpty(t) || t == " " || t == ",")
            {
                return new int[0];
            }
            // Cells are comma separated, and an empty token keeps its slot at zero: "3,,5" gives
            // [3, 0, 5] and "3," gives [3, 0].
            var tokens = t.Split(',');
            var result = new int[tokens.Length];
            for (var i = 0; i < tokens.Length; i++)
            {
                if (string.IsNullOrEmpty(tokens[i])) continue;
                result[i] = int.Parse(tokens[i]);
            }

            return result;
        }

        private ShipClassType[] ToShipClassArray(string t)
        {
            if (string.IsNullOrEmpty(t) || t == " " || t == ",")
            {
                return new ShipClassType[0];
            }
            var tokens = t.Split(',');
            var result = new ShipClassType[tokens.Length];
            for (var i = 0; i < tokens.Length; i++)
            {
                if (string.IsNullOrEmpty(tokens[i])) continue;
                result[i] = (ShipClassType)System.Enum.Parse(typeof(ShipClassType), tokens[i]);
            }

            return result;
        }

        /// <summary>
        /// This uses the same splitting as ToIntArray, but each token must match an ObjectType
        /// member name or Enum.Parse throws; empty tokens keep the enum's default value.
        /// </summary>
        private ObjectType[] ToObjectType(string t)
        {
            if (string.IsNullOrEmpty(t) || t == " " || t == ",")
            {
                return new ObjectType[0];
            }
            var tokens = t.Split(',');
            var result = new ObjectType[tokens.Length];
            for (var i = 0; i < tokens.Length; i++)
            {
                if (string.IsNullOrEmpty(tokens[i])) continue;
                result[i] = (ObjectType)System.Enum.Parse(typeof(ObjectType), tokens[i]);
            }

            return result;
        }

        /// <summary>
        /// Parse row that stores the entire territory CSV as one string field named Data.
        /// </summary>
        [ParseClassName("TerritoryStat")]
        public class TerritoryStatDBO : ParseObject
        {
            [ParseFieldName("Data")]
            public string Data
            {
                get { return GetProperty<string>("Data"); }
                set { SetProperty(value, "Data"); }
            }
        }

    }
}
