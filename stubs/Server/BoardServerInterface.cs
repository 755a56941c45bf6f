// Stand-in for the database server, which is a whole engine and is not rebuilt here. It keeps
// what a host or test gives it (databases with their data dictionary, read protocols, trees,
// layout rows, procedure files on disk), records every request with its arguments in Requests,
// and answers from the request. It grants no licence.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities;
using Ionic.Zip;
using Procedures;

namespace BoardServerInterface
{
    /// <summary>
    /// A request the server received.
    /// </summary>
    public class ServerRequest
    {
        public string Method { get; set; }

        public object[] Arguments { get; set; }

        public override string ToString()
        {
            return Method + "(" + string.Join(", ", Arguments.Select(Format)) + ")";
        }

        static string Format(object value)
        {
            if (value == null || value is string)
            {
                return value as string ?? "null";
            }
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                return "{" + string.Join(", ", dictionary.Keys.Cast<object>().Select(k => Format(k) + ": " + Format(dictionary[k]))) + "}";
            }
            IEnumerable list = value as IEnumerable;
            return list != null ? "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]" : value.ToString();
        }
    }

    public static class BoardServerInterface
    {
        public static Dictionary<string, DataDictionary> Databases { get; } = new Dictionary<string, DataDictionary>();

        /// <summary>
        /// Read protocols (ASCII and ODBC) by database.
        /// </summary>
        public static Dictionary<string, List<DataReadProtocol>> Protocols { get; } = new Dictionary<string, List<DataReadProtocol>>();

        /// <summary>
        /// Trees by database: each lists its entities.
        /// </summary>
        public static Dictionary<string, List<List<int>>> Trees { get; } = new Dictionary<string, List<List<int>>>();

        /// <summary>
        /// Data by database: a row per record, with its element of each entity and its amounts
        /// by cube.
        /// </summary>
        public static Dictionary<string, List<LayoutRow>> LayoutRows { get; } = new Dictionary<string, List<LayoutRow>>();

        /// <summary>
        /// Procedures sent to other users, by user.
        /// </summary>
        public static Dictionary<string, List<Procedure>> DeliveredProcedures { get; } = new Dictionary<string, List<Procedure>>();

        public static List<ServerRequest> Requests { get; } = new List<ServerRequest>();

        /// <summary>
        /// Forgets everything given and received.
        /// </summary>
        public static void Reset()
        {
            Databases.Clear();
            Protocols.Clear();
            Trees.Clear();
            LayoutRows.Clear();
            DeliveredProcedures.Clear();
            lock (Requests)
            {
                Requests.Clear();
            }
        }

        internal static ActionResponse Record(string method, params object[] arguments)
        {
            var request = new ServerRequest { Method = method, Arguments = arguments };
            lock (Requests)
            {
                Requests.Add(request);
            }
            return new ActionResponse { Message = request.ToString() };
        }

        public static DataDictionary GetDataDictionary(string databaseName)
        {
            DataDictionary dd;
            return databaseName != null && Databases.TryGetValue(databaseName, out dd) ? dd : null;
        }

        public static LicenseType GetLicenseType()
        {
            return LicenseType.None;
        }

        static string DatabaseFolder(string databaseName)
        {
            return BoardCapsuleManager.BoardCapsuleManager.DATABASE_DIR + databaseName + ".hbmp";
        }

        public static string LoadDatabaseProcedure(string databaseName, string procedureFile)
        {
            Record("LoadDatabaseProcedure", databaseName, procedureFile);
            return File.ReadAllText(Path.Combine(DatabaseFolder(databaseName), procedureFile));
        }

        /// <summary>
        /// The database's procedures, each as "file name#!!#description".
        /// </summary>
        public static List<string> GetDatabaseProcedures(string databaseName)
        {
            Record("GetDatabaseProcedures", databaseName);
            string folder = Path.Combine(DatabaseFolder(databaseName), "Procedures");
            return Directory.GetFiles(folder, "*.bpr")
                .Select(f => Path.GetFileNameWithoutExtension(f) + "#!!#" + (string)XElement.Load(f).Attribute("Description"))
                .ToList();
        }

        /// <summary>
        /// A procedure file of a capsule, which is a zip under the capsules folder.
        /// </summary>
        public static string LoadCapsuleProcedure(string capsulePath, string procedureFile)
        {
            Record("LoadCapsuleProcedure", capsulePath, procedureFile);
            using (ZipFile zip = ZipFile.Read(BoardCapsuleManager.BoardCapsuleManager.CAPSULE_DIR + capsulePath))
            {
                ZipEntry entry = zip[procedureFile];
                if (entry == null)
                {
                    throw new FileNotFoundException(procedureFile);
                }
                using (var reader = new StreamReader(entry.OpenReader()))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public static SelectResponse ExecuteSelection(ClientFilters filters, string databaseName, string userName)
        {
            return SelectResponse(Record("ExecuteSelection", databaseName, userName), filters, databaseName);
        }

        /// <summary>
        /// The selection as the client sent it and as resolved: the selected elements of each
        /// selected entity of the database.
        /// </summary>
        internal static SelectResponse SelectResponse(ActionResponse response, ClientFilters filters, string databaseName)
        {
            var serverFilters = new ServerFilters();
            List<UserSelection> selections;
            if (filters.Selections.TryGetValue(databaseName, out selections) && selections != null)
            {
                serverFilters.Selected[databaseName] = selections.ToDictionary(s => s.EntityIdx, s => s.ElementsList.Select(e => e.ElementIdx).ToList());
            }
            return new SelectResponse { Message = response.Message, ClientFilters = Cloner.Clone(filters), ServerFilters = serverFilters };
        }

        public static ODBCDataReadProtocol DataReader_GetODBCProtocol(string databaseName, int protocolIdx)
        {
            Record("DataReader_GetODBCProtocol", databaseName, protocolIdx);
            return Protocols[databaseName].OfType<ODBCDataReadProtocol>().First(p => p.Idx == protocolIdx);
        }

        public static AsciiDataReadProtocol DataReader_GetAsciiProtocol(string databaseName, int protocolIdx)
        {
            Record("DataReader_GetAsciiProtocol", databaseName, protocolIdx);
            return Protocols[databaseName].OfType<AsciiDataReadProtocol>().First(p => p.Idx == protocolIdx);
        }

        public static ActionResponse ExecuteValetProcedure(string databaseName, string fileToLoad, string protocol, bool cubeReplace, string encoding)
        {
            return Record("ExecuteValetProcedure", databaseName, fileToLoad, protocol, cubeReplace, encoding);
        }

        public static ActionResponse SaveDataEntry(string screenName, Guid container)
        {
            return Record("SaveDataEntry", screenName, container);
        }

        public static ActionResponse AllocateBasedOnPattern(string screenName, Guid container)
        {
            return Record("AllocateBasedOnPattern", screenName, container);
        }

        /// <summary>
        /// Hands a procedure to the client of another user.
        /// </summary>
        public static void SendProcedureToUser(string user, Procedure procedure)
        {
            Record("SendProcedureToUser", user, procedure.Description);
            if (!DeliveredProcedures.ContainsKey(user))
            {
                DeliveredProcedures[user] = new List<Procedure>();
            }
            DeliveredProcedures[user].Add(procedure);
        }

        /// <summary>
        /// The database's rows within the context's selection, with the layout's entities and the
        /// amounts of its blocks' cubes.
        /// </summary>
        public static List<LayoutRow> ExecuteLayout(ProcedureContext context, string databaseName, CoreLayout layout)
        {
            Record("ExecuteLayout", databaseName, layout.Entities, layout.Blocks.Values.Select(b => b.CubeName));
            List<UserSelection> selections;
            context.Filters.Selections.TryGetValue(databaseName, out selections);
            return LayoutRows[databaseName]
                .Where(r => (selections ?? new List<UserSelection>()).All(s => !r.Elements.ContainsKey(s.EntityIdx) || s.ElementsList.Any(e => e.ElementIdx == r.Elements[s.EntityIdx])))
                .Select(r => new LayoutRow
                {
                    Elements = layout.Entities.ToDictionary(e => e, e => r.Elements[e]),
                    Amounts = layout.Blocks.Values.ToDictionary(b => b.CubeName, b => r.Amounts[b.CubeName])
                })
                .ToList();
        }
    }
}
