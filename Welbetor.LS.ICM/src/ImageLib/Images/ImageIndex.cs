/*
 * Writes an XML log of captured images and builds the relative file paths that an image query
 * refers to. Open starts a document with an ImageIndex root element. Add appends one
 * MeasurementRecord element per cursor while the writer exists. Close, also reached through
 * Dispose, ends the document and releases the writer and stream. GetImageFileNames walks the well,
 * time point, channel and Z ranges. Each range comes from the cursor or, where the cursor leaves
 * it null, from the counts set by SetDimensionsRange and from the delegates. MakeZIndexes chooses
 * the Z numbers and whether the files sit in the projection folder, and ImageUtility turns each
 * combination into a folder and file name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Welbetor.LS.ICM.ImageLib.Images
{
    /// <summary>
    /// measurement record log(ImageIndex.xml)を取り扱うクラス
    /// </summary>
    public class ImageIndex: IDisposable
    {
        /// <summary>
        /// The stream and the writer are non-null together only between Open and Close. Add tests
        /// the writer and Close tests the stream, so calls outside that span do nothing.
        /// </summary>
        private StreamWriter stream = null;
        private XmlTextWriter xmlTexWriter = null;

        /// <summary>
        /// Composite format strings for string.Format. The timestamp keeps milliseconds and the UTC
        /// offset (for example +09:00). Positions keep one decimal, so 12.345 becomes "12.3".
        /// </summary>
        private static string DATETIME_FORMAT = "{0:yyyy-MM-ddTHH:mm:ss.fffzzz}";
        private static string UM_FORMAT = "{0:0.0}";

        /// <summary>
        /// Attribute names written by Add into every MeasurementRecord element.
        /// </summary>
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

        /// <summary>
        /// These are the fallback ranges GetImageFileNames uses for dimensions the cursor leaves
        /// null. SetDimensionsRange sets them together.
        /// </summary>
        private EFolderDividingMethod folderDividingMethod;

        private int wellCount;

        private int timepointIndexCount;

        private int zCount;
        private int chanelIndexMax;

        public EFolderDividingMethod FolderDividingMethod
        {
            get
            {
                return folderDividingMethod;
            }

            set
            {
                folderDividingMethod = value;
            }
        }

        public int WellCount
        {
            get
            {
                return wellCount;
            }

            set
            {
                wellCount = value;
            }
        }

        public int TimepointIndexCount
        {
            get
            {
                return timepointIndexCount;
            }

            set
            {
                timepointIndexCount = value;
            }
        }

        public int ZCount
        {
            get
            {
                return zCount;
            }

            set
            {
                zCount = value;
            }
        }

        public int ChanelIndexMax
        {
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
        /// Takes the preview well, preview field and channel index, and returns a ChannelInfo.
        /// MakeZIndexes reads its ZPosNoCollection and IsAll. It is called without a null check for
        /// every channel visited.
        /// </summary>
        public Func<int, int, int, ChannelInfo> GetZSlicesCountFromChannelIndexDelegate { get; set; }

        /// <summary>
        /// Returns the channel count for a well and field, or null to fall back to ChanelIndexMax.
        /// </summary>
        public  Func<int, int, int?> GetChannelIndexMaxFromSubItemDelegate { get; set; }

        /// <summary>
        /// Maps a well index to the well number used in folder and file names. It is called only
        /// when the cursor carries no WellNumber.
        /// </summary>
        public Func<int, int> GetWellNumberDelegate { get; set; }

        /// <summary>
        ///コンストラクタ
        /// </summary>
        public ImageIndex()
        {
        }

        /// <summary>
        /// ファイルからロードする（新規ファイル作成を想定）
        /// </summary>
        /// <param name="fileName"></param>
        public void Open(string fileName)
        {
            // OpenLogStream appends to an existing file. The declaration and root element written
            // below then follow whatever content the file already holds.
            stream = OpenLogStream(fileName);
            xmlTexWriter = new XmlTextWriter(stream);

            // フォーマットを Indented に指定します
            xmlTexWriter.Formatting = Formatting.Indented;

            // インデントに使用する文字数を 2 文字に指定します
            xmlTexWriter.Indentation = 2;

            // ドキュメントの開始を書き込みます
            xmlTexWriter.WriteStartDocument();

            //親のElement
            xmlTexWriter.WriteStartElement("ImageIndex");
        }

        /// <summary>
        /// ログファイル(xml)をオープンする.
        /// ファイルが存在しない時は新しく作る.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        private StreamWriter OpenLogStream(string fileName)
        {
            // An existing file is opened through FileInfo.AppendText. A new file is created with a
            // UTF-8 StreamWriter in append mode.
            if (File.Exists(fileName))
            {
                var file = new FileInfo(fileName);

                // Indocate to use existing file
                return file.AppendText();
            }


            return new StreamWriter(fileName, true, Encoding.UTF8);
        }

        /// <summary>
        /// ImagelogをViewer用のロードモードにする.
        /// </summary>
        public void OpenViewerMode(string filepath)
        {
            // With both cleared, Add and Close become no-ops for this instance.
            stream = null;
            xmlTexWriter = null;
        }

        /// <summary>
        /// ログを追加（Importの際に使用する）
        /// </summary>
        /// <param name="cursor"></param>
        public void Add(ImageCursor cursor)
        {
            // Without Open, the record is dropped without any error.
            if (xmlTexWriter != null)
            {
                xmlTexWriter.WriteStartElement("MeasurementRecord");

                // Attributeを記述します
                xmlTexWriter.WriteAttributeString(ATT_TYPE, "IMG");
                // The time stamp and the X, Y and Z positions are read through .Value, so the
                // cursor must carry them before Add is called.
                xmlTexWriter.WriteAttributeString(ATT_TIMESTAMP, string.Format(DATETIME_FORMAT, cursor.TimeStamp.Value));
                xmlTexWriter.WriteAttributeString(ATT_COLUMN, cursor.ColumnIndex.ToString());
                xmlTexWriter.WriteAttributeString(ATT_ROW, cursor.RowIndex.ToString());
                xmlTexWriter.WriteAttributeString(ATT_TIMEPOINTINDEX, cursor.TimePointIndex.ToString());
                xmlTexWriter.WriteAttributeString(ATT_FIELDINDEX, cursor.FieldIndex.ToString());
                xmlTexWriter.WriteAttributeString(ATT_ZPOSITIONINDEX, cursor.Zindex.ToString());
                xmlTexWriter.WriteAttributeString(ATT_CHANNELINDEX, cursor.ChannelNumber.ToString());
                xmlTexWriter.WriteAttributeString(ATT_X, string.Format(UM_FORMAT, cursor.XPos_um.Value));
                xmlTexWriter.WriteAttributeString(ATT_Y, string.Format(UM_FORMAT, cursor.YPos_um.Value));
                xmlTexWriter.WriteAttributeString(ATT_Z, string.Format(UM_FORMAT, cursor.ZPos_um.Value));
                // Mip and Sum are nullable (GetImageFileNames reads them with ??), so an unset
                // flag is written as an empty attribute value.
                xmlTexWriter.WriteAttributeString(ATT_MIP, cursor.Mip.ToString());
                xmlTexWriter.WriteAttributeString(ATT_SUM, cursor.Sum.ToString());
                xmlTexWriter.WriteAttributeString("UUID", cursor.GUID.ToString());
                // Nodeを記述します
                xmlTexWriter.WriteValue(cursor.FilePath);
                xmlTexWriter.WriteEndElement();
            }
        }

        /// <summary>
        /// カーソルに該当する画像ファイル名(フォルダ付き)の一覧を取得する.
        /// </summary>
        /// <param name="cursor"></param>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetImageFileNames(ImageCursor cursor)
        {
            // A null cursor dimension means the whole range. The field is not looped: only
            // cursor.FieldIndex, or 1, is used. Example: WellIndex null with WellCount 2,
            // TimePointIndex 3, ChannelIndex null with two channels, and Z positions {1,2}. That
            // gives 2×2×2 = 8 paths, all with T=3.
            var _rtn = new System.Collections.Generic.List<string>();

            // A WellCount of 0 makes wMax smaller than wMin, so the list comes back empty.
            var wMin = cursor.WellIndex ?? 1;
            var wMax = cursor.WellIndex ?? WellCount;
            for (var w = wMin; w <= wMax; w++)
            {
                // The preview indexes are used only for the channel and Z lookups. The names use
                // winfo and fMin.
                var previewW = cursor.PreviewWellIndex ?? w;
                // A WellNumber on the cursor puts the same well number into the names for every w.
                var winfo = cursor.WellNumber ?? GetWellNumberDelegate(w);

                var fMin = cursor.FieldIndex ?? 1;
                var previewF = cursor.PreviewFieldIndex ?? fMin;
                var tMin = cursor.TimePointIndex ?? 1;
                var tMax = cursor.TimePointIndex ?? TimepointIndexCount;
                for (var t = tMin; t <= tMax; t++)
                {
                    var cMin = cursor.ChannelIndex ?? 1;
                    // The channel count is taken from the preview well and field, not from w.
                    var cMax = cursor.ChannelIndex ?? GetChanelIndexMax(previewW, previewF);
                    for (var c = cMin; c <= cMax; c++)
                    {
                        bool isInMipFolder;
                        // The Z list and the folder choice depend on the channel, because each
                        // channel can have its own Z positions.
                        var zpos = MakeZIndexes(cursor, previewW, previewF, c, out isInMipFolder);

                        foreach (var z in zpos)
                        {
                            bool isMip = cursor.Mip ?? false;
                            bool isSum = cursor.Sum ?? false;
                            var fileName = ImageUtility.CreateCVFileName(winfo, fMin, t, z, c, isMip, isSum);
                            // Projection images go to a single folder. Other images go to a folder
                            // chosen by FolderDividingMethod.
                            var fnameWithFolder = System.IO.Path.Combine(ImageUtility.CreateCVFolderName(winfo, fMin, t, z, c, isInMipFolder, FolderDividingMethod), fileName);
                            _rtn.Add(fnameWithFolder);
                        }
                    }
                }
            }

            return _rtn;
        }

        /// <summary>
        /// ファイル名/ファイルフォルダ で使用するZポジションインデックスを作る.
        /// </summary>
        /// <param name="cursor">カーソル</param>
        /// <param name="w">プレビュー用ウェルインデックス</param>
        /// <param name="f">プレビュー用フィールドインデックス</param>
        /// <param name="channelIndex">チャンネルインデックス</param>
        /// <param name="isInMipFolder">MIPフォルダに格納される</param>
        /// <returns>Zポジション作成用のインデックス</returns>
        private int[] MakeZIndexes(ImageCursor cursor, int w, int f, int channelIndex, out bool isInMipFolder)
        {
            // Projection branch: not in preview, more than one Z position gives {0} in the
            // projection folder. With 0 or 1 positions the collection is used as is, in the normal
            // folder. In preview, ZMax 1 gives {1}, a single position is kept as is, and anything
            // else gives {0} in the projection folder.
            int[] _rtn; //最終的に保存されるであろうフォルダのマップ.
            if (cursor.Mip == true || cursor.Sum == true) //MIP Or sum
            {
                //MIP
                isInMipFolder = true;

                //mip 作成
                ChannelInfo zpos = GetZSlicesCountFromChannelIndexDelegate(w, f, channelIndex);
                _rtn = zpos.ZPosNoCollection;
                int cnt = _rtn.Length;
                if (cursor.IsPreviewMode == true && cursor.ZMax == 1)
                {
                    _rtn = new int[] { 1 };
                    isInMipFolder = false;
                }

                else if (cursor.IsPreviewMode == true && cnt == 1) // プレビュー時かつ1枚だけ撮影の時
                {
                    //Zスタックの場合はMIPもある前提であるが、プレビュー時および無いときは
                    isInMipFolder = false;
                }
                else if (cursor.IsPreviewMode == true)
                {
                    // new int[1] holds a single 0. When Sum is set, CreateCVFileName writes Z0 as
                    // "SUM".
                    _rtn = new int[1];
                    isInMipFolder = true;
                }
                else if (cnt > 1)
                {
                    //ファイル名に保存するZパラメーターは "0" となる
                    _rtn = new int[1];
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

                //Z指定、MIP 以外
                ChannelInfo zpos = GetZSlicesCountFromChannelIndexDelegate(w, f, channelIndex);
                var allPositions = zpos.ZPosNoCollection;

                // Non-projection branch with a fixed Zindex. It is used directly for IsAll or
                // preview. Otherwise it is treated as a 1-based position when ZMax equals the
                // position count, or kept only if it is one of the position numbers.
                if (cursor.Zindex != null)
                {
                    if (zpos.IsAll == true || cursor.IsPreviewMode == true)
                    {
                        _rtn = new int[] { cursor.Zindex.Value };
                    }
                    else if (cursor.ZMax == allPositions.Count())
                    {
                        //Z全指定
                        var index = cursor.Zindex.Value - 1;
                        // Example: positions {3,5,7} with Zindex 2 give {5}, and Zindex 4 gives an
                        // empty list.
                        if (index >= allPositions.Count())
                        {
                            _rtn = new int[0];
                        }
                        else
                        {
                            _rtn = new int[] { allPositions[index] };
                        }
                    }
                    else if (cursor.ZMax == allPositions.Count()) //Z固定
                    {
                        _rtn = new int[] { cursor.Zindex.Value };
                    }
                    else //XYZ各データ数以上の数値が指定されてきた場合
                    {
                        // Example: positions {3,5,7} with Zindex 5 give {5}, and Zindex 4 gives an
                        // empty list, so that channel adds no path.
                        _rtn = allPositions.Contains(cursor.Zindex.Value) ? new int[] { cursor.Zindex.Value } : new int[0];
                    }
                }
                else if (cursor.IsPreviewMode)
                {
                    // The preview lists 1 through ZMax, so ZMax must be set here. ZMax 3 gives
                    // {1,2,3}.
                    _rtn = Enumerable.Range(1, cursor.ZMax.Value).ToArray();
                }
                else
                {
                    _rtn = allPositions;
                }
            }
            return _rtn;
        }

        private int GetChanelIndexMax(int w, int f)
        {
            var _rtn = GetChannelIndexMaxFromSubItemDelegate(w, f);
            // A null from the delegate falls back to the count given to SetDimensionsRange.
            return _rtn ?? ChanelIndexMax;
        }

        private int GetWellNumber(int w)
        {
            var _rtn = GetWellNumberDelegate(w);
            return _rtn;
        }

        /// <summary>
        ///ファイルをクローズ
        /// </summary>
        public void Close()
        {
            // The root element is ended and the writer flushed and closed before the stream is
            // closed, so buffered XML reaches the file. Clearing both fields makes a second Close
            // or Dispose do nothing.
            if (stream != null)
            {
                //<<<親のElement閉じる
                xmlTexWriter.WriteEndElement();
                xmlTexWriter.WriteEndDocument();
                xmlTexWriter.Flush();
                xmlTexWriter.Close();
                xmlTexWriter = null;
                stream.Close();
                stream = null;
            }
        }

        /// <summary>
        /// IDisposable
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Call this before GetImageFileNames whenever the cursor may leave well, time point or
        /// channel null. A count of 0 yields no paths for that dimension.
        /// </summary>
        public void SetDimensionsRange(int wellCount, int timePointCount, int zPositionCount, int channelCount, EFolderDividingMethod folderDividingMethod)
        {
            WellCount = wellCount;
            TimepointIndexCount = timePointCount;
            ZCount = zPositionCount;
            ChanelIndexMax = channelCount;
            FolderDividingMethod = folderDividingMethod;
        }
    }
}
