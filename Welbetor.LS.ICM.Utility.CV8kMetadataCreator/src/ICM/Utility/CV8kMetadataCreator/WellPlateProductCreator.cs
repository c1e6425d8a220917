/*
 * Turns a sample container description into a WellPlateProduct (.wpp) record, converting the
 * decimal millimetre and microlitre values to double. Create fills the common header, then
 * branches. A Microplate supplies every grid and well value directly. Any other container goes
 * through SetParameterFromOther, which chains four helpers: grid counts, plate size, pitch and
 * margins, then well geometry. Each later helper uses the counts and plate size computed before
 * it. For these containers the grid is the container's own wells multiplied by the distinct
 * positions and sites in the optional sample holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.BTS.Measurement.Data;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using DBCoord = Welbetor.LS.ICM.Models.ModelData.Primitive.Coord<decimal>;

namespace Welbetor.LS.ICM.Utility.CV8kMetadataCreator
{
	// ****************************************************************************
	/// <summary>
	/// WellPlateProductオブジェクトの生成クラス
	/// </summary>
	// ****************************************************************************
	internal class WellPlateProductCreator
	{
		/// <summary>
		/// WellPlateProductオブジェクトの生成
		/// </summary>
		/// <param name="container">SampleContainerオブジェクト</param>
		/// <param name="attachment">Attachmentオブジェクト</param>
		/// <param name="sampleHolder">AdditionalAttachmentオブジェクト</param>
		/// <returns>WellPlateProductオブジェクト</returns>
		public static WellPlateProduct Create(SampleContainer container, Attachment attachment, AdditionalAttachment sampleHolder)
		{
			// Header values shared by both branches. Name holds the ProductID text, while
			// ProductID is parsed from ID_Number.
			WellPlateProduct wpp = new WellPlateProduct()
			{
				Version = 1.0M,
				Name = container.ProductID,
				ProductID = WellPlateProductCreator.GetProductID(container.ID_Number),
				Manufacturer = container.Manufacturer,
				BottomHeight = (double)container.BottomOffset_mm,
				BottomThickness = (double)container.CoverGlassThickness_mm,
				BottomMaterial = WellPlateProductCreator.GetCoverGlassMaterial(container.CoverGlassMaterial),
			};
			// Microplate is tested first. Other containers that implement IWellHandling still take
			// the derived path, where the sample holder can multiply their grid.
			if (container is Microplate)
			{
				WellPlateProductCreator.SetParameterFromMicroPlate(wpp, container as Microplate);
			}
			else
			{
				WellPlateProductCreator.SetParameterFromOther(wpp, container, attachment, sampleHolder);
			}		
			return wpp;
		}

		/// <summary>
		/// ProductID取得
		/// </summary>
		/// <param name="idNumber">ID_Number</param>
		/// <returns>ID_Number</returns>
		public static int GetProductID(string idNumber)
		{
			int productID;
			// A non-numeric or null ID gives 1. For example, "96" gives 96 and "A12" gives 1.
			if (int.TryParse(idNumber, out productID) == false)
			{
				productID = 1;
			}
			return productID;
		}

		/// <summary>
		/// CoverGlassMaterial→BottomMaterial変換
		/// </summary>
		/// <param name="type">MaterialType</param>
		/// <returns>BottomMaterial</returns>
		public static string GetCoverGlassMaterial(MaterialType type)
		{
			// Every material other than Glass maps to Plastic.
			if (type == MaterialType.Glass)
			{
				return "Glass";
			}
			return "Plastic";
		}

		/// <summary>
		/// ShapeType,ShapeEnum→WellShape変換
		/// </summary>
		/// <param name="type">ShapeTypeのstring or ShapeEnumのstring</param>
		/// <returns>WellShape</returns>
		public static string GetShape(string type)
		{
			// Matches by enum member name from either ShapeType or ShapeEnum. Any other text, such
			// as an unknown shape, falls back to Round.
			if (type == ShapeType.Round.ToString() || type == ShapeEnum.Circle.ToString())
			{
				return "Round";
			}
			else if (type == ShapeType.Rectangle.ToString() || type == ShapeEnum.Rectangle.ToString())
			{
				return "Rectangle";
			}
			return "Round";
		}
		
		/// <summary>
		/// MicroPlateからSetting情報取得
		/// </summary>
		/// <param name="container">SampleContainerオブジェクト</param>
		/// <param name="wpp">WellPlateProductオブジェクト</param>
		private static void SetParameterFromMicroPlate(WellPlateProduct wpp, Microplate container)
		{
			// Every value comes straight from the microplate's own fields, with no holder or
			// attachment involved.
			wpp.Width = (double)container.Width_mm;
			wpp.Depth = (double)container.Depth_mm;
			wpp.Height = (double)container.Height_mm;
			wpp.Columns = container.ColumnCount;
			wpp.Rows = container.RowCount;
			wpp.ColumnPitch = (double)container.ColumnPitch_mm;
			wpp.RowPitch = (double)container.RowPitch_mm;
			wpp.LeftMargin = (double)container.LeftMargin_mm;
			wpp.TopMargin = (double)container.TopMargin_mm;
			wpp.WellTopWidth = (double)container.WellTopWidth_mm;
			wpp.WellTopHeight = (double)container.WellTopHeight_mm;
			wpp.WellBottomWidth = (double)container.WellBottomWidth_mm;
			wpp.WellBottomHeight = (double)container.WellBottomHeight_mm;
			wpp.WellVolume = (double)container.WellVolume_ul;
			wpp.WellShape = WellPlateProductCreator.GetShape(container.WellShape.ToString());
		}
		
		/// <summary>
		/// その他種類のContainerからSetting情報取得
		/// </summary>
		/// <param name="container">SampleContainerオブジェクト</param>
		/// <param name="wpp">WellPlateProductオブジェクト</param>
		/// <param name="attachment">attachmentオブジェクト</param>
		/// <param name="sampleHolder">AdditionalAttachmentオブジェクト</param>
		private static void SetParameterFromOther(WellPlateProduct wpp, SampleContainer container, Attachment attachment, AdditionalAttachment sampleHolder)
		{
			int col, row;
			// The counts come first because plate size, pitch and well size for non-plate
			// containers are all derived from them.
			WellPlateProductCreator.GetColumnsAndRows(container, sampleHolder, out col, out row);
			wpp.Columns = col;
			wpp.Rows = row;

			double width, depth, height;
			WellPlateProductCreator.GetPlateSize(col, row, container, attachment, out width, out depth, out height);
			wpp.Width = width;
			wpp.Depth = depth;
			wpp.Height = height;

			double pitchColumns, pitchRows, leftMargin, topMargin;
			WellPlateProductCreator.GetWellLocation(col, row, width, depth, container, out pitchColumns, out pitchRows, out leftMargin, out topMargin);
			wpp.ColumnPitch = pitchColumns;
			wpp.RowPitch = pitchRows;
			wpp.LeftMargin = leftMargin;
			wpp.TopMargin = topMargin;

			double topWidth, topHeight, bottomWidth, bottomHeight, volume;
			string shape;
			WellPlateProductCreator.GetWellInfo(col, row, width, depth, container, attachment, sampleHolder, out topWidth, out topHeight, out bottomWidth, out bottomHeight, out volume, out shape);
			wpp.WellTopWidth = topWidth;
			wpp.WellTopHeight = topHeight;
			wpp.WellBottomWidth = bottomWidth;
			wpp.WellBottomHeight = bottomHeight;
			wpp.WellVolume = volume;
			wpp.WellShape = shape;
		}
		
		/// <summary>
		/// SampleHolderから実相分存在するColumn、Rowの数を取得
		/// </summary>
		/// <param name="container">SampleContainerオブジェクト</param>
		/// <param name="sampleHolder">AdditionalAttachmentオブジェクト</param>
		/// <param name="col">ColumnCount</param>
		/// <param name="row">RowCount</param>
		private static void GetColumnsAndRows(SampleContainer container, AdditionalAttachment sampleHolder, out int col, out int row)
		{
			// A container without IWellHandling counts as a single 1 x 1 well.
			int columns = (container is IWellHandling) ? (container as IWellHandling).ColumnCount : 1;
			int rows = (container is IWellHandling) ? (container as IWellHandling).RowCount : 1;
			// Each multiplier defaults to 1, so a missing holder or empty sets leave the
			// container's counts unchanged.
			int columnSH = 1, rowSH = 1, columnSW = 1, rowSW = 1;
			if (sampleHolder != null)
			{
				HashSet<int> sampleHolderColumns = new HashSet<int>();
				HashSet<int> sampleHolderRows = new HashSet<int>();
				HashSet<decimal> siteColumns = new HashSet<decimal>();
				HashSet<decimal> siteRows = new HashSet<decimal>();
				// The hash sets count distinct values, so several holders in the same column add
				// only one column.
				foreach (HolderInfo holderInfo in sampleHolder.HolderInfoList)
				{
					sampleHolderColumns.Add(holderInfo.WellColumn);
					sampleHolderRows.Add(holderInfo.WellRow);
					if (holderInfo.ContainerSites != null)
					{
						foreach (ContainerSite containerSite in holderInfo.ContainerSites)
						{
							// Sites are counted by the distinct X and Y values of their origins,
							// so sites aligned in a column share one X value.
							siteColumns.Add(((DBCoord)containerSite.Origine).X);
							siteRows.Add(((DBCoord)containerSite.Origine).Y);
						}
					}
				}
				columnSH = (sampleHolderColumns.Count > 0) ? sampleHolderColumns.Count : 1;
				rowSH = (sampleHolderRows.Count > 0) ? sampleHolderRows.Count : 1;
				columnSW = (siteColumns.Count > 0) ? siteColumns.Count : 1;
				rowSW = (siteRows.Count > 0) ? siteRows.Count : 1;
			}
			// Example: a 2 x 1 container, holder columns {1, 2, 3}, holder rows {1} and site X
			// values {0, 10} give col = 3 * 2 * 2 = 12 and row = 1 * 1 * 1 = 1.
			col = columnSH * columns * columnSW;
			row = rowSH * rows * rowSW;
		}
		
		/// <summary>
		/// Plateのサイズ取得
		/// </summary>
		/// <param name="container">SampleContainerオブジェクト</param>
		/// <param name="attachment">Attachmentオブジェクト</param>
		/// <param name="width">Width</param>
		/// <param name="depth">Depth</param>
		/// <param name="height">Height</param>
		private static void GetPlateSize(int columns, int rows, SampleContainer container, Attachment attachment, out double width, out double depth, out double height)
		{
			// The height stays at 12 for dishes and other containers; only IWellHandling
			// containers supply their own.
			height = 12;
			if (container is IWellHandling)
			{
				IWellHandling wellHandling = container as IWellHandling;
				// Scales the container size by the multiplied grid. Example: Width_mm 80 with
				// ColumnCount 4 and 8 columns gives 160.
				width = (double)((decimal)columns * wellHandling.Width_mm / wellHandling.ColumnCount);
				depth = (double)((decimal)rows * wellHandling.Depth_mm / wellHandling.RowCount);
				height = (double)(container as IWellHandling).Height_mm;
			}
			else if (container is Dish)
			{
				// Each position takes one outer diameter, so 3 columns of 35 mm dishes give 105.
				width = (double)(columns * (container as Dish).OuterDiameter_mm);
				depth = (double)(rows * (container as Dish).OuterDiameter_mm);
			}
			else
			{
				// Uses the lens access window of the first attachment holder and ignores the
				// counts.
				width = (double)((DBCoord)attachment.HolderInfoList[0].LensAccessWindowSize).X;
				depth = (double)((DBCoord)attachment.HolderInfoList[0].LensAccessWindowSize).Y;
			}
		}
		
		/// <summary>
		/// WellのPitch及びMargin取得
		/// </summary>
		/// <param name="columns">Columns数</param>
		/// <param name="rows">Rows数</param>
		/// <param name="width"> Plate幅</param>
		/// <param name="depth">Plate奥行</param>
		/// <param name="container">SampleContainerオブジェクト</param>
		/// <param name="columnPitch">ColumnPitch</param>
		/// <param name="rowPitch">RowPitch</param>
		/// <param name="leftMargin">LeftMargin</param>
		/// <param name="topMargin">TopMargin</param>
		private static void GetWellLocation(int columns, int rows, double width, double depth, SampleContainer container, out double columnPitch, out double rowPitch, out double leftMargin, out double topMargin)
		{
			if (container is IWellHandling)
			{
				// The container's own pitch and margins are kept even when the holder has
				// multiplied the grid.
				columnPitch = (double)(container as IWellHandling).ColumnPitch_mm;
				rowPitch = (double)(container as IWellHandling).RowPitch_mm;
				leftMargin = (double)(container as IWellHandling).LeftMargin_mm;
				topMargin = (double)(container as IWellHandling).TopMargin_mm;

			}
			else
			{
				// Otherwise the wells fill the plate evenly with no margins. A width of 160 over 8
				// columns gives a pitch of 20.
				columnPitch = width / (double)columns;
				rowPitch = depth / (double)rows;
				leftMargin = 0;
				topMargin = 0;
			}

		}
		
		/// <summary>
		/// Wellの情報を取得
		/// </summary>
		/// <param name="columns">Columns数</param>
		/// <param name="rows">Rows数</param>
		/// <param name="width">Plate幅</param>
		/// <param name="depth">Plate奥行</param>
		/// <param name="container">SampleContainerオブジェクト</param>
		/// <param name="attachment">attachmentオブジェクト</param>
		/// <param name="sampleHolder">AdditionalAttachmentオブジェクト</param>
		/// <param name="topWidth">WellTopWidth</param>
		/// <param name="topHeight">WellTopHeight</param>
		/// <param name="bottomWidth">WellBottomWidth</param>
		/// <param name="bottomHeight">WellBottomHeight</param>
		/// <param name="wellVolume">WellVolume</param>
		/// <param name="wellShape">WellShape_名前はProductCreatorに合わせた</param>
		private static void GetWellInfo(int columns, int rows, double width, double depth, SampleContainer container, Attachment attachment, AdditionalAttachment sampleHolder, out double topWidth, out double topHeight, out double bottomWidth, out double bottomHeight, out double wellVolume, out string wellShape)
		{
			if (container is IWellHandling)
			{
				topWidth = (double)(container as IWellHandling).WellTopWidth_mm;
				topHeight = (double)(container as IWellHandling).WellTopHeight_mm;
				bottomWidth = (double)(container as IWellHandling).WellBottomWidth_mm;
				bottomHeight = (double)(container as IWellHandling).WellBottomHeight_mm;
				wellVolume = (double)(container as IWellHandling).WellVolume_ul;
				wellShape = WellPlateProductCreator.GetShape((container as IWellHandling).WellShape.ToString());
			}
			else
			{
				// The top opening is one grid cell, and the volume is set to 0 for every
				// non-IWellHandling container.
				topWidth = width / (double)columns;
				topHeight = depth / (double)rows;
				wellVolume = 0;
				if (container is Dish)
				{
					// A dish uses its observable circle for the bottom and is always Round.
					bottomWidth = (double)(container as Dish).ObservableCircleDiameter_mm;
					bottomHeight = (double)(container as Dish).ObservableCircleDiameter_mm;
					wellShape = "Round";
				}
				else
				{
					bottomWidth = width / (double)columns;
					bottomHeight = depth / (double)rows;
					// The shape comes from the first sample holder entry when a sample holder is
					// given, and otherwise from the first attachment holder.
					HolderInfo holderInfo = (sampleHolder != null) ? sampleHolder.HolderInfoList.First() : attachment.HolderInfoList.First();
					wellShape = WellPlateProductCreator.GetShape(holderInfo.Shape.ToString());
				}
				
			}
		}

	}
	
}
