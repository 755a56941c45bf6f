/*
 * Defines a server-side procedure step that aligns one cube through
 * BoardServerProcedureInterface.AlignCube. The call carries the cube name, the version, the
 * context filters, a RAM booster level and a flag saying whether the current selection applies.
 * The cube is held as a CubeParameter and is scripted by its extended name through CubeForScript,
 * which resolves that name back to a cube only on the client. Setting Cube or UseFiltersOnAlign
 * also raises a change notification for Detail, because Detail is built from both.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardSharedStructures;
using BoardUtilities;
using BoardUtilities.Globalization;
using Procedures;
using Procedures.Action;
using Procedures.Interfaces;
using BoardServerInterface;


namespace Procedures.Action
{
	[Serializable]
	public sealed class CubeAlignAction: AbstractAction, ICubeAction
	{
		/// <summary>
		/// Backing field for Cube; Detail and RefreshActionDetail read it directly and treat null
		/// as "no cube chosen".
		/// </summary>
		private CubeParameter _cube;
		RamBoosterLevel m_RAMBoost = RamBoosterLevel.none;

		[XmlAttribute]
		public RamBoosterLevel RAMBoost
		{
			get
			{
				return m_RAMBoost;
			}

			set
			{
				m_RAMBoost = value;
				NotifyPropertyChanged("RAMBoost");
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlAttribute("Cube"), SkipChangeTracking]
		public string CubeForScript
		{
			get
			{
				if (Cube == null)
				{
					return string.Empty;
				}
				
				return Cube.CubeExtended;
			}//get

			// The setter acts only on the client, and only when DatabaseName is already set to an
			// available database. Deserializing it before DatabaseName, or on the server, leaves
			// Cube unchanged.
			set
			{
				if (!BoardContext.Current.IsServer)
				{
					if (BoardContext.Current.AvailableDatabases.Contains(DatabaseName))
					{
						// Select the desired extended cube name
						Cube selectedCubeFromName = BoardContext.Current.GetDataDictionary(DatabaseName).Cubes.Find((Cube x) => x.Extended == value);
						
						// An extended name with no matching cube is ignored, so Cube keeps its
						// previous value rather than becoming null.
						if (selectedCubeFromName != null)
						{
							Cube = new CubeParameter(selectedCubeFromName);
						}
					}
				}
			}
		}


        short m_Version = 0;

        [XmlIgnore]
        public short Version
        {
            get
            {
                return m_Version;
            }
            set
            {
                m_Version = value;
                NotifyPropertyChanged("Version");
            }
        }

		public bool UseFiltersOnAlign
		{
			get { return _useFiltersOnAlign; }
			set 
			{
				// Detail is raised too, because it appends the "Use current selection" note when
				// this flag is set.
				_useFiltersOnAlign = value;
				NotifyPropertyChanged("UseFiltersOnAlign");
				NotifyPropertyChanged("Detail");
			}
		}

		[XmlIgnore]
        public CubeParameter Cube
        {
            get { return _cube; }
            set 
            { 
				_cube = value;
				NotifyPropertyChanged("Cube");
				NotifyPropertyChanged("Detail");
            }
        }

		private bool _useFiltersOnAlign = false;

		public override ProcedureExecutionSide GetProcedureExecutionSide()
		{
			// Alignment always runs on the server side.
			return ProcedureExecutionSide.Server;
		}

		[XmlIgnore, DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool SaveContextAfterExecution
		{
			get { return true; }
		}

        public override string Name
        {
            get { return Localize.Me("Cube align"); }
        }

		#region Method
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[XmlIgnore, SkipChangeTracking]  
        public override string Detail
        {
            get
			{
				StringBuilder detail = new StringBuilder();

                // With no cube the result is empty; otherwise it is the cube text, followed by "
                // (Use current selection)" in localized form when UseFiltersOnAlign is set.
                if (_cube != null)
                {
					detail.Append(_cube.ToString());

					if (UseFiltersOnAlign)
					{ 
						detail.Append(" (");

						detail.Append(Localize.Me("Use current selection"));

						detail.Append(")");
					}
                }

				return detail.ToString();
            }

            // Detail is computed, so anything assigned here is discarded.
            set { }
        }

		public override string RefreshActionDetail(Procedure procedure, DataDictionary dd)
		{
			if ((dd == null) || (_cube == null))
			{
				return string.Empty;
			}

			// The cube is looked up by its name, so a cube whose extended name changed shows the
			// new one. If the cube is no longer found, the stored extended name is kept.
			var cubeNow = dd.GetCube(_cube.CubeName);

			if (cubeNow != null)
			{
				_cube.CubeExtended = cubeNow.Extended;
			}

			return Detail;
		}
		#endregion

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			// Cube must be set, since a null Cube fails when CubeName is read. Initializers run in
			// order, so if AlignCube throws, NextAction is never resolved.
			var response = new ProcedureActionResponse()
			{
				ServerResponse = BoardServerProcedureInterface.AlignCube(context, DatabaseName, context.Procedure.Description, context.User, Cube.CubeName, Version,
																context.Filters, RAMBoost, UseFiltersOnAlign),
				NextAction = context.Procedure.NextAction(this)
			};

			return response;
		}

		public CubeAlignAction()
		{ }

		public CubeAlignAction(string dbName, Cube cube)
		{
			DatabaseName = dbName;
			// The cube is wrapped in a new CubeParameter after DatabaseName is set; Version stays
			// 0.
			Cube = new CubeParameter(cube);
		}
	}
}
