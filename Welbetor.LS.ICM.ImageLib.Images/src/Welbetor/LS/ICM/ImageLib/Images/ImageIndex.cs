/*
 * Keeps an XML index of image files and derives expected image paths. Open loads any records
 * already in the file, truncates it, writes them back under one ImageIndex root and keeps an
 * XmlTextWriter open. Add appends a record through AddRecord, which reopens the cached file and
 * retries on failure. Close writes the end tags and flushes. Add does nothing until Open has
 * cached a file name, or after Close clears it. GetImageFileNameDic does not read the index; it
 * builds relative paths from cursor filters, the counts from SetDimensionsRange and three
 * delegates the caller must assign.
 */
namespace Welbetor.LS.ICM.ImageLib.Images;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Threading;


public class ImageIndex : IDisposable
{
	public EFolderDividingMethod FolderDividingMethod { 
		get{
			return folderDividingMethod;
		}
		set{
			folderDividingMethod = value;
		}
	}

	public int WellCount { 
		get
		{
			return wellCount;
		}
		set
		{
			wellCount = value;
		}
	}

	public int TimepointIndexCount { 
		get
		{
			return timepointIndexCount;
		}
		set
		{
			timepointIndexCount = value;
		}
	}
	public int ZCount { 
		get
		{
			return zCount;
		}
		set
		{
			zCount = value;
		}
	}
	public int ChanelIndexMax { 
		get
		{
			return chanelIndexMax;
		}
		set
		{
			chanelIndexMax = value;
		}
	}

	/// <summary>
	/// Called with (row, field, channel); MakeZIndexes reads the ZPosNoCollection and IsAll of the
	/// returned ChannelInfo.
	/// </summary>
	public Func<int, int, int, ChannelInfo> GetZSlicesCountFromChannelIndexDelegate { get; set; }

	/// <summary>
	/// A null result makes GetChanelIndexMax fall back to ChanelIndexMax.
	/// </summary>
	public Func<int, int, int?>  GetChannelIndexMaxFromSubItemDelegate { get; set; }

	// 引数は wellIndex
	public Func<int, int> GetWellNumberDelegate { get; set; }

	/// <summary>
	/// Any exception is swallowed after Close, so the caller gets no error; a later Add retries
	/// through the private Open only if filename_cache is still set.
	/// </summary>
	public void Open(string fileName)
	{
		try
		{
			var records = new List<XElement>();
			stream = OpenFileStream(fileName, records);
			xmlTexWriter = new XmlTextWriter(stream);
			xmlTexWriter.Formatting = Formatting.Indented;
			xmlTexWriter.Indentation = 2;
			xmlTexWriter.WriteStartDocument();
			xmlTexWriter.WriteStartElement("ImageIndex");
			// Old records are written first, so new records follow them inside the same root.
			records.ForEach(r => r.WriteTo(xmlTexWriter));
		}
		catch
		{
			Close();
		}
	}

	/// <summary>
	/// Used by AddRecord when the writer is null; with no cached name it does nothing and the
	/// following write fails.
	/// </summary>
	private void Open()
	{
		if (this.filename_cache != null)
		{
			this.Open(filename_cache);
		}
	}

	private StreamWriter OpenFileStream(string fileName, List<XElement> records)
	{
		filename_cache = fileName;

		// An existing file is read and rewritten, so Open writes its records back under the one
		// ImageIndex root instead of adding a second root to the same file.
		if (File.Exists(fileName))
		{
			records.AddRange(XDocument.Load(fileName).Root.Elements());
		}
		// append is false, so the file is truncated; this must come after the Load above or the
		// existing records would be lost. Records sit in the 64 KB buffer until Close flushes.
		return new StreamWriter(fileName, false, System.Text.Encoding.UTF8, BUFSIZE);
	}

	/// <summary>
	/// Clears the writer and the stream without writing end tags, so Close then does nothing.
	/// filename_cache is kept, so a later Add reopens that file.
	/// </summary>
	public void OpenViewerMode(string filepath)
	{
		stream = null;
		xmlTexWriter = null;
	}

	/// <summary>
	/// After every retry has failed, the last exception from AddRecord is rethrown.
	/// </summary>
	public void Add(ImageCursor cursor)
	{
		Exception ex;
		if (this.filename_cache != null)
        {
			if (!AddRecord(AddRecordFromImageCursor, cursor, out ex))
			{
				throw ex;
			}
		}
	}

