using System.Collections.Generic;
using System.IO;
using System.Linq;
using BoardBaseClasses;
using BoardClientLibrary;
using BoardUtilities.Globalization;

namespace Procedures
{
    public static class Utils
    {
        /// <summary>
        /// The path with the context's values put in place of their markers.
        /// </summary>
        public static string ParseFilePath(string path, ProcedureContext context)
        {
            return BoardClientUtils.ParseSubtitutionString(path, null, databaseName: context.Procedure.DefaultDatabase, filters: context.Filters, serverFilters: null, userName: context.User, localizer: Localize.Localizer, capsuleFunction: Localize.CapsuleWithCheckDesignMode);
        }

        public static string ReplaceInvalidFileNameChars(string fileName)
        {
            return new string(fileName.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// The children and, within each container among them, its own children, at any depth.
        /// </summary>
        public static IEnumerable<object> GetAllContainers(IEnumerable<object> children)
        {
            foreach (object child in children)
            {
                yield return child;
                IATOContainer container = child as IATOContainer;
                if (container != null)
                {
                    foreach (object inner in GetAllContainers(container.Children))
                    {
                        yield return inner;
                    }
                }
            }
        }
    }
}
