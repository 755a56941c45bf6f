// Stand-in for the procedure requests of the database server (see BoardServerInterface.cs): each
// call is recorded with its arguments and answered from them.
using System;
using System.Collections.Generic;
using System.Linq;
using BoardSharedStructures;
using BoardSharedStructures.FastTrack;
using Procedures;
using static BoardServerInterface.BoardServerInterface;

namespace BoardServerInterface
{
    public static class BoardServerProcedureInterface
    {
        public static SelectResponse Selection(ProcedureContext context, string databaseName, string procedureDescription, string user, bool runAsAdministrator)
        {
            return SelectResponse(Record("Selection", databaseName, procedureDescription, user, runAsAdministrator), context.Filters, databaseName);
        }

        /// <summary>
        /// Selects the entity's elements that hold data in the cube; fails for an unknown
        /// database, entity or cube.
        /// </summary>
        public static SelectResponse SelectBasedOnCube(ProcedureContext context, string databaseName, string procedureDescription, string user, int entityIdx, string cubeName, bool runAsAdministrator, bool keepMode)
        {
            ActionResponse response = Record("SelectBasedOnCube", databaseName, procedureDescription, user, entityIdx, cubeName, runAsAdministrator, keepMode);
            DataDictionary dd = GetDataDictionary(databaseName);
            if (dd == null || dd.GetEntity(entityIdx) == null || dd.GetCube(cubeName) == null)
            {
                throw new BoardServerException("Unknown database, entity or cube.");
            }
            var selection = new UserSelection(entityIdx, keepMode ? UserSelectionMode.Refine : UserSelectionMode.Select);
            List<LayoutRow> rows;
            LayoutRows.TryGetValue(databaseName, out rows);
            selection.ElementsList.AddRange((rows ?? new List<LayoutRow>())
                .Where(r => r.Elements.ContainsKey(entityIdx) && r.Amounts.ContainsKey(cubeName) && r.Amounts[cubeName] != 0)
                .Select(r => r.Elements[entityIdx]).Distinct().OrderBy(e => e).Select(e => new UserSelectionElement(e)));
            var update = new ClientFilters();
            update.Selections[databaseName] = new List<UserSelection> { selection };
            ClientFilters.MergeFilters(context.Filters, update, databaseName);
            return SelectResponse(response, context.Filters, databaseName);
        }

        /// <summary>
        /// The other entities of the trees that hold the entity.
        /// </summary>
        public static List<int> GetEntitiesByTree(ProcedureContext context, string databaseName, string user, string procedureDescription, int entityIdx)
        {
            Record("GetEntitiesByTree", databaseName, user, procedureDescription, entityIdx);
            List<List<int>> trees;
            Trees.TryGetValue(databaseName, out trees);
            return (trees ?? new List<List<int>>()).Where(t => t.Contains(entityIdx)).SelectMany(t => t).Where(e => e != entityIdx).ToList();
        }

        public static ActionResponse ClearCubes(ProcedureContext context, ClientFilters filters, string databaseName, string procedureDescription, string user, List<string> cubes, bool useFiltersOnClear)
        {
            return Record("ClearCubes", databaseName, procedureDescription, user, cubes, useFiltersOnClear);
        }

        public static ActionResponse ClearCube(ProcedureContext context, ClientFilters filters, string databaseName, string procedureDescription, string user, string cubeName, bool useFiltersOnClear)
        {
            return Record("ClearCube", databaseName, procedureDescription, user, cubeName, useFiltersOnClear);
        }

        public static ActionResponse ClearEntity(ProcedureContext context, string databaseName, string procedureDescription, string user, int entityIdx)
        {
            return Record("ClearEntity", databaseName, procedureDescription, user, entityIdx);
        }

        public static ActionResponse DataRead(ProcedureContext context, ClientFilters filters, string databaseName, string procedureDescription, string user, int protocolIdx, DataReadProtocolType protocolType, string path, bool onErrorStop, bool logFileDo, bool useFiltersOnDataRead)
        {
            return Record("DataRead", databaseName, procedureDescription, user, protocolIdx, protocolType, path, onErrorStop, logFileDo, useFiltersOnDataRead);
        }

        public static ActionResponse Mdx(ProcedureContext context, string databaseName, string procedureDescription, string user, string cubeName, string connectionName, bool entitiesDefsMerge, bool entitiesMembersMerge, bool cubesDefsMerge, List<string> forcedBaseEntities, int membersCutoff, Dictionary<string, List<string>> includedEntities, List<string> forcedMeasures, bool isBW, bool useMembersCount, bool joinHierarchies, short codeDescWidth, bool rollUpHierarchies, short codeDescIncrement, bool checkHierarchiesConsistency, short membersToSample)
        {
            return Record("Mdx", databaseName, procedureDescription, user, cubeName, connectionName, entitiesDefsMerge, entitiesMembersMerge, cubesDefsMerge, forcedBaseEntities, membersCutoff, includedEntities, forcedMeasures, isBW, useMembersCount, joinHierarchies, codeDescWidth, rollUpHierarchies, codeDescIncrement, checkHierarchiesConsistency, membersToSample);
        }

        public static ActionResponse ExtractCube(ProcedureContext context, ClientFilters filters, string databaseName, string procedureDescription, string user, string cubeName, short version, string outputFile, bool floatingPoint, bool tabDelimited)
        {
            return Record("ExtractCube", databaseName, procedureDescription, user, cubeName, version, outputFile, floatingPoint, tabDelimited);
        }

