/*
 * Procedure steps that remove a dimension from the current selection. AbstractResetAction holds
 * the target entity, runs on both client and server, and shows the entity as its detail,
 * refreshing the entity's extended flag from the data dictionary on request. ResetEntityAction
 * drops the selection and page filters of DatabaseName on that entity. ResetTreeAction also drops
 * filters on each entity the server lists for the same tree. Both then call the server selection
 * with an administrator flag that the two subclasses keep in one shared field.
 */
using System;
using System.ComponentModel;
using Procedures;
using Procedures.Interfaces;
using BoardBaseClasses;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities.Globalization;
using System.Xml.Serialization;
using BoardUtilities;

namespace Procedures.Action {
	[Serializable]
	public abstract class AbstractResetAction : AbstractAction {
		EntityParameter _entity;
		/// <summary>
		/// Both subclasses share this field, each exposing it under its own property name.
		/// </summary>
		protected bool _runResetAsAdministrator;

		public EntityParameter Entity {
			get {
				return _entity;
			}
			set {
				_entity = value;
				NotifyPropertyChanged("Entity");
			}
		}

		public override ProcedureExecutionSide GetProcedureExecutionSide() {
			return ProcedureExecutionSide.ClientAndServerBothSide;
		}

		[XmlIgnore]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[SkipChangeTracking]
		public override string Detail {
			get {
				return Entity == null ? string.Empty : Entity.ToString();
			}
			// Detail is always derived from Entity, so assigned values are ignored.
			set { }
		}

		public override string RefreshActionDetail(Procedure procedure, DataDictionary dd) {
			
			// Without a data dictionary or an entity there is nothing to look up, and the detail
			// is empty.
			if (dd == null || Entity == null)
				return string.Empty;
			
			var entity = dd.GetEntity(Entity.EntityIdx);

			// If the dictionary has no entity at that index, the stored entity keeps its current
			// extended flag and its detail text is still returned.
			if (entity != null) {
				Entity.EntityExtended = entity.Extended;
			}
			
			return Detail;
		}

	}

	[Serializable]
	public class ResetEntityAction : AbstractResetAction {

		public override string Name {
			get {
				return Localize.Me("Remove selection");
			}
		}

		public bool RunResetAsAdministrator {
			get {
				return _runResetAsAdministrator;
			}
			set {
				_runResetAsAdministrator = value;
				NotifyPropertyChanged("RunResetAsAdministrator");
			}
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {
			// Selections and pages are dictionaries keyed by database name. A missing key or a
			// null list is skipped; otherwise every entry on this entity is removed.
			if (context.Filters.Selections.ContainsKey(DatabaseName) && context.Filters.Selections[DatabaseName] != null)
				context.Filters.Selections[DatabaseName]
				.RemoveAll(x => x.EntityIdx == this.Entity.EntityIdx);
			if (context.Filters.Pages.ContainsKey(DatabaseName) && context.Filters.Pages[DatabaseName] != null)
				context.Filters.Pages[DatabaseName]
				.RemoveAll(x => x.EntityIdx == this.Entity.EntityIdx);

			var res = new ProcedureActionResponse {
				NextAction = context.Procedure.NextAction(this)
			};

			// The server call receives the context after the filters were trimmed above.
			res.ServerResponse = BoardServerProcedureInterface.Selection(context, DatabaseName, context.Procedure.Description, context.User, RunResetAsAdministrator);
			
			return res;
		}
	}

	[Serializable]
	public class ResetTreeAction : AbstractResetAction {

		public override string Name {
			get {
				return Localize.Me("Remove tree");
			}
		}

		public bool RunResetTreeAsAdministrator {
			get {
				return _runResetAsAdministrator;
			}
			set {
				_runResetAsAdministrator = value;
				NotifyPropertyChanged("RunResetTreeAsAdministrator");
			}
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {

			if (context.Filters.Selections.ContainsKey(DatabaseName) && context.Filters.Selections[DatabaseName] != null)
				context.Filters.Selections[DatabaseName]
				.RemoveAll(x => x.EntityIdx == this.Entity.EntityIdx);
			if (context.Filters.Pages.ContainsKey(DatabaseName) && context.Filters.Pages[DatabaseName] != null)
				context.Filters.Pages[DatabaseName]
				.RemoveAll(x => x.EntityIdx == this.Entity.EntityIdx);


			// The server returns the indices of the entities in the same tree as Entity. Filters
			// on each of them are removed the same way as for Entity itself.
			var entList = BoardServerProcedureInterface.GetEntitiesByTree(context, DatabaseName, context.User, context.Procedure.Description, Entity.EntityIdx);
			foreach (var entItem in entList) {
				if (context.Filters.Selections.ContainsKey(DatabaseName) && context.Filters.Selections[DatabaseName] != null)
					context.Filters.Selections[DatabaseName].RemoveAll(x => x.EntityIdx == entItem);
				if (context.Filters.Pages.ContainsKey(DatabaseName) && context.Filters.Pages[DatabaseName] != null)
					context.Filters.Pages[DatabaseName].RemoveAll(x => x.EntityIdx == entItem);
			}
			

			var res = new ProcedureActionResponse {
				NextAction = context.Procedure.NextAction(this)
			};

			res.ServerResponse = BoardServerProcedureInterface.Selection(context, DatabaseName, context.Procedure.Description, context.User, RunResetTreeAsAdministrator);

			return res;
		}
	}


}
