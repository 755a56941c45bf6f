/*
 * Defines a data flow step, marked obsolete, that runs on the server. It holds a DataFlowLayout
 * whose CoreLayout also stores the database name, plus options for looping over all members,
 * forcing HBMP mode and back compatibility. Execute finds the layout's target block and
 * temporarily writes the expression into it. It then checks that the layout is executable and
 * passes CoreLayout and the options to BoardServerProcedureInterface.DataFlow. Every read or
 * assignment of DataFlowLayout sets AllowChanges to false on each block of the core layout.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardServerInterface;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Action;

namespace Procedures.Action
{
	[Serializable]
	[Obsolete]
	public class DataFlowAction : AbstractAction
	{
		DataFlowLayout _dataFlowLayout;
		RamBoosterLevel m_RAMBoost = RamBoosterLevel.none;
		bool _loopOverAllMembers = false;
		/// <summary>
		/// Nullable so that "never set" can fall back to a per-class default in the BackCompatible
		/// getter; it is protected so derived classes can override that default.
		/// </summary>
		protected bool? _BackCompatible = null;
		bool _TryForceHBMPMode = false;

		[DefaultValue(false)]
		public bool TryForceHBMPMode
		{
			get { return _TryForceHBMPMode; }
			set
			{
				_TryForceHBMPMode = value;
				NotifyPropertyChanged("TryForceHBMPMode");
			}
		}


        [DefaultValue(null)]
        public virtual bool BackCompatible
        {
            // An unset value reads as true here.
            get { return _BackCompatible ?? true; }
            set
            {
                _BackCompatible = value;
                NotifyPropertyChanged("BackCompatible");
            }
        }

        [DefaultValue(RamBoosterLevel.none)]
        [Obsolete]
        public RamBoosterLevel RAMBoost
        {
            set
            {
                NotifyPropertyChanged("RAMBoost");
            }
        }

		[DefaultValue(false)]
		public bool LoopOverAllMembers
		{
			get
			{
				return _loopOverAllMembers;
			}

			set
			{
				_loopOverAllMembers = value;
				NotifyPropertyChanged("LoopOverAllMembers");
			}
		}
		#region Attributi
		[XmlAttribute]
		public override string DatabaseName
		{ 
			get 
			{ 
				// The database name lives on the layout rather than on the base action; reading it
				// creates an empty layout if none exists.
				return DataFlowLayout.CoreLayout.DatabaseName;
			}

			set 
			{ 
				// A null name leaves the layout's database as it is, but the change notifications
				// are still raised.
				if (value != null)
				{
					DataFlowLayout.CoreLayout.SetNewDatabaseWithoutResetting(value);
				}
				
				NotifyPropertyChanged("DatabaseName");
				NotifyPropertyChanged("ConfigurationPanelForDesigner");
			} 
		}

		public override string Name
		{
			get { return Localize.Me("Data flow"); }
		}

		public DataFlowLayout DataFlowLayout
		{
			get
			{
				// The layout is created lazily. Each read then walks all blocks and sets
				// AllowChanges to false, so callers never receive a layout with editable blocks.
				if (_dataFlowLayout == null)
				{ 
					_dataFlowLayout = new BoardSharedStructures.DataFlowLayout();
				}
				
				_dataFlowLayout.CoreLayout.Blocks.ToList().ForEach(block => block.Value.AllowChanges = false);

				return _dataFlowLayout;
			}

			set
			{
				_dataFlowLayout = value;

				if (_dataFlowLayout != null)
				{ 
					_dataFlowLayout.CoreLayout.Blocks.ToList().ForEach(block => block.Value.AllowChanges = false);
				}
				
				NotifyPropertyChanged("DataFlowLayout");
				// Target reads the inherited detail text, so it is re-notified whenever the layout
				// is replaced.
				NotifyPropertyChanged("Target");
			}
		}

		public string Target
		{ 
			get 
			{ 
				return m_Detail;
			}
		}

        #endregion

        #region Method

        public DataFlowAction()
        {
        }

		public sealed override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			return ProcedureExecutionSide.Server;
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool SaveContextAfterExecution
		{
			get { return true; }
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			ProcedureActionResponse response = new ProcedureActionResponse();
			
			// The next action is resolved before any check, but the response is discarded if a
			// check below throws.
			response.NextAction = context.Procedure.NextAction(this);

			// The expression is written into the target block only for the check and the server
			// call, and cleared afterwards, also when either throws.
			InfocubeBlock block = DataFlowLayout.GetBlockBasedOnLetter(DataFlowLayout.TargetLetter);

			if (block == null)
			{
				// TargetLetter must name an existing block of the layout.
				throw new BoardServerException(Localize.Me("Unable to find target block."));
			}

			if (string.IsNullOrEmpty(DataFlowLayout.Expression))
			{
				// An empty expression is rejected before the target block is modified, so no
				// cleanup is needed for this case.
				throw new BoardServerException(Localize.Me("Invalid dataflow expression."));
			}

			block.Algorithm = DataFlowLayout.Expression;

			try
			{
				if (!DataFlowLayout.IsExecutable())
				{
					throw new BoardServerException(Localize.Me("This dataflow isn't executable."));
				}

				// CoreLayout is sent with the expression still in the target block; the finally
				// clause clears it only after the server call returns or fails.
				response.ServerResponse = BoardServerProcedureInterface.DataFlow(context, DatabaseName, DataFlowLayout.CoreLayout, LoopOverAllMembers, TryForceHBMPMode, BackCompatible);
			}
			finally
			{
				block.Algorithm = null;
			}

			return response;
		}
        #endregion
    }


}