        public static ActionResponse ExtractAllCubes(ProcedureContext context, string databaseName, string procedureDescription, string user, string outputFile, bool floatingPoint, bool allVersions)
        {
            return Record("ExtractAllCubes", databaseName, procedureDescription, user, outputFile, floatingPoint, allVersions);
        }

        public static ActionResponse ExtractEntity(ProcedureContext context, ClientFilters filters, string databaseName, string procedureDescription, string user, int entityIdx, string outputFile, bool tabDelimited)
        {
            return Record("ExtractEntity", databaseName, procedureDescription, user, entityIdx, outputFile, tabDelimited);
        }

        public static ActionResponse AlignCube(ProcedureContext context, string databaseName, string procedureDescription, string user, string cubeName, short version, ClientFilters filters, RamBoosterLevel ramBoost, bool useFiltersOnAlign)
        {
            return Record("AlignCube", databaseName, procedureDescription, user, cubeName, version, ramBoost, useFiltersOnAlign);
        }

        /// <summary>
        /// Records the algorithms the layout's blocks hold at the time of the call.
        /// </summary>
        public static ActionResponse DataFlow(ProcedureContext context, string databaseName, CoreLayout layout, bool loopOverAllMembers, bool tryForceHBMPMode, bool backCompatible)
        {
            return Record("DataFlow", databaseName, layout.Blocks.Where(b => b.Value.Algorithm != null).ToDictionary(b => b.Key, b => b.Value.Algorithm), loopOverAllMembers, tryForceHBMPMode, backCompatible);
        }

        public static ActionResponse CreateDataMart(ProcedureContext context, string procedureDescription, string user, string databaseName, bool replaceDb, int entityIdx, short yearFrom, short yearTo, string dataMartName, string dataMartPath, List<string> users, bool useDataMartFolders)
        {
            return Record("CreateDataMart", procedureDescription, user, databaseName, replaceDb, entityIdx, yearFrom, yearTo, dataMartName, dataMartPath, users, useDataMartFolders);
        }

        public static ActionResponse ExclusiveLock(string databaseName, bool exclusiveLock, ProcedureContext context, string user, string procedureDescription)
        {
            return Record("ExclusiveLock", databaseName, exclusiveLock, user, procedureDescription);
        }

        public static ActionResponse CrawlerScan(ProcedureContext context, string databaseName, string procedureDescription, string user, bool waitForJoin)
        {
            return Record("CrawlerScan", databaseName, procedureDescription, user, waitForJoin);
        }

        public static ActionResponse RunFastTrack(ProcedureContext context, string procedureDescription, string user, string databaseName, FastTrackConfiguration configuration, string fileName)
        {
            return Record("RunFastTrack", procedureDescription, user, databaseName, configuration != null, fileName);
        }

        public static ActionResponse SaveDatabaseToDisk(ProcedureContext context, string procedureDescription, string user, string databaseName, bool allDatabases)
        {
            return Record("SaveDatabaseToDisk", procedureDescription, user, databaseName, allDatabases);
        }

        public static ActionResponse ReloadAllCubes(string databaseName, string procedureDescription, string user, bool clearBeforeLoad, bool deleteAsciiFiles, string inputPath)
        {
            return Record("ReloadAllCubes", databaseName, procedureDescription, user, clearBeforeLoad, deleteAsciiFiles, inputPath);
        }

        public static ActionResponse ReloadAllTrees(string databaseName, string procedureDescription, string user, bool clearBeforeLoad, bool deleteAsciiFiles, string inputPath)
        {
            return Record("ReloadAllTrees", databaseName, procedureDescription, user, clearBeforeLoad, deleteAsciiFiles, inputPath);
        }

        public static ActionResponse DBVerify(ProcedureContext context, string databaseName, string procedureDescription, string user, bool optimize)
        {
            return Record("DBVerify", databaseName, procedureDescription, user, optimize);
        }

        public static ActionResponse BeamPredictive(ProcedureContext context, string databaseName, string procedureDescription, string user, BeamScenarioModel scenario, bool isForecastOnly, bool useScenarioSelect)
        {
            return Record("BeamPredictive", databaseName, procedureDescription, user, scenario != null, isForecastOnly, useScenarioSelect);
        }

        public static ActionResponse BeamClustering(ProcedureContext context, string databaseName, string procedureDescription, string user, BeamClusteringModel clustering, bool useClusteringSelect)
        {
            return Record("BeamClustering", databaseName, procedureDescription, user, clustering != null, useClusteringSelect);
        }

        public static ActionResponse BackupDatabase(ProcedureContext context, string databaseName, string procedureDescription, string user)
        {
            return Record("BackupDatabase", databaseName, procedureDescription, user);
        }

        public static ActionResponse RestoreDatabase(ProcedureContext context, string databaseName, string procedureDescription, string user)
        {
            return Record("RestoreDatabase", databaseName, procedureDescription, user);
        }
    }

    /// <summary>
    /// The server's services.
    /// </summary>
    public static class ServiceLocator
    {
        public static BoardServerService BoardServerService { get; } = new BoardServerService();
    }

    public class BoardServerService
    {
        public ActionResponse ClearVariance(string databaseName, string cubeName, VarianceModeEnum varianceMode)
        {
            return Record("ClearVariance", databaseName, cubeName, varianceMode);
        }
    }
}
