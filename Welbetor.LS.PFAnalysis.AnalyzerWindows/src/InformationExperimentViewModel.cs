/*
 * Holds one plate's experiment information as a list of per-well records and shows it to the UI as
 * a DataSet with one table per editable property, where table rows are plate rows and table
 * columns are plate columns. Initialize (blank plate) or Load (an .exi file) fills Info and
 * rebuilds the tables. Save copies the edited cells back into the well records for each property
 * listed in FIX_PROPERTY, rejects a graph series that mixes compounds, numbers the groups, and
 * writes a timestamped .exi file. WellRow and WellCol must be set before any of these run, and
 * MakeKeyProperty must run before Save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Windows;

using Microsoft.Win32;

using Welbetor.LS.PF.ControlLibrary;
using Welbetor.LS.PF.ModelCommon;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows {
	public class InformationExperimentViewModel : ViewModelBase, IDisposable {

		#region Internal Constants

		/// <summary>
		/// These names are also the DataTable names and the first element of each KEY_ array, and
		/// Save switches on them, so changing a value changes the table lookup keys too.
		/// </summary>
		internal const string PROPERTYNAME_REAGENTNAME      = "Compound";
		internal const string PROPERTYNAME_DOSEAMOUNT       = "Dose";
		internal const string PROPERTYNAME_GRAPHSERIES      = "Graph Series No.";
		internal const string PROPERTYNAME_CONTROLTYPE      = "Control Type";
		internal const string PROPERTYNAME_CELLNAME         = "Cell Name";
		internal const string PROPERTYNAME_SAMPLEVOLUME     = "Sample Volume";
		internal const string PROPERTYNAME_REAGENTVOLUME    = "Reagent Volume";
		internal const string PROPERTYNAME_GROUPNUMBER      = "Group No.";

		internal const string TYPE_STRINGVALUE = "StringValue";
		internal const string TYPE_INTVALUE = "IntValue";
		internal const string TYPE_DOUBLEVALUE = "DoubleValue";
		internal const string TYPE_CONTROLTYPEVALUE = "ControlTypeValue";

		internal const string INIT_STRINGVALUE = "";
		internal const string INIT_INTVALUE = "0";
		internal const string INIT_DOUBLEVALUE = "0.0";
		#endregion

		#region 属性[Provider]
		/// <summary>
		/// Each provider is read from AppProvider.Current on every access rather than cached here.
		/// </summary>
		public AccountProvider AccountProvider {
			get { return AppProvider.Current.AccountProvider; }
		}

		public SettingProvider SettingProvider {
			get { return AppProvider.Current.SettingProvider; }
		}

		public SoftwareStatusProvider StatusProvider {
			get { return AppProvider.Current.StatusProvider; }
		}

		public LogProvider Logger {
			get { return AppProvider.Current.Logger; }
		}

		public SingleAnalysisProvider Analyzer {
			get { return AppProvider.Current.Analyzer; }
		}

		public BatchJobProvider BatchJobProvider {
			get { return AppProvider.Current.BatchJobProvider; }
		}

		public AutoAnalysisProvider AutoAnalysisProvider {
			get { return AppProvider.Current.AutoAnalysisProvider; }
		}

		public WindowItemProvider WindowItemProvider {
			get { return AppProvider.Current.WindowItem; }
		}
		#endregion

		#region 属性[ModelCommon.BatchJob]
		internal ExperimentInfo Info { get; set; }
		// Selected ExperimentGroupFolder
		internal string ExperimentFolderPath { get; set; }
		/// <summary>
		/// WellRow and WellCol set the plate size used by Initialize, table building, Load's
		/// well-count check and Save; a 32-row by 48-column plate switches row and column names to
		/// a block-and-sub-position form.
		/// </summary>
		internal int WellRow { get; set; }
		internal int WellCol { get; set; }
		internal int WellNum { get; set; }
		#endregion

		#region 属性[UI]
		/// <summary>
		/// Each KEY_ array holds a property name, a type tag and a default value; Save reads only
		/// the name at index 0.
		/// </summary>
		internal object[] KEY_REAGENTNAME       = new object[] { PROPERTYNAME_REAGENTNAME,      TYPE_STRINGVALUE,           INIT_STRINGVALUE };
		internal object[] KEY_DOSEAMOUNT        = new object[] { PROPERTYNAME_DOSEAMOUNT,       TYPE_DOUBLEVALUE,           0.0 };
		internal object[] KEY_GRAPHSERIES       = new object[] { PROPERTYNAME_GRAPHSERIES,      TYPE_INTVALUE,              0 };
		internal object[] KEY_CONTROLTYPE       = new object[] { PROPERTYNAME_CONTROLTYPE,      TYPE_CONTROLTYPEVALUE,      ControlType.Test.ToString() };
		internal object[] KEY_CELLNAME          = new object[] { PROPERTYNAME_CELLNAME,         TYPE_STRINGVALUE,           INIT_STRINGVALUE };
		internal object[] KEY_SAMPLEVOLUME      = new object[] { PROPERTYNAME_SAMPLEVOLUME,     TYPE_DOUBLEVALUE,           0.0 };
		internal object[] KEY_REAGENTVOLUME     = new object[] { PROPERTYNAME_REAGENTVOLUME,    TYPE_DOUBLEVALUE,           0.0 };
		/// <summary>
		/// Group numbers are not in FIX_PROPERTY; Save assigns them through SetGroup instead of
		/// copying them from a table.
		/// </summary>
		internal object[] KEY_GROUPNUMBER       = new object[] { PROPERTYNAME_GROUPNUMBER,      TYPE_INTVALUE,              0 };
	
		/// <summary>
		/// Stays null until MakeKeyProperty runs, and Save iterates it without a null check.
		/// </summary>
		internal object[] FIX_PROPERTY;
		/// <summary>
		/// The same DataSet object is kept for the view model's lifetime; makeExperimentDataSet
		/// only swaps its tables.
		/// </summary>
		internal DataSet DataSet = new DataSet("ExperimentInfo");
		#endregion

		#region Initialize

		/// <summary>
		/// Builds WellRow*WellCol blank wells in row-major order with 1-based positions, series 0
		/// and group 1, so an 8 by 12 plate gets 96 wells from (1,1) to (8,12).
		/// </summary>
		internal void Initialize() {
			Info = new ExperimentInfo();
			Info.FileInformation = new FileInformation() {
				Name = "ExperimentInfo"
				,
				Version = Info.StructVersion
			};
			Info.SourceSampleContainer = "SourceSampleContainer";
			Info.WellDataList = new WellDataList() {
				RowCount = WellRow
				,
				ColumnCount = WellCol
			};
			Info.WellDataList.DensityUnit = "uM";

			for (Int32 ri = 0; ri < WellRow; ri++) {
				for (Int32 ci = 0; ci < WellCol; ci++) {
					Info.WellDataList.Add( new WellData() {
						Row = ri + 1
					   ,
						Column = ci + 1
					   ,
						ReagentName = INIT_STRINGVALUE
					   ,
						SeriesNo = 0
					   ,
						GroupNo = 1
					} );
				}
			}

			makeExperimentDataSet();
		}

		/// <summary>
		/// On the 32 by 48 layout the 0-based index is split into a block of four and a position
		/// inside it: r = 5 gives r1 = 2 and r2 = 2, joined with a dot and the second part
		/// lowercased.
		/// </summary>
		String makeRowName( Int32 r ) {
			String row = "";
			if( WellCol == 48 && WellRow == 32 ) {
				Int32 r1 = r / 4 + 1;
				Int32 r2 = r % 4 + 1;
				row = WellNameConvertor.ConvertRowNormal( r1 ) + "." + WellNameConvertor.ConvertRowNormal( r2 ).ToLower();
			} else {
				row = WellNameConvertor.ConvertRowNormal( r + 1 );
			}
			return row;
		}
		/// <summary>
		/// On the 32 by 48 layout c = 5 gives "2.2"; otherwise the 1-based number is padded to two
		/// digits, so c = 0 gives "01" and c = 11 gives "12".
		/// </summary>
		String makeColumnName( Int32 c ) {
			String col = "";
			if( WellCol == 48 && WellRow == 32 ) {
				Int32 c1 = c / 4 + 1;
				Int32 c2 = c % 4 + 1;
				col = c1.ToString() + "." + c2.ToString();
			} else {
				col = String.Format( "{0:00}", c + 1 );
			}
			return col;
		}

		/// <summary>
		/// Only the properties listed here are copied back by Save; their order does not affect the
		/// result.
		/// </summary>
		internal void MakeKeyProperty() {
			FIX_PROPERTY = new object[] { 
				KEY_REAGENTNAME
			,	KEY_DOSEAMOUNT
			,	KEY_GRAPHSERIES
			,	KEY_CONTROLTYPE
			,	KEY_CELLNAME
			,	KEY_SAMPLEVOLUME
			,	KEY_REAGENTVOLUME
			};

		}
		#endregion

		#region Load and Save
		/// <summary>
		/// Returns false when no experiment info name is found for the folder or the user cancels
		/// the file dialog.
		/// </summary>
		internal bool Load() {
			String expinfoName = Welbetor.LS.PFAnalysis.Provider.MeasurementDataProvider.GetExperimentInfoName( ExperimentFolderPath );
			if( expinfoName == null || expinfoName == "" ) { return false; }
			String folderPath = System.IO.Path.Combine( ExperimentFolderPath, expinfoName );

			// When the resolved path is outside the PFCommon ExperimentInfo folder, the user picks
			// the .exi file instead.
			if( !( folderPath.Contains( @"\PFCommon\ExperimentInfo" ) ) ) {
				OpenFileDialog ofd = new OpenFileDialog();
				ofd.FilterIndex = 1;
				ofd.Filter = "ExperimentData File(.exi)|*.exi";
				ofd.InitialDirectory = ExperimentFolderPath;
				ofd.Title = "Open ExperimentData File";
				ofd.Multiselect = false;

				Boolean? doIt = ofd.ShowDialog();
				if( doIt.Value ) {
					folderPath = ofd.FileName;
				} else {
					return doIt.Value;
				}
			}

			// The previous Info is kept so a file whose well count does not fit the plate can be
			// rejected without losing the current data; the tables are rebuilt only on success.
			ExperimentInfo lastInfo = Info;
			Info = ExperimentInfo.Load( folderPath );
			if( Info.WellDataList.Count != WellRow * WellCol ) {
				String message
					= "The  well count is " + Info.WellDataList.Count().ToString() + "." + Environment.NewLine
					+ "It is not appropriate for this display format." + Environment.NewLine
					+ "Reload the appropriate file.";
				MessageBox.Show( GetTargetWindow( this )
				, message
				, AppProvider.Current.SoftwareName
				, MessageBoxButton.OK
				, MessageBoxImage.Exclamation
				);
				Info = lastInfo;
				return false;
			}
			makeExperimentDataSet();
			return true;
		}
		/// <summary>
		/// Rebuilds seven tables named by the property constants, with one column per plate column
		/// and one row per plate row; a cell whose well is not in the list stays DBNull.
		/// </summary>
		void makeExperimentDataSet() {
			DataTable reagenttable = new DataTable( PROPERTYNAME_REAGENTNAME );
			DataTable dosetable = new DataTable( PROPERTYNAME_DOSEAMOUNT );
			DataTable graphtable = new DataTable( PROPERTYNAME_GRAPHSERIES );
			DataTable ctrltable = new DataTable( PROPERTYNAME_CONTROLTYPE );
			DataTable celltable = new DataTable( PROPERTYNAME_CELLNAME );
			DataTable svoltable = new DataTable( PROPERTYNAME_SAMPLEVOLUME );
			DataTable rvoltable = new DataTable( PROPERTYNAME_REAGENTVOLUME );

			// make DataColumn
			for( Int32 ci = 0 ; ci < WellCol ; ci++ ) {
				String cname = makeColumnName( ci );
				reagenttable.Columns.Add( cname, typeof( String ) );
				dosetable.Columns.Add( cname, typeof( Double ) );
				graphtable.Columns.Add( cname, typeof( Int32 ) );
				ctrltable.Columns.Add( cname, typeof( String ) );
				celltable.Columns.Add( cname, typeof( String ) );
				svoltable.Columns.Add( cname, typeof( Double ) );
				rvoltable.Columns.Add( cname, typeof( Double ) );
			}
			for( Int32 r = 0 ; r < WellRow ; r++ ) {
				String rname = makeRowName( r );

				// make DataRow
				DataRow reagentrow = reagenttable.NewRow();
				DataRow doserow = dosetable.NewRow();
				DataRow graphrow = graphtable.NewRow();
				DataRow ctrlrow = ctrltable.NewRow();
				DataRow cellrow = celltable.NewRow();
				DataRow sradrow = svoltable.NewRow();
				DataRow rradrow = rvoltable.NewRow();
				for( Int32 c = 0 ; c < WellCol ; c++ ) {
					// Each cell scans the whole well list, and because Where is deferred every
					// First() call scans again; a 32 by 48 plate has 1536 wells, so that is about
					// 2.4 million comparisons per scan round.
					IEnumerable<WellData> getWell = Info.WellDataList.Where( ( element ) => { return ( element.Row == r + 1 ) && ( element.Column == c + 1 ); } );

					if( getWell.Count() != 0 ) {
						reagentrow[c] = getWell.First().ReagentName;
						doserow[c] = getWell.First().DoseAmount;
						graphrow[c] = getWell.First().SeriesNo;
						ctrlrow[c] = getWell.First().ControlType;
						cellrow[c] = getWell.First().CellName;
						// Null volumes are written as zero so the cell is never left empty.
						sradrow[c] = getWell.First().SampleVolume != null ? getWell.First().SampleVolume : 0f;
						rradrow[c] = getWell.First().ReagentVolume != null ? getWell.First().ReagentVolume : 0f;
					}
				}

				reagenttable.Rows.Add( reagentrow );
				dosetable.Rows.Add( doserow );
				graphtable.Rows.Add( graphrow );
				ctrltable.Rows.Add( ctrlrow );
				celltable.Rows.Add( cellrow );
				svoltable.Rows.Add( sradrow );
				rvoltable.Rows.Add( rradrow );
			}
			// Clearing first keeps the new tables from clashing with old ones of the same name,
			// which the DataSet would reject.
			DataSet.Tables.Clear();
			DataSet.Tables.Add( reagenttable );
			DataSet.Tables.Add( dosetable );
			DataSet.Tables.Add( graphtable );
			DataSet.Tables.Add( ctrltable );
			DataSet.Tables.Add( celltable );
			DataSet.Tables.Add( svoltable );
			DataSet.Tables.Add( rvoltable );
		}

		/// <summary>
		/// Keys are lowercase because Save lowercases the cell text; "none" and "test" both map to
		/// Test, and Save also falls back to Test for unknown text.
		/// </summary>
		internal Dictionary<String, ControlType> ControlTypeDic = new Dictionary<string, ControlType>( ) {
			{"test", ControlType.Test }, { "none", ControlType.Test }, { "negative", ControlType.Negative }, { "positive", ControlType.Positive }
		 };

		/// <summary>
		/// Copies every table cell back into its well, column by column, for each property in
		/// FIX_PROPERTY; empty numeric cells become 0, and a missing well makes First() throw.
		/// </summary>
		internal bool Save() {

			for( Int32 cCnt = 0 ; cCnt < WellCol ; cCnt++ ) {
				for( Int32 rCnt = 0 ; rCnt < WellRow ; rCnt++ ) {
					IEnumerable<WellData> getWell = Info.WellDataList.Where( ( element ) => { return ( element.Column == cCnt + 1 ) && ( element.Row == rCnt + 1 ); } );
					foreach( var fix in FIX_PROPERTY ) {
						switch( (string)( (object[])fix )[0] ) {
							case PROPERTYNAME_REAGENTNAME:
								getWell.First().ReagentName = DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt].ToString();
								break;
							case PROPERTYNAME_DOSEAMOUNT:
								getWell.First().DoseAmount = DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt] != DBNull.Value ? (Double)( DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt] ) : 0;
								break;
							case PROPERTYNAME_GRAPHSERIES:
								getWell.First().SeriesNo = DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt] != DBNull.Value ? (Int32)( DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt] ) : 0;
								break;
							case PROPERTYNAME_CONTROLTYPE:
								getWell.First().ControlType = ControlTypeDic.ContainsKey( DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt].ToString().ToLower() )? ControlTypeDic[ DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt].ToString().ToLower()] : ControlType.Test;
								break;
							case PROPERTYNAME_CELLNAME:
								getWell.First().CellName = DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt].ToString();
								break;
							case PROPERTYNAME_SAMPLEVOLUME:
								getWell.First().SampleVolume = DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt] != DBNull.Value ? (Double)( DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt] ) : 0;
								break;
							case PROPERTYNAME_REAGENTVOLUME:
								getWell.First().ReagentVolume = DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt] != DBNull.Value ? (Double)( DataSet.Tables[(string)( (object[])fix )[0]].Rows[rCnt].ItemArray[cCnt] ) : 0;
								break;
							default:
								break;
						}
					}
				}
			}
			// The well records have already been updated when this check fails; only the file
			// write is skipped.
			if( !CheckSeriesNo() ) { return false; }

			SetGroup();

			// The timestamp has one-second resolution, so two saves in the same second produce the
			// same file name.
			string fname = ExperimentFolderPath + "\\ExperimentInfo_" + DateTime.Now.ToString( "yyyyMMddHHmmss" ) + ".exi";
			Info.Save( fname, AccountProvider.Account.UserName );
			return true;
		}

		/// <summary>
		/// Fails when any series, including the default series 0, holds more than one distinct
		/// compound name: wells in series 1 named "A" and "B" make it return false.
		/// </summary>
		internal bool CheckSeriesNo() {
			Boolean All_OK = true;
			foreach( var each in Info.WellDataList.GroupBy( well => well.SeriesNo ) ) {
				HashSet<String> reagentNames = new HashSet<String>();
				foreach( WellData wd in each ) {
					reagentNames.Add( wd.ReagentName );
				}
				if( reagentNames.Count > 1 ) {
					All_OK = false;
					break;
				}
			}
			return All_OK;
		}
		/// <summary>
		/// Gives one group number to each distinct (compound, series, dose) combination, counting
		/// up in order of first appearance: compound X in series 1 at doses 1.0 and 2.0, then
		/// compound Y in series 2 at 1.0, gives groups 1, 2 and 3. Doses are compared for exact
		/// equality.
		/// </summary>
		internal void SetGroup() {
			Int32 currentGroup = 1;
			foreach( var one in Info.WellDataList.Select( element => element.ReagentName ).Distinct() ) {
				foreach( var one2 in Info.WellDataList.Where( element2 => ( element2.ReagentName == one.ToString() ) ).Select( element2 => element2.SeriesNo ).Distinct() ) {
					foreach( var one3 in Info.WellDataList.Where( element3 => ( element3.ReagentName == one.ToString() ) && ( element3.SeriesNo == Convert.ToInt32( one2 ) ) ).Select( element3 => element3.DoseAmount ).Distinct() ) {
						foreach( WellData wd in Info.WellDataList.Where( element4 => ( element4.ReagentName == one.ToString() ) && ( element4.SeriesNo == Convert.ToInt32( one2 ) ) && ( element4.DoseAmount == Convert.ToDouble( one3 ) ) ) ) {
							wd.GroupNo = currentGroup;
						}
						currentGroup++;
					}
				}
			}
		}

		/// <summary>
		/// Passes the log object to the shared logger with this view model as the source.
		/// </summary>
		internal void WriteErrorLog(ILogObject logObj) {
			Logger.Write( this, logObj );
		}
		#endregion

		#region IDisposable implement
		public void Dispose() {
		}
		#endregion
	}
}