	public void Add(XElement element)
	{
		Exception ex;
		if (this.filename_cache != null)
        {
			if (!AddRecord(AddRecordFromXElement, element, out ex))
			{
				throw ex;
			}
		}
	}

	#region AddRecord
	/// <summary>
	/// Uses the current culture's formatting; the offset comes from the timestamp's kind.
	/// </summary>
	private static string DATETIME_FORMAT = "{0:yyyy-MM-ddTHH:mm:ss.fffzzz}";

	/// <summary>
	/// One decimal place, e.g. 12.345 gives "12.3"; the decimal separator follows the current
	/// culture.
	/// </summary>
	private static string UM_FORMAT = "{0:0.0}";

	private static string ATT_TYPE = "Type";

	private static string ATT_COLUMN = "Column";

	private static string ATT_ROW = "Row";

	private static string ATT_TIMESTAMP = "Time";

	private static string ATT_TIMEPOINTINDEX = "TimePoint";

	private static string ATT_FIELDINDEX = "FieldIndex";

	private static string ATT_ZPOSITIONINDEX = "ZIndex";

	private static string ATT_CHANNELINDEX = "Ch";

	private static string ATT_X = "X";

	private static string ATT_Y = "Y";

	private static string ATT_Z = "Z";

	private static string ATT_MIP = "Mip";

	private static string ATT_SUM = "Sum";

	private void AddRecordFromImageCursor(ImageCursor cursor)
	{
		// TimeStamp and the X/Y/Z positions are nullable; a null value throws here, before the
		// record is started, and triggers the AddRecord retry.
		string time = string.Format(DATETIME_FORMAT, cursor.TimeStamp.Value);
		string x = string.Format(UM_FORMAT, cursor.XPos_um.Value);
		string y = string.Format(UM_FORMAT, cursor.YPos_um.Value);
		string z = string.Format(UM_FORMAT, cursor.ZPos_um.Value);
		// Each record is one MeasurementRecord element whose attributes hold the indexes and
		// positions, with the file path as its text.
		xmlTexWriter.WriteStartElement("MeasurementRecord");
		xmlTexWriter.WriteAttributeString(ATT_TYPE, "IMG");
		xmlTexWriter.WriteAttributeString(ATT_TIMESTAMP, time);
		xmlTexWriter.WriteAttributeString(ATT_COLUMN, cursor.ColumnIndex.ToString());
		xmlTexWriter.WriteAttributeString(ATT_ROW, cursor.RowIndex.ToString());
		xmlTexWriter.WriteAttributeString(ATT_TIMEPOINTINDEX, cursor.TimePointIndex.ToString());
		xmlTexWriter.WriteAttributeString(ATT_FIELDINDEX, cursor.FieldIndex.ToString());
		xmlTexWriter.WriteAttributeString(ATT_ZPOSITIONINDEX, cursor.Zindex.ToString());
		// The Ch attribute holds ChannelNumber, not ChannelIndex.
		xmlTexWriter.WriteAttributeString(ATT_CHANNELINDEX, cursor.ChannelNumber.ToString());
		xmlTexWriter.WriteAttributeString(ATT_X, x);
		xmlTexWriter.WriteAttributeString(ATT_Y, y);
		xmlTexWriter.WriteAttributeString(ATT_Z, z);
		xmlTexWriter.WriteAttributeString(ATT_MIP, cursor.Mip.ToString());
		xmlTexWriter.WriteAttributeString(ATT_SUM, cursor.Sum.ToString());
		xmlTexWriter.WriteAttributeString("UUID", cursor.GUID.ToString());
		xmlTexWriter.WriteValue(cursor.FilePath);
		xmlTexWriter.WriteEndElement();
	}

	private void AddRecordFromXElement(XElement xe)
	{
		xe.WriteTo(xmlTexWriter);
	}

	/// <summary>
	/// Makes up to maxRetry attempts; after each failure it closes, restores the cached name,
	/// sleeps retryWait ms and retries. With the defaults that is 5 attempts and about 500 ms of
	/// waiting. error ends as the last exception, or null on success.
	/// </summary>
	private bool AddRecord<T>(Action<T> writeAction, T param, out Exception error, int maxRetry = 5, int retryWait = 100)
    {
		int retryCount = 0;
		bool succeed = false;

		do
		{
			try
			{
				error = null;
				// Reopens after an earlier failure or after OpenViewerMode. With no cached name
				// the write below throws, and that attempt counts as a failure.
				if (xmlTexWriter == null)
				{
					Open();
				}
				writeAction(param);
				succeed = true;
			}
			catch (Exception ex)
			{
				// Close clears filename_cache, so it is restored here and the Open on the next
				// attempt reopens the cached file.
				string cachedName = filename_cache;
				Close();
				filename_cache = cachedName;
				Thread.Sleep(retryWait);
				retryCount++;
				error = ex;
			}
		}
		while (!succeed && (retryCount < maxRetry));
		return succeed;
	}
	#endregion

