/*
 * Server-side step that asks the board server to build a data mart and returns the server's reply
 * with the next action. The action is set up in one of three exclusive ways: by entity, by a list
 * of users, or by a data mart name. Setting any of them to a non-empty value clears the other two
 * through their setters, and IsNormal, IsEntity and IsUsers report which one is active. The
 * context is saved after execution, and the user list is persisted through the UsersToSerialize
 * array.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Interfaces;

namespace Procedures.Action {
	[Serializable]
	public class CreateDataMartAction : AbstractAction {
		private bool m_ReplaceDB;
		private EntityParameter m_entity;
		private short m_YearFrom;
		private short m_YearTo;
		private string m_DataMartName;
		private string m_DataMartPath;
		private bool m_UseDataMartPath;
		private bool m_UseDataMartFolders;
		private List<string> m_Users;

		public override string Name {
			get { return Localize.Me("Create DataMart"); }
		}

		public bool ReplaceDb {
			get { return m_ReplaceDB; }
			set {
				m_ReplaceDB = value;
				NotifyPropertyChanged("ReplaceDb");
			}
		}

		public EntityParameter Entity {
			get { return m_entity; }
			// Assigning a non-null entity clears Users and DataMartName. Those setters then
			// receive null and clear nothing further, so the setters do not loop. Assigning null
			// leaves the other settings as they are.
			set {
				m_entity = value;
				if (value != null) {
					Users = null;
					DataMartName = null;
				}
				NotifyPropertyChanged("Entity");
			}
		}

		public sealed override ProcedureExecutionSide GetProcedureExecutionSide() {
			return ProcedureExecutionSide.Server;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool SaveContextAfterExecution {
			get { return true; }
		}

		public short YearTo {
			get { return m_YearTo; }
			set {
				m_YearTo = value;
				NotifyPropertyChanged("YearTo");
			}
		}

		public short YearFrom {
			get { return m_YearFrom; }
			set {
				m_YearFrom = value;
				NotifyPropertyChanged("YearFrom");
			}
		}

		public string DataMartName {
			get { return m_DataMartName; }
			// A non-empty name clears Users and Entity. Null or an empty string clears nothing,
			// which also keeps the Entity and Users setters from calling back into this one.
			set {
				m_DataMartName = value;
				if (!string.IsNullOrEmpty(value)) {
					Users = null;
					Entity = null;
				}
				NotifyPropertyChanged("DataMartName");
			}
		}

		public string DataMartPath {
			get { return m_DataMartPath; }
			set {
				m_DataMartPath = value;
				NotifyPropertyChanged("DataMartPath");
			}
		}

		public bool UseDataMartFolders {
			get { return m_UseDataMartFolders; }
			set {
				m_UseDataMartFolders = value;
				NotifyPropertyChanged("UseDataMartFolders");
			}
		}

		public bool UseDataMartPath {
			get { return m_UseDataMartPath; }
			set {
				m_UseDataMartPath = value;
				NotifyPropertyChanged("UseDataMartPath");
			}
		}

		/// <summary>
		/// Normal means no entity and an empty user list; a data mart name may or may not be set.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsNormal {
			get { return !IsEntity && !IsUsers; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsEntity {
			get { return Entity != null; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsUsers {
			// Users never returns null, because its getter creates an empty list on demand, so
			// Count can be read directly.
			get { return Users.Count > 0; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public List<string> Users {
			// The list is created lazily, so after Users is set to null the next read yields a
			// fresh empty list rather than null.
			get { return m_Users ?? (m_Users = new List<string>()); }
			set {
				// Only a non-empty list clears Entity and DataMartName; null or an empty list
				// leaves them alone.
				m_Users = value;
				if (value != null && value.Count > 0) {
					Entity = null;
					DataMartName = null;
				}
				NotifyPropertyChanged("Users");
			}
		}

		public string[] UsersToSerialize {
			get {
				return Users.ToArray();
			}
			// A null array leaves the current Users untouched. A non-null array is copied into a
			// new list through the Users setter, so a non-empty one clears the entity and name
			// settings.
			set {
				if (value != null)
					Users = new List<string>(value);
				NotifyPropertyChanged("UsersToSerialize");
			}
		}

		public override ProcedureActionResponse Execute(ProcedureContext context) {
			var res = new ProcedureActionResponse();

			// Index 0 is sent when no entity is set. The path is sent only when UseDataMartPath is
			// on, and null otherwise.
			res.ServerResponse = BoardServerProcedureInterface.CreateDataMart(context, context.Procedure.Description, context.User, DatabaseName, ReplaceDb,
															Entity == null ? 0 : Entity.EntityIdx, YearFrom, YearTo, DataMartName, UseDataMartPath ? DataMartPath : null, Users, UseDataMartFolders);           

			res.NextAction = context.Procedure.NextAction(this);

			return res;
		}
	}
}
