/*
 * Defines a step that extracts one cube version to a file through
 * BoardServerProcedureInterface.ExtractCube. The call passes the context filters, the output file
 * expanded against the context, and the floating-point and tab-delimited flags. Setting Version
 * can generate or clear an output file name derived from the cube's extended name. Detail shows
 * the cube and its target file. RefreshActionDetail reloads the cube's extended name from a data
 * dictionary before rebuilding Detail.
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
	public class ExtractCubeAction : AbstractExtractAction
	{
		CubeParameter _cube;
		bool m_FloatingPoint = true;
		short _version = 0;
		bool _tabDelimited;

		public override string Name
		{
			get { return "Extract cube"; }
		}

		/// <summary>
		/// Marked obsolete as an error, so references no longer compile. Both properties always
		/// read false, ignore assignments and are hidden from the designer.
		/// </summary>
		[Obsolete("", true)]
		[SkipChangeTracking]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ReplaceAllFiles
		{

			get { return false; }
			set { }
		}

		[Obsolete("", true)]
		[SkipChangeTracking]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ExtractAll
		{
			get { return false; }
			set { }
		}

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

        public bool FloatingPoint
        {
            get
            {
                return m_FloatingPoint;
            }
            set
            {
                m_FloatingPoint = value;
                NotifyPropertyChanged("FloatingPoint");
            }
        }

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
		[XmlIgnore]  
        public override string Detail
        {
            get 
			{
				if(Cube != null)
				{
					if(!string.IsNullOrEmpty(OutputFile))
					{
						// The cube text is followed by " to " and the output file name.
						return Cube.ToString() + " to " + OutputFile;
					}
					else
					{
						return Cube.ToString();
					}
				}

				return string.Empty;
			}

            // The assigned value is discarded; assigning anything only re-raises the Detail
            // notification.
            set { NotifyPropertyChanged("Detail"); }
        }

		public override string RefreshActionDetail(Procedure procedure, DataDictionary dd)
		{
			if((dd == null) || (_cube == null))
			{
				return string.Empty;
			}

			// Found by cube name, so a renamed extended name is picked up. A cube that is not
			// found keeps its old extended name.
			Cube cubeNow = dd.GetCube(_cube.CubeName);

			if(cubeNow != null)
			{
				_cube.CubeExtended = cubeNow.Extended;
			}
			return Detail;
		}

		public short Version
		{
			get
			{
				return _version;
			}

			// Setting a positive version with a cube names the output after the cube, e.g. cube
			// "Sales" and version 2 give "Sales v2.txt", so set Version after Cube and before any
			// custom file name; otherwise only a name made so for the previous version is cleared.
			set
			{
				// The name is built from the old version before it is overwritten. For example,
				// going from 2 to 0 with OutputFile "Sales v2.txt" clears the file, while
				// "out.txt" is kept.
				string madeName = (Cube != null) ? Cube.CubeExtended + " v" + _version + ".txt" : null;
				_version = value;

				if(value > 0 && Cube != null)
				{
					OutputFile = Cube.CubeExtended + " v" + value + ".txt";
				}
				else if(OutputFile == madeName)
				{
					OutputFile = string.Empty;
				}

				NotifyPropertyChanged("Version");
			}
		}

		public ExtractCubeAction()
		{ }

		public ExtractCubeAction(string database, Cube cube)
		{
			DatabaseName = database;
			// DatabaseName is set before Cube; Version stays 0, so no output file name is
			// generated.
			Cube = new CubeParameter(cube);
		}

		public override ProcedureActionResponse Execute(ProcedureContext context)
		{
			string outputFile = OutputFile;

			if(!string.IsNullOrEmpty(outputFile))
			{
				outputFile = Utils.ParseFilePath(outputFile, context);
			}

			var response = new ProcedureActionResponse
			{
				ServerResponse = BoardServerProcedureInterface.ExtractCube(context, context.Filters, DatabaseName, context.Procedure.Description, context.User, Cube.CubeName, Version, outputFile, FloatingPoint, TabDelimited),
				NextAction = context.Procedure.NextAction(this)
			};

			return response;
		}
	}
}