	/// <summary>
	/// The values come in the dictionary's enumeration order.
	/// </summary>
	public List<string> GetImageFileNames(ImageCursor cursor)
	{
		var dic = GetImageFileNameDic(cursor);
		return dic.Values.ToList();
	}

	/// <summary>
	/// A null cursor filter means the full range: wells 1..WellCount, time points
	/// 1..TimepointIndexCount, channels 1..the channel max. For example, with WellIndex null,
	/// WellCount 2 and TimePointIndex 3, it covers wells 1 and 2 at time point 3 only.
	/// </summary>
	public Dictionary<ImageCursor, string> GetImageFileNameDic(ImageCursor cursor)
	{
		var dic = new Dictionary<ImageCursor, string>();

		int wellIndexMin = cursor.WellIndex ?? 1;
		int WellIndexMax = cursor.WellIndex ?? WellCount;

		for (int wellIndex = wellIndexMin; wellIndex <= WellIndexMax; wellIndex++)
		{
			// PreviewWellIndex, when set, replaces the loop index as the well passed to the
			// delegates.
			int row = cursor.PreviewWellIndex ?? wellIndex;
			int wellNumber;
			try
			{
                // A cursor WellNumber overrides the delegate. If the delegate throws, or is null
                // and the call throws, that well is skipped.
                wellNumber = cursor.WellNumber ?? GetWellNumberDelegate(wellIndex);
			}
            catch
			{
                continue;
            }

            int fieldIndexMin = cursor.FieldIndex ?? 1;
			// Only fieldIndexMin goes into names; fieldIndexMax is used only as the field passed
			// to the delegates.
			int fieldIndexMax = cursor.PreviewFieldIndex ?? fieldIndexMin;

			int timePointMin = cursor.TimePointIndex ?? 1;
			int timePointMax = cursor.TimePointIndex ?? TimepointIndexCount;

			for (int timePointIndex = timePointMin; timePointIndex <= timePointMax; timePointIndex++)
			{
				int chanelIndexMin = cursor.ChannelIndex ?? 1;
				int chanelIndexMax = cursor.ChannelIndex ?? GetChanelIndexMax(row, fieldIndexMax);

				for (int channelIndex = chanelIndexMin; channelIndex <= chanelIndexMax; channelIndex++)
				{
					// MakeZIndexes may return an empty array, and then the channel adds no entry.
					foreach (var zpos in MakeZIndexes(cursor, row, fieldIndexMax, channelIndex, out bool isInMipFolder))
					{
						int w = wellNumber;
						int f = fieldIndexMin;
						int t = timePointIndex;
						int c = channelIndex;
						int z = zpos;
						bool mip = cursor.Mip ?? false;
						bool sum = cursor.Sum ?? false;

						// E.g. w=12, f=1, t=2, z=5, c=3 without Sum gives
						// "W0012F0001T0002Z005C3.tif".
						string fileName = ImageUtility.CreateCVFileName(w, f, t, z, c, mip, sum);
						// isInMipFolder selects the Projection folder. Otherwise the dividing
						// method does, e.g. ByWell gives Image/Well0012.
						fileName = Path.Combine(ImageUtility.CreateCVFolderName(w, f, t, z, c, isInMipFolder, FolderDividingMethod), fileName);
						// The key's WellIndex holds the well number w, not the loop's well index.
						ImageCursor newCursor = new ImageCursor
						{
							WellIndex = w,
							FieldIndex = f,
							TimePointIndex = t,
							ChannelIndex = c,
							Zindex = z,
							Mip = mip,
							Sum = sum,
						};
						// Dictionary.Add throws if an equal key is already present.
						dic.Add(newCursor, fileName);
					}
				}
			}
		}
		return dic;
	}

