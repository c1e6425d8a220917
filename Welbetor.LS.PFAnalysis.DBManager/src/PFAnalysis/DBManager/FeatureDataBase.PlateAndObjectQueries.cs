/*
 * Reads and writes the plate and object tables of the feature database: column metadata and its
 * parameters, containers, reagents, links, wells, gates, statistics and per-node object rows. Each
 * public query builds a list of IColumnValue conditions, turns them into a WHERE string with
 * CreateSelectWhere and hands it to a private reader for one table. Most of those readers take one
 * of two routes: inside a transaction they fill a DataTable, otherwise they stream through a
 * DbDataReader. Both routes throw a plain Exception when the select fails or no list can be built.
 * Insert methods catch exceptions and report them in a ResultObj instead.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using Welbetor.LS.Utility.SQLite;

namespace Welbetor.LS.PFAnalysis.DBManager
{
	internal partial class FeatureDataBase : BasicSQLite
	{
		#region 列データ

		/// <summary>
		/// Returns ColumnInfo rows as objects, choosing the access path from IsTransaction; the
		/// caller supplies the column names and an optional WHERE string.
		/// </summary>
		List<ColumnInfo> GetColumnInfo(List<string> columnList, string whereStr)
		{
			List<ColumnInfo> columns = null;

			// The transaction path uses the bool-returning Select that fills a DataTable, so
			// failure is seen through its result rather than an exception from this method's own
			// code.
			if (IsTransaction)
			{
				DataTable table;
				var result = Select("ColumnInfo", out table, columnList, whereStr);
				if (result)
				{
					columns = ColumnInfo.GetInstance(table);
					table.Dispose();
				}
				if (result == false || columns == null) { throw new Exception("ColumnInfo table select error."); }
			}
			else
			{
				// The reader path needs the ColumnInfo table's stored version so GetInstance can
				// map rows by that version; Single throws unless exactly one entry comes back for
				// that table type.
				var info = GetTableInfo(EOriginalTableType.ColumnInfo).Single();
				DbDataReader reader = Select("ColumnInfo", columnList, whereStr);
				columns = ColumnInfo.GetInstance(reader, info.Version);
				// The reader is closed and disposed here, before the null check, so a failed build
				// still releases it.
				reader.Close();
				reader.Dispose();

				if (columns == null) { throw new Exception("ColumnInfo table select error."); }
			}
			return columns;
		}

		/// <summary>
		/// Fills each ColumnInfo's ParameterDic from the ColumnParameterInfo table with a single
		/// query for all given columns, rather than one query per column.
		/// </summary>
		void SetColumnParameterInfo(List<ColumnInfo> columnList)
		{
			// Keying by ID lets each parameter row find its owning column; Dictionary.Add throws
			// if two entries in columnList share an ID.
			var columnDic = new Dictionary<int, ColumnInfo>();
			foreach (ColumnInfo info in columnList)
			{
				columnDic.Add(info.ID, info);
			}
			
			var idList = columnDic.Keys.ToList();
			// One condition, ColumnID IN (all collected IDs); with IDs 4 and 9 every parameter row
			// of those two columns is fetched together.
			var conditionList = new List<IColumnValue>
				{ new SelectColumnValue(ColumnParameterInfo.CColumnID.Name, idList, idList.GetType(), SelectColumnValue.ConditionEnum.IN) };
			// Every column defined for ColumnParameterInfo is selected, so the list passed on is
			// never empty and the early return in GetColumnParameterInfo does not apply here.
			var selectList = ColumnParameterInfo.GetColumnsInfo().Select(item => item.Name).ToList();

			List<ColumnParameterInfo> colParaInfoList =
				GetColumnParameterInfo(selectList, CreateSelectWhere(conditionList, ColumnConnectionEnum.AND));

			foreach (ColumnParameterInfo para in colParaInfoList)
			{
				// The IN filter ensures each row's ColumnID is a key in columnDic; a second
				// parameter with the same Name for one column makes ParameterDic.Add throw.
				columnDic[para.ColumnID].ParameterDic.Add(para.Name, para);
			}
		}

		List<ColumnParameterInfo> GetColumnParameterInfo(List<string> columnList, string whereStr)
		{
			// An empty select list returns an empty list without touching the database.
			if(columnList.Count == 0) { return new List<ColumnParameterInfo>(); }

			List<ColumnParameterInfo> info = null;

			if (IsTransaction)
			{
				DataTable table;
				var result = Select("ColumnParameterInfo", out table, columnList, whereStr);
				if(result)
				{
					info = ColumnParameterInfo.GetInstance(table);
					table.Dispose();
				}
				if (result == false || info == null) { throw new Exception("ColumnParameterInfo table select error."); }
			}
			else
			{
				DbDataReader reader = Select("ColumnParameterInfo", columnList, whereStr);
				info = ColumnParameterInfo.GetInstance(reader);
				reader.Close();
				reader.Dispose();

				if (info == null) { throw new Exception("ColumnParameterInfo table select error."); }
			}
			return info;
		}
	
		#endregion

		#region Container
		/// <summary>
		/// Returns every container, selecting all ContainerInfo columns with no WHERE clause.
		/// </summary>
		public List<ContainerInfo> GetContainer()
		{
			var columnInfoList = ContainerInfo.GetColumnsInfo();
			var selectColumn = new List<string>();
			foreach (ColumnInfo info in columnInfoList) { selectColumn.Add(info.Name); }
			return GetContainerInfo(selectColumn, null);
		}

		/// <summary>
		/// Looks up one container by ID and returns null unless exactly one row matches; this
		/// overload always uses the DataTable form of Select, whether or not a transaction is open.
		/// </summary>
		public ContainerInfo GetContainer(int id)
		{
			var conditions = new List<IColumnValue>{ContainerInfo.CID.ToColumnValue(id)};

			DataTable table;
			var ret = Select("ContainerInfo", out table, dummySelectColumn, CreateSelectWhere(conditions, ColumnConnectionEnum.AND));
			ContainerInfo container = null;
			if (ret && table.Rows.Count == 1) { container = ContainerInfo.GetInstance(table.Rows[0]); }

			// The throw comes after the row check, so a failed select is reported even when the
			// table was filled.
			if (ret == false) { throw new Exception("ContainerInfo table select error."); }
			if (table != null) { table.Dispose(); }
			return container;
		}

		List<ContainerInfo> GetContainerInfo(List<string> columnList, string whereStr)
		{
			List<ContainerInfo> infoList = null;

			if (IsTransaction)
			{
				DataTable table;
				var ret = Select("ContainerInfo", out table, columnList, whereStr);
				if (ret)
				{
					infoList = ContainerInfo.GetInstance(table);
					table.Dispose();
				}
				if (ret == false || infoList == null) { throw new Exception("ContainerInfo table select error."); }
			}
			else
			{
				DbDataReader reader = Select("ContainerInfo", columnList, whereStr);
				infoList = ContainerInfo.GetInstance(reader);
				reader.Close();
				reader.Dispose();
				if (infoList == null) { throw new Exception("ContainerInfo table select error."); }
			}

			return infoList;
		}

		/// <summary>
		/// Inserts one container and reports the outcome in a ResultObj instead of throwing;
		/// AutoSetID carries the value Insert writes through ref, and stays -1 if Insert throws
		/// first.
		/// </summary>
		public ResultObj SetContainer(ContainerInfo info)
		{
			ResultObj ret = new ResultObj(){Result = true};
			long outPut = -1;

			try
			{
				Insert("ContainerInfo", info.GetColumnValue(), ref outPut);
				ret.AutoSetID = outPut;
			}
			catch(Exception e)
			{
				ret.Result = false;
				ret.Exception = e;
			}
			
			// ReturnTime is stamped on both success and failure.
			ret.ReturnTime = DateTimeOffset.Now;
			return ret;
		}
		#endregion

		#region Reagent
		/// <summary>
		/// Returns the reagents of every well that belongs to the measurement, using
		/// MeasurementWellsCondition as the only condition.
		/// </summary>
		public List<ReagentInfo> GetReagent(int measurementID)
		{
			var tempList1 = new List<IColumnValue>();
			tempList1.Add(MeasurementWellsCondition(measurementID));
			var whereStr = CreateSelectWhere(tempList1, ColumnConnectionEnum.AND);

			var columnList = ReagentInfo.GetColumnsInfo();
			var selectColumn = new List<string>();
			foreach (ColumnInfo info in columnList) { selectColumn.Add(info.Name); }
			return GetReagentInfo(selectColumn, whereStr);
		}

		/// <summary>
		/// Limits reagent rows to the wells of the measurement, through a subquery on WellInfo.
		/// </summary>
		private static SelectColumnValue MeasurementWellsCondition(int measurementID)
		{
			// Builds WellID IN (subquery on WellInfo selecting ID where MeasurementID equals the
			// value); for measurement 7 this keeps only reagents on wells whose MeasurementID is
			// 7.
			return new SelectColumnValue(ReagentInfo.CWellID.Name,
				new RelationCondition
				{
					TableName = "WellInfo",
					RelationColumn = WellInfo.CID.Name,
					Conditions = new List<IColumnValue>
					{
						WellInfo.CMeasurementID.ToColumnValue(measurementID)
					},
					Connection = ColumnConnectionEnum.AND
				},
				ReagentInfo.CWellID.DataType, SelectColumnValue.ConditionEnum.IN);
		}

		/// <summary>
		/// Combines the WellSeries match with the measurement's wells, joined by AND, so a series
		/// number seen in several measurements is narrowed to this one.
		/// </summary>
		public List<ReagentInfo> GetReagentInfoByWellSeries(int measurementID, int wellSeries)
		{
			var conditions = new List<IColumnValue> { ReagentInfo.CWellSeries.ToColumnValue(wellSeries) };
			conditions.Add(MeasurementWellsCondition(measurementID));

			var columnList = ReagentInfo.GetColumnsInfo();
			var selectColumn = new List<string>();
			foreach (ColumnInfo info in columnList) { selectColumn.Add(info.Name); }

			return GetReagentInfo(selectColumn, CreateSelectWhere(conditions, ColumnConnectionEnum.AND));
		}

		/// <summary>
		/// Same as the series lookup, but matches on WellGroupID; both conditions must hold.
		/// </summary>
		public List<ReagentInfo> GetReagentInfoByWellGroupID(int measurementID, int wellGroupID)
		{
			var conditions = new List<IColumnValue> { ReagentInfo.CWellGroupID.ToColumnValue(wellGroupID) };
			conditions.Add(MeasurementWellsCondition(measurementID));

			var columnList = ReagentInfo.GetColumnsInfo();
			var selectColumn = new List<string>();
			foreach (ColumnInfo info in columnList) { selectColumn.Add(info.Name); }

			return GetReagentInfo(selectColumn, CreateSelectWhere(conditions, ColumnConnectionEnum.AND));
		}

		/// <summary>
		/// Private reader for ReagentInfo, following the same transaction/reader split as the other
		/// readers; both branches also pass the WellID column name to Select.
		/// </summary>
		List<ReagentInfo> GetReagentInfo(List<string> columnList, string whereStr)
		{
			List<ReagentInfo> info = null;

			if (IsTransaction)
			{
				DataTable table;
				var ret = Select("ReagentInfo", out table, columnList, whereStr,
					new List<string> {ReagentInfo.CWellID.Name});
				if (ret)
				{
					info = ReagentInfo.GetInstance(table);
					table.Dispose();
				}
				if (ret == false || info == null) { throw new Exception("ReagentInfo table select error."); }
			}
			else
			{
				DbDataReader reader = Select("ReagentInfo", columnList, whereStr,
					new List<string> { ReagentInfo.CWellID.Name });
				info = ReagentInfo.GetInstance(reader);
				reader.Close();
				reader.Dispose();

				if (info == null) { throw new Exception("ReagentInfo table select error."); }
			}

			return info;
		}


		/// <summary>
		/// Inserts reagents one by one; the first exception ends the loop and is returned in the
		/// ResultObj, and this method does not remove rows inserted before it.
		/// </summary>
		public ResultObj InsertReagent(IEnumerable<ReagentInfo> reagents)
		{
			var ret = new ResultObj(){Result = true};
			try
			{
				foreach (ReagentInfo r in reagents)
				{
					Insert("ReagentInfo", r.GetColumnValue());
				}
				
			}
			catch(Exception e)
			{
				ret.Result = false;
				ret.Exception = e;
			}

			ret.ReturnTime = DateTimeOffset.Now;
			return ret;
		}

		/// <summary>
		/// Delegates to DeleteData for the whole ReagentInfo table, with no condition applied here.
		/// </summary>
		public ResultObj DeleteReagent()
		{
			return DeleteData("ReagentInfo");
		}
		#endregion

		/// <summary>
		/// Reads all LinkInfo rows through the DataTable form of Select, whatever the transaction
		/// state.
		/// </summary>
		public List<LinkInfo> GetLinkInfo()
		{
			List<LinkInfo> info = null;

			DataTable table;
			var ret = Select("LinkInfo", out table);
			if (ret)
			{
				info = LinkInfo.GetInstance(table);
				table.Dispose();
			}
			if (ret == false || info == null) { throw new Exception("TableInfo table select error."); }

			return info;
		}

		#region WellInfo
		/// <summary>
		/// Inserts one well and returns its new ID in AutoSetID, with the same error capture as
		/// SetContainer.
		/// </summary>
		public ResultObj InsertWellInfo(WellInfo wellInfo)
		{
			var ret = new ResultObj(){Result = true};
			long outPut = -1;

			try
			{
				Insert("WellInfo", wellInfo.GetColumnValue(), ref outPut);
				ret.AutoSetID = outPut;
			}
			catch (Exception e)
			{
				ret.Result = false;
				ret.Exception = e;
			}

			ret.ReturnTime = DateTimeOffset.Now;
			return ret;
		}

		/// <summary>
		/// Convenience overload that builds a WellInfo from the separate values and inserts it
		/// through the overload above.
		/// </summary>
		public ResultObj InsertWellInfo(int measurementID, int column, int row, string caption, int containerID,
			string description)
		{
			var wellInfo = new WellInfo
			{
				MeasurementID = measurementID,
				Column = column,
				Row = row,
				Caption = caption,
				ContainerID = containerID,
				Description = description
			};

			return InsertWellInfo(wellInfo);
		}

		/// <summary>
		/// Finds a well by measurement, column and row; returns null when zero or several rows
		/// match, and throws only when no table came back at all.
		/// </summary>
		public WellInfo GetWellInfo(int measurementID, int column, int row)
		{
			DataTable table = GetWellInfo(measurementID, column, row, null);
			WellInfo info = null;
			if (table != null && table.Rows.Count == 1)
			{
				info = WellInfo.GetInstance(table.Rows[0]);
			}
			if (table == null) { throw new Exception("WellInfo table select error."); }
			table.Dispose();
			return info;
		}

		/// <summary>
		/// Selects only the ID column and returns -1 when zero or several rows match.
		/// </summary>
		public int GetWellID(int measurementID, int column, int row)
		{
			DataTable table = GetWellInfo(measurementID, column, row, new List<string>{WellInfo.CID.Name});
			int wellID = -1;
			if (table != null && table.Rows.Count == 1)
			{
				// SQLite returns integer columns as a boxed Int64, so the value is unboxed to long
				// first; a direct (int) unbox would throw. Example: measurement 3, column 2, row 5
				// with stored ID 17 gives 17.
				wellID = (int)(long)table.Rows[0][WellInfo.CID.Name];
			}
			if (table == null) { throw new Exception("WellInfo table select error."); }
			table.Dispose();
			return wellID;
		}

		/// <summary>
		/// Shared lookup by column, row and measurement, all joined by AND; Select's bool result is
		/// ignored and a null table is what callers treat as failure. Callers own the returned
		/// table and dispose it.
		/// </summary>
		DataTable GetWellInfo(int measurementID, int column, int row,
			List<string> selectList)
		{

			var conditions = new List<IColumnValue>
				{
					WellInfo.CColumn.ToColumnValue(column),
					WellInfo.CRow.ToColumnValue(row),
					WellInfo.CMeasurementID.ToColumnValue(measurementID)
				};

			DataTable table;
			Select("WellInfo", out table, selectList, CreateSelectWhere(conditions, ColumnConnectionEnum.AND));

			return table;
		}

		/// <summary>
		/// Looks up a well by primary key, with the same null-unless-one-row rule as the position
		/// lookup.
		/// </summary>
		public WellInfo GetWellInfo(int id)
		{
			var conditions = new List<IColumnValue> { WellInfo.CID.ToColumnValue(id) };

			DataTable table;
			Select("WellInfo", out table, dummySelectColumn, CreateSelectWhere(conditions, ColumnConnectionEnum.AND));

			WellInfo info = null;
			if (table != null && table.Rows.Count == 1)
			{
				info = WellInfo.GetInstance(table.Rows[0]);
			}
			if (table == null) { throw new Exception("WellInfo table select error."); }
			table.Dispose();
			return info;
		}

		/// <summary>
		/// Returns all wells of a measurement, selecting every WellInfo column.
		/// </summary>
		public List<WellInfo> GetWellInfoList(int measurementID)
		{
			var conditions = new List<IColumnValue> { WellInfo.CMeasurementID.ToColumnValue(measurementID) };

			var columnList = WellInfo.GetColumnsInfo();
			var selectColumn = new List<string>();
			foreach (ColumnInfo info in columnList) { selectColumn.Add(info.Name); }

			return GetWellInfoList(selectColumn, CreateSelectWhere(conditions, ColumnConnectionEnum.AND));
		}

		/// <summary>
		/// Private reader for WellInfo; both branches also pass the well ID column name to Select.
		/// </summary>
		List<WellInfo> GetWellInfoList(List<string> columnList, string whereStr)
		{
			List<WellInfo> infoList = null;

			if (IsTransaction)
			{
				DataTable table;
				var ret = Select("WellInfo", out table, columnList, whereStr,
					new List<string> {WellInfo.CID.Name});
				if (ret)
				{
					infoList = WellInfo.GetInstance(table);
					table.Dispose();
				}
				if (ret == false || infoList == null) { throw new Exception("WellInfo table select error."); }
			}
			else
			{
				DbDataReader reader = Select("WellInfo", columnList, whereStr,
					new List<string> {WellInfo.CID.Name});
				infoList = WellInfo.GetInstance(reader);
				reader.Close();
				reader.Dispose();

				if (infoList == null) { throw new Exception("WellInfo table select error."); }
			}

			return infoList;
		}

		#endregion


		#region Gate
		/// <summary>
		/// Returns every gate, selecting all GateInfo columns with no WHERE clause.
		/// </summary>
		public List<GateInfo> GetGateInfo()
		{
			var columnInfoList = GateInfo.GetColumnsInfo();
			var selectColumn = new List<string>();
			foreach (ColumnInfo info in columnInfoList) { selectColumn.Add(info.Name); }
			return GetGateInfoList(selectColumn, null);
		}

		List<GateInfo> GetGateInfoList(List<string> columnList, string whereStr)
		{
			List<GateInfo> gateInfoList = null;

			if (IsTransaction)
			{
				DataTable table;
				var ret = Select("GateInfo", out table, columnList, whereStr);
				if (ret)
				{
					gateInfoList = GateInfo.GetInstance(table);
					table.Dispose();
				}
				if (ret == false || gateInfoList == null) { throw new Exception("GateInfo table select error."); }
			}
			else
			{
				DbDataReader reader = Select("GateInfo", columnList, whereStr);
				gateInfoList = GateInfo.GetInstance(reader);
				reader.Close();
				reader.Dispose();

				if (gateInfoList == null) { throw new Exception("GateInfo table select error."); }
			}

			return gateInfoList;
		}
		#endregion


		#region Statistics
		/// <summary>
		/// Returns every statistics row, selecting all StatisticsInfo columns with no WHERE clause.
		/// </summary>
		public List<StatisticsInfo> GetStatisticsInfo()
		{
			var columnInfoList = StatisticsInfo.GetColumnsInfo();
			var selectColumn = new List<string>();
			foreach (ColumnInfo info in columnInfoList) { selectColumn.Add(info.Name); }
			return GetStatisticsInfoList(selectColumn, null);
		}

		List<StatisticsInfo> GetStatisticsInfoList(List<string> columnList, string whereStr)
		{
			List<StatisticsInfo> infoList = null;

			if (IsTransaction)
			{
				DataTable table;
				var ret = Select("StatisticsInfo", out table, columnList, whereStr);
				if (ret)
				{
					infoList = StatisticsInfo.GetInstance(table);
					table.Dispose();
				}
				if (ret == false || infoList == null) { throw new Exception("GateInfo table select error."); }
			}
			else
			{
				DbDataReader reader = Select("StatisticsInfo", columnList, whereStr);
				infoList = StatisticsInfo.GetInstance(reader);
				reader.Close();
				reader.Dispose();

				if (infoList == null) { throw new Exception("GateInfo table select error."); }
			}

			return infoList;
		}
		#endregion


		#region Object

		/// <summary>
		/// Fetches one object by ID from the table for objName; when nothing matches it returns the
		/// shared ObjectData.NullObjectData rather than null, and if several match it takes the
		/// first.
		/// </summary>
		public ObjectData SelectObject(string objName, long id, bool getLink)
		{
			var conditions = new List<IColumnValue>
				{
					ObjectData.CID.ToColumnValue(id)
				};

			var objDatas = GetObjectDataList(objName, CreateSelectWhere(conditions, ColumnConnectionEnum.AND), getLink);

			if (objDatas.Count == 0) { return ObjectData.NullObjectData; }
			return objDatas.First();
		}

		/// <summary>
		/// Selects objects whose WellID is in wellIDs and whose TimePoint is in times, both IN
		/// conditions joined by AND; with wells 1 and 2 and times 0 and 5 an object must match one
		/// of each.
		/// </summary>
		public List<ObjectData> SelectObjectMultiInTimeInWell(string objName, int measurementID, List<int> wellIDs, List<int> times,
			bool getLink = false)
		{
			var conditions = new List<IColumnValue>
			{
				new SelectColumnValue(ObjectData.CWellID.Name, wellIDs, wellIDs.GetType(),
					SelectColumnValue.ConditionEnum.IN),
				new SelectColumnValue(ObjectData.CTimePoint.Name, times, times.GetType(),
					SelectColumnValue.ConditionEnum.IN)
			};

			return GetObjectDataList(objName, CreateSelectWhere(conditions, ColumnConnectionEnum.AND), getLink);
		}

		/// <summary>
		/// Selects objects whose ID is in the given list.
		/// </summary>
		public List<ObjectData> SelectObjectMultiInId(string objName, List<long> IDs, bool getLink = false)
		{
			var conditions = new List<IColumnValue>
			{
				new SelectColumnValue(ObjectData.CID.Name, IDs, IDs.GetType(), SelectColumnValue.ConditionEnum.IN)
			};

			return GetObjectDataList(objName, CreateSelectWhere(conditions, ColumnConnectionEnum.AND), getLink);
		}

		/// <summary>
		/// Same as the ID lookup, but filters on TrackID, so all objects of the listed tracks come
		/// back.
		/// </summary>
		public List<ObjectData> SelectObjectMultiInTrackId(string objName, List<long> IDs, bool getLink = false)
		{
			var conditions = new List<IColumnValue>
			{
				new SelectColumnValue(ObjectData.CTrackID.Name, IDs, IDs.GetType(), SelectColumnValue.ConditionEnum.IN)
			};

			return GetObjectDataList(objName, CreateSelectWhere(conditions, ColumnConnectionEnum.AND), getLink);
		}

		/// <summary>
		/// Selects the objects of one well at one time point, optionally limited to a gate and a z
		/// index. The well is found through a subquery on WellInfo by column, row and measurement
		/// instead of a known WellID.
		/// </summary>
		public List<ObjectData> SelectObjectInWell(string targetNodeName, string gateName, int measurementID, int column, int row,
			int timepoint, int? z, bool getLink)
		{
			var conditions = new List<IColumnValue>();
			conditions.Add(new SelectColumnValue(ObjectData.CWellID.Name,
				new RelationCondition
				{
					TableName = "WellInfo",
					RelationColumn = WellInfo.CID.Name,
					Conditions = new List<IColumnValue>
					{
						WellInfo.CColumn.ToColumnValue(column),
						WellInfo.CRow.ToColumnValue(row),
						WellInfo.CMeasurementID.ToColumnValue(measurementID)
					},
					Connection = ColumnConnectionEnum.AND
				},
				ObjectData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN));
			conditions.Add(ObjectData.CTimePoint.ToColumnValue(timepoint));
			
			// With a gate name, only objects whose ID appears in that gate's table are kept; the
			// table name comes from ObjectGateData.Table_Name for the node and gate, and the
			// subquery has no conditions of its own.
			if (gateName != null)
			{
				conditions.Add(new SelectColumnValue(ObjectData.CID.Name,
					new RelationCondition
					{
						TableName = ObjectGateData.Table_Name(targetNodeName, gateName),
						RelationColumn = ObjectGateData.CObjectID.Name,
						Conditions = null,
						Connection = ColumnConnectionEnum.AND
					},
					ObjectGateData.CObjectID.DataType, SelectColumnValue.ConditionEnum.IN
				));
			}

			// A null z leaves out the z condition, so objects at every z index are returned.
			if (z != null) { conditions.Add(ObjectData.CZIndex.ToColumnValue(z)); }

			return GetObjectDataList(targetNodeName, CreateSelectWhere(conditions, ColumnConnectionEnum.AND), getLink);
		}

		/// <summary>
		/// Like SelectObjectInWell but also filters on AreaIndex and has no gate filter; area, time
		/// point and the optional z are all joined by AND.
		/// </summary>
		public List<ObjectData> SelectObjectInArea(string objName, int measurementID, int column, int row, int area,
			int timepoint,	int? z, bool getLink)
		{
			var conditions = new List<IColumnValue>();
			conditions.Add(new SelectColumnValue(ObjectData.CWellID.Name,
				new RelationCondition
				{
					TableName = "WellInfo",
					RelationColumn = WellInfo.CID.Name,
					Conditions = new List<IColumnValue>
					{
						WellInfo.CColumn.ToColumnValue(column),
						WellInfo.CRow.ToColumnValue(row),
						WellInfo.CMeasurementID.ToColumnValue(measurementID)
					},
					Connection = ColumnConnectionEnum.AND
				},
				ObjectData.CWellID.DataType, SelectColumnValue.ConditionEnum.IN));

			conditions.Add(ObjectData.CAreaIndex.ToColumnValue(area));
			conditions.Add(ObjectData.CTimePoint.ToColumnValue(timepoint));

			if (z != null) { conditions.Add(ObjectData.CZIndex.ToColumnValue(z)); }

			return GetObjectDataList(objName, CreateSelectWhere(conditions, ColumnConnectionEnum.AND), getLink);
		}
		#endregion
	}
}
