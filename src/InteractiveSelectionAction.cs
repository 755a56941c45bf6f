/*
 * Lets a user pick members during a procedure and then applies that selection on the server.
 * InteractiveStep first checks the entity setting, then opens the selection window through a
 * workspace command. PostInteractiveStep leaves the procedure if the user cancelled. Otherwise it
 * asks the server to run Selection for the database and returns that response along with the next
 * action. UseSelectedEntity and Entity drive both the check before the window and the Detail text
 * shown for the step.
 */
using BoardBaseClasses;
using BoardClientLibrary;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities.Globalization;
using Procedures.Interfaces;
using System;
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;

namespace Procedures.Action
{
    [Serializable]
    public class InteractiveSelectionAction : AbstractInteractiveAction
    {
        /// <summary>
        /// Entity chosen when UseSelectedEntity is on; RefreshActionDetail keeps its Extended flag
        /// in step with the data dictionary.
        /// </summary>
        private EntityParameter m_Entity;

        private bool m_UseSelectedEntity;

        public bool UseSelectedEntity
        {
            get
            {
                return m_UseSelectedEntity;
            }
            set
            {
                m_UseSelectedEntity = value;
                // Turning the option off also drops the chosen entity, so no entity stays stored
                // once the option that uses it is off.
                if (!value)
                {
                    Entity = null;
                }
                NotifyPropertyChanged("UseSelectedEntity");
            }
        }

        public EntityParameter Entity
        {
            get
            {
                return m_Entity;
            }
            set
            {
                m_Entity = value;
                NotifyPropertyChanged("Entity");
            }                
        }

        /// <summary>
        ///  Non più' usato. Teniamo solo per compatibilità.
        /// </summary>
        [Obsolete("Non piu' usato", true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        private ClientFilters Filters
        {
            get 
            {
                return null;
            }
            set 
            {
                NotifyPropertyChanged("Filters");
            }
        }

        [XmlIgnore]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Detail
        {
            get
            {
                // Examples: option on with an entity gives "Select members from " followed by the
                // entity's string form. Option on with no entity gives the error text. Option off
                // gives an empty string.
                if (UseSelectedEntity)
                {
                    if (Entity != null)
                    {
                        return "Select members from " + Entity;
                    }
                    else
                    {
                        return "Error: no entity selected";
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
            // The assigned value is discarded; the setter only raises a change notice so views
            // read the computed text again.
            set
            {
                NotifyPropertyChanged("Detail");
            }
        }

        public override string RefreshActionDetail(Procedure procedure, DataDictionary dd)
        {
            // With no dictionary or no stored entity, the result is empty and Detail is not
            // consulted.
            if (dd == null || m_Entity == null)
            {
                return string.Empty;
            }
            Entity entity = dd.GetEntity(m_Entity.EntityIdx);
            if (entity != null)
            {
                // Copies the Extended flag from the dictionary's entity into the stored parameter.
                // If the index is not found in the dictionary, the old flag stays.
                m_Entity.EntityExtended = entity.Extended;
            }
            return Detail;
        }

        public override string Name
        {
            get
            {
                return "Interactive selection";
            }
        }

        protected override void InteractiveStep(ProcedureContext context)
        {
            if (UseSelectedEntity)
            {
                // An EntityIdx of 0 counts as no entity. The step records a failure message and
                // returns without opening the window.
                if (Entity == null || Entity.EntityIdx == 0)
                {
                    StepFailedMessage = Localize.Me("No entity selected with the 'Use selected entity' checkbox.");
                    return;
                }
            }

            // The window gets the context and this action, so it can read the entity settings and
            // record cancellation on the context.
            ProcedureCommandsArgs pca = new ProcedureCommandsArgs() { Context = context, CurrentAction = this };
            WorkspaceCommands.OpenSelectWindowForProcedures.Execute(pca, BoardContext.Current.MainWindow);
        }

        protected override ProcedureActionResponse PostInteractiveStep(ProcedureContext context)
        {
            // On cancellation the procedure is exited and no server selection call is made.
            if (context.OperationCancelled)
            {
                return ExitProcedure(context);
            }

            // The server Selection call runs here, after the window has closed, with false as its
            // last argument. Its result becomes the response's ServerResponse.
            ProcedureActionResponse response = new ProcedureActionResponse()
            {
                NextAction = context.Procedure.NextAction(this),
                ServerResponse = BoardServerProcedureInterface.Selection(context,                                        
                                                                         DatabaseName,
                                                                         context.Procedure.Description,
                                                                         context.User,
                                                                         false)
            };
            return response;
        }        
    }
}