	/// <summary>
	/// For Mip or Sum, z 0 marks one projection image in the Projection folder, except in preview
	/// with ZMax 1 or a single slice. For example, Sum outside preview with slices {1,2,3} gives
	/// {0}. Otherwise a given Zindex is checked against the channel's slices, and with no Zindex
	/// the channel's slices are used, or 1..ZMax in preview.
	/// </summary>
	private int[] MakeZIndexes(ImageCursor cursor, int well, int field, int channelIndex, out bool isInMipFolder)
	{
		int[] zIndexes;
		if (cursor.Mip == true || cursor.Sum == true)
		{
			var channelInfo = GetZSlicesCountFromChannelIndexDelegate(well, field, channelIndex);
			zIndexes = channelInfo.ZPosNoCollection;
			int zsliceCount = zIndexes.Length;
			if (cursor.IsPreviewMode == true && cursor.ZMax == 1)
			{
				zIndexes = new int[] { 1 };
				isInMipFolder = false;
			}
			else if (cursor.IsPreviewMode == true && zsliceCount == 1)
			{
				isInMipFolder = false;
			}
			else if (cursor.IsPreviewMode == true)
            {
				// A new int[1] holds the single value 0, which CreateCVFileName writes as "SUM"
				// when Sum is set.
				zIndexes = new int[1];
				isInMipFolder = true;
			}
			else if (zsliceCount > 1)
			{
				zIndexes = new int[1];
				isInMipFolder = true;
			}
			else
			{
				isInMipFolder = false;
			}
		}
		else
		{
			isInMipFolder = false;
			var channelInfo = GetZSlicesCountFromChannelIndexDelegate(well, field, channelIndex);
			var zsliceIndex = channelInfo.ZPosNoCollection;

			if (cursor.Zindex != null)
			{
				if (channelInfo.IsAll == true || cursor.IsPreviewMode == true)
				{
					zIndexes = new int[] { cursor.Zindex.Value };
				}
				else if (cursor.ZMax == zsliceIndex.Count())
				{
					int index = cursor.Zindex.Value - 1;
					if (index >= zsliceIndex.Count())
                    {
						zIndexes = new int[0];// up over zsliceIndex list
                    }
					else
                    {
						zIndexes = new int[] { zsliceIndex[index] };
                    }
				}
				else if (zsliceIndex.Contains(cursor.Zindex.Value))
				{
					zIndexes = new int[] { cursor.Zindex.Value };
				}
				else
				{
					zIndexes = new int[0];
				}
			}
			else
			{
				if (cursor.IsPreviewMode)
				{
					// ZMax.Value throws if ZMax is null.
					zIndexes = Enumerable.Range(1, cursor.ZMax.Value).ToArray();
				}
				else
				{
					zIndexes = zsliceIndex;
				}
			}
		}
		return zIndexes;
	}

	private int GetChanelIndexMax(int well, int field)
	{
		var max = GetChannelIndexMaxFromSubItemDelegate(well, field);
		if (max == null)
        {
			return ChanelIndexMax;
		}
		else
        {
			return (int)max;
		}
	}

	private int GetWellNumber(int well)
	{
		return GetWellNumberDelegate(well);
	}

	/// <summary>
	/// filename_cache is cleared first, so further Add calls are ignored. The first end call closes
	/// the ImageIndex root opened in Open. Does nothing when no stream is open, so a second call is
	/// harmless, and any error while closing is swallowed.
	/// </summary>
	public void Close()
	{
		if (stream != null)
		{
			try
			{
				filename_cache = null;
				using (stream)
				{
					using (xmlTexWriter)
					{
						xmlTexWriter.WriteEndElement();
						xmlTexWriter.WriteEndDocument();
						xmlTexWriter.Flush();
					}
					xmlTexWriter = null;
				}
				stream = null;
			}
			catch
			{
			}
		}
	}

	private string filename_cache = null;

	private StreamWriter stream = null;

	private int BUFSIZE = 1024 * 64;

	public void Dispose()
	{
		Close();
	}

	XmlTextWriter xmlTexWriter = null;

	/// <summary>
	/// Sets the upper bounds that GetImageFileNameDic uses when a cursor filter is null, and the
	/// folder layout used for file paths.
	/// </summary>
	public void SetDimensionsRange(int wellCount, int timePointCount, int zPositionCount, int channelCount, EFolderDividingMethod folderDividingMethod)
    {
		WellCount = wellCount;
		TimepointIndexCount = timePointCount;
		ZCount = zPositionCount;
		ChanelIndexMax = channelCount;
		FolderDividingMethod = folderDividingMethod;
	}

	private EFolderDividingMethod folderDividingMethod;

	private int wellCount;
	private int timepointIndexCount;
	private int zCount;
	private int chanelIndexMax;
}
