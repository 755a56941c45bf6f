/*
 * Defines an abstract base for entity extraction plus one concrete step that extracts an entity
 * through BoardServerProcedureInterface.ExtractEntity. The base holds the entity parameter and the
 * tab-delimited flag. It also builds Detail and refreshes the entity's extended name, looked up by
 * entity index. The concrete step derives a default output file name from the entity. It requires
 * a non-empty output file, expanding it against the context before the server call.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Action;
using Procedures.Interfaces;


namespace Procedures.Action
{
    [Serializable]
    public abstract class AbstractExtractEntityAction : AbstractExtractAction
	{
        protected EntityParameter _entity;
		bool _tabDelimited;

		public bool TabDelimited
		{
			get { return _tabDelimited; }
			set 
			{
				_tabDelimited = value;
				NotifyPropertyChanged("TabDelimited");
			}
		}
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore, SkipChangeTracking]  
        public override string Detail
        {
            get 
			{
				if(_entity != null)
				{
					if(!string.IsNullOrEmpty(OutputFile))
					{
						// The entity text is followed by " to " and the output file name; with no
						// file, only the entity text is shown.
						return _entity + " to " + OutputFile;
					}
					else
					{
						return _entity.ToString();
					}
				}

				return string.Empty;
			}

            set { }
        }

		public override string RefreshActionDetail(Procedure procedure, DataDictionary dd)
		{
			if((dd == null) || (_entity == null))
			{
				return string.Empty;
			}

			// Found by index, so a renamed entity picks up its new extended name. An entity that
			// is not found keeps its old one.
			Entity entityNow = dd.GetEntity(_entity.EntityIdx);

			if(entityNow != null)
			{
				_entity.EntityExtended = entityNow.Extended;				
			}

			return Detail;
		}
	}

	[Serializable]
	public class ExtractEntityAction : AbstractExtractEntityAction
	{
        public override string Name
        {
            get { return "Extract entity"; }
        }

        public ExtractEntityAction()
        { }

        public ExtractEntityAction(Entity entity)
        {
            Entity = new EntityParameter(entity);
        }

        public EntityParameter Entity
        {
            get
            {
                return _entity;
            }

            set
            {
                if (value != null)
				{
					// The first entity names the file only if no file is set yet. Replacing an
					// existing entity always overwrites the file name, e.g. "Entity Customer.txt".
					// A null value leaves OutputFile untouched.
					if((string.IsNullOrEmpty(OutputFile)) || _entity != null)
					{ 
						OutputFile = "Entity " + value.EntityExtended + ".txt";
					}
				}
				_entity = value;
				
				NotifyPropertyChanged("Entity");
            }
        }

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{ 
			ProcedureActionResponse response = new ProcedureActionResponse();

			response.NextAction = context.Procedure.NextAction(this);


			// Checked before any server call, so an action without a file fails immediately.
			if(string.IsNullOrEmpty(OutputFile))
			{
				throw new BoardServerException(Localize.Me("Output filename cannot be empty."));

			}
			
			string outputFile = OutputFile;

			if(!string.IsNullOrEmpty(outputFile))
			{
				outputFile = Utils.ParseFilePath(outputFile, context);
			}

			// Entity must be set, since a null Entity fails when EntityIdx is read.
			response.ServerResponse = BoardServerProcedureInterface.ExtractEntity(context, context.Filters, DatabaseName, context.Procedure.Description, context.User, Entity.EntityIdx, outputFile, TabDelimited);

			return response;
		}
	}
}
