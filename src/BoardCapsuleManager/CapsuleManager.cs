using System;
using System.IO;
using BoardClientLibrary;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;

namespace BoardCapsuleManager
{
    public static class CapsuleManager
    {
        /// <summary>
        /// The procedure that cp refers to, with its file text: from its database for a database
        /// procedure, else from the capsule. Null when its file cannot be read.
        /// </summary>
        public static TypedPair<Procedure, String> LoadProcedure(Capsule cps, CoreProcedure cp)
        {
            string file = "Procedures/" + BoardClientUtils.GetProcedureFileNameLight(cp) + ".bpr";
            string xml;
            try
            {
                xml = cp.ProcedureType == ProcedureType.Database
                    ? BoardServerInterface.BoardServerInterface.LoadDatabaseProcedure(cp.DefaultDatabase, file)
                    : BoardServerInterface.BoardServerInterface.LoadCapsuleProcedure(cps.Path, file);
            }
            catch (IOException)
            {
                return null;
            }
            Procedure procedure = SerializationHelper.DeserializeProcedureFromString(xml);
            CheckDatabaseProcedure(cps, cp, procedure);
            return new TypedPair<Procedure, String>(procedure, xml);
        }

        /// <summary>
        /// Fails unless the loaded procedure is the one referenced.
        /// </summary>
        public static void CheckDatabaseProcedure(Capsule cps, CoreProcedure reference, Procedure loaded)
        {
            if (loaded == null || loaded.Name != reference.Name)
            {
                throw new BoardServerException(string.Format(Localize.Me("The procedure loaded from '{0}' is not '{1}'."), cps != null ? cps.Path : reference.DefaultDatabase, reference.Description));
            }
        }
    }
}
