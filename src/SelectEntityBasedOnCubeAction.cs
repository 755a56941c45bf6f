/*
 * Defines a procedure step that asks the server to select an entity based on a cube, optionally as
 * administrator and with a keep-mode flag. Each settable property raises a change notification
 * under its own name. RefreshActionDetail looks up current extended names for the cube and entity
 * in a data dictionary, then builds the Detail text from them. Execute passes the stored entity
 * index, cube name and flags to the server and returns the response with the procedure's next
 * action.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using BoardClientLibrary;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Interfaces;

namespace Procedures.Action
{
    /// <summary>
    /// Class that represents an action to open the select window (server side) 
    /// </summary>
    [Serializable]
    public class SelectEntityBasedOnCubeAction : AbstractAction
    {

        /// <summary>
        /// Detail, RefreshActionDetail and Execute all read these two parameters; Execute reads
        /// Entity.EntityIdx and Cube.CubeName directly, so both must be set before it runs.
        /// </summary>
        private EntityParameter _entity;
        private CubeParameter _cube;
        private bool _keepMode;
        private bool m_RunAsAdministrator;
        /// <summary>
        /// Name of element shown in procedures view
        /// </summary>
        public override string Name
        {
            get { return Localize.Me("Select entity based on cube"); }
        }

        /// <summary>
        /// Parameter entity
        /// </summary>
        public EntityParameter Entity
        {
            get { return _entity; }
            set
            {
                _entity = value;
                NotifyPropertyChanged("Entity");
            }
        }

        /// <summary>
        /// Gets or sets the keep mode
        /// </summary>
        public bool KeepMode
        {
            get{return _keepMode;}
            set
            {
                _keepMode = value;
                this.NotifyPropertyChanged("KeepMode");
            }
        }
        /// <summary>
        /// Parameter cube
        /// </summary>
        public CubeParameter Cube
        {
            get 
            { 
                return _cube; 
            }
            set
            {
                _cube = value;
                NotifyPropertyChanged("Cube");
            }
        }


        /// <summary>
        /// Detail action
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [XmlIgnore]
        public override string Detail
        {
            get
            {
                // Detail stays empty until both parameters are assigned.
                if (Entity!=null && Cube!=null)
                {
                    // The extended names shown here are the ones RefreshActionDetail last copied
                    // in from the data dictionary.
                    string detail = string.Format(Localize.Me("Select {0} based on {1}"), Entity.EntityExtended, Cube.CubeExtended);

                    if (RunSelectAsAdministrator)
                    {
                        detail += " " + Localize.Me("(Run as Administrator)");
                    }

                    return detail;
                }

                return string.Empty;
                }
            // The assigned value is ignored; setting Detail only raises a notification so bound
            // views read the getter again.
            set { NotifyPropertyChanged("Detail"); }
        }

        /// <summary>
        /// Get Detail
        /// </summary>
        /// <param name="procedure"></param>
        /// <param name="dd"></param>
        /// <returns></returns>
        public override string RefreshActionDetail(Procedure procedure, DataDictionary dd)
        {
            // Returns an empty string without touching the parameters when there is no dictionary
            // or either parameter is missing.
            if (dd == null || _cube == null || _entity == null)
                return String.Empty;

            // The cube is found by name and the entity by index; if a lookup finds nothing, the
            // previously stored extended text is kept.
            Cube cube = dd.GetCube(_cube.CubeName);
            if (cube != null)
                _cube.CubeExtended = cube.Extended;
            Entity entity = dd.GetEntity(_entity.EntityIdx);
            if (entity != null)
                _entity.EntityExtended = entity.Extended;

            return Detail;
        }

        /// <summary>
        /// Gets or sets run as administrator
        /// </summary>
        public bool RunSelectAsAdministrator
        {
            get { return m_RunAsAdministrator; }
            set
            {
                m_RunAsAdministrator = value;
                NotifyPropertyChanged("RunSelectAsAdministrator");
            }
        }


        /// <summary>
        /// Method to launch the action
        /// </summary>
        /// <returns>Objet Response</returns>
        public override ProcedureActionResponse Execute(ProcedureContext context)
        {
            try
            {
                // KeepMode and the administrator flag go to the server unchanged; the next action
                // is taken from the procedure relative to this step.
                return new ProcedureActionResponse
                {
                    ServerResponse = BoardServerProcedureInterface.SelectBasedOnCube(context, DatabaseName, context.Procedure.Description, context.User, Entity.EntityIdx, Cube.CubeName, RunSelectAsAdministrator, KeepMode),
                    NextAction = context.Procedure.NextAction(this)
                };
            }
            catch (Exception)
            {
                // Any exception from the call, including one caused by an unset Entity or Cube, is
                // replaced by this localized message, and the original exception is not passed on.
                throw new BoardSharedStructures.BoardServerException(Localize.Me("This step returned an empty or invalid selection."));
            }
        }
    }
}
