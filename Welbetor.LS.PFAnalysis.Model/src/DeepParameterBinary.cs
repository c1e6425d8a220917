/*
 * Holds a trained model file as one Base64 string, together with a hash of that string that is
 * computed on first use, and reads the header that comes before the model data. The header is read
 * from a stream in a fixed order of length-prefixed strings, bytes, integers and floats, and the
 * version byte read first decides which later fields exist. RestoreBinaryHeaderBase feeds the
 * decoded Base64 bytes into that reader, and ValidationParameter feeds it a file. The result is a
 * HeaderInformation object whose fields keep their default values when the file version does not
 * include them. XML conversion writes either the full Base64 text or, in light data mode, only its
 * hash.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.PF.ModelCommon;
using System.IO;
using System.Text;
using System.Windows;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.ICM.Util;
using System.Windows.Media.Imaging;
using System.Collections.Generic;

namespace Welbetor.LS.PFAnalysis.Model
{
    /// <summary>
    /// 学習済みモデルのバイナリデータを格納するクラスです。
    /// </summary>
    [Serializable]
    public class DeepParameterBinary : ICloneable
    {
        /// <summary>
        /// 学習済みモデルのバイナリデータ文字列のハッシュコードを管理します。
        /// </summary>
        public string base64StrHashCode = null;
        /// <summary>
        /// 学習済みモデルのバイナリデータ文字列を管理します。
        /// </summary>
        public string base64Str;
        /// <summary>
        /// 学習済みモデルのバイナリデータの文字列のハッシュコードを取得、設定します。
        /// </summary>
        public string Base64StrHashCode
        {
            get
            {
                // The hash is computed on first read and then cached, and it stays null while
                // Base64Str is null.
                if (base64StrHashCode == null && Base64Str != null)
                {
                    base64StrHashCode = StringUtil.GetHashCode(Base64Str).ToString();
                }
                return base64StrHashCode;
            }
        }
        /// <summary>
        /// 学習済みモデルのバイナリデータの文字列を取得、設定します。
        /// </summary>
        public string Base64Str
        {
            get { return base64Str; }
            set
            {
                base64Str = value;
                // Clearing the cache makes the next read of Base64StrHashCode hash the new string
                // instead of returning the old value.
                base64StrHashCode = null;
            }
        }
        /// <summary>
        /// 本クラスのメタ情報
        /// </summary>
        public class HeaderInformation : ICloneable
        {
            /// <summary> エレメント名</summary>
            public const string Element_Name = "HeaderInformation";

            #region attribute field
            /// <summary>
            /// データ部の開始番地
            /// </summary>
            private int dataStartPosition;
            /// <summary>
            /// 学習済みモデルの構造種別
            /// </summary>
            private DeepLearningStructureType structureType;
            /// <summary>
            /// 構造バージョン
            /// </summary>
            private int structureVersion;
            /// <summary>
            /// 入力チャンネル数
            /// </summary>
            private int inputChannel;
            /// <summary>
            /// 3チャンネルのマージの有無(inputChannel==3の際のみ使用される)
            /// </summary>
            private bool isThreeChannelMerge;
            /// <summary>
            /// 出力チャンネル数
            /// </summary>
            private int outputChannel;
            /// <summary>
            /// 学習時の損失
            /// </summary>
            private float loss;
            /// <summary>
            /// 学習時のエポック数
            /// </summary>
            private int epock;
            /// <summary>
            /// 学習時の画像枚数
            /// </summary>
            private int imageNumber;
            /// <summary>
            /// 学習時のパート数
            /// </summary>
            private int dividedLearningImageNumber;
            /// <summary>
            /// 作成日時
            /// </summary>
            private string timeStampString;
            /// <summary>
            /// 学習済みモデル生成主体 
            /// </summary>
            private DeepParameterBinary.DeepParameterStamp deepParameterStamp;
            /// <summary> 最適化手法名 </summary>
            private string optimizer = "Unknown";
            /// <summary> ストップトリガー </summary>
            private int stopTrigger = -1;
            /// <summary> セーブトリガー </summary>
            private int saveTrigger = -1;
            /// <summary> バッチサイズ </summary>
            private int batchSize = -1;
            /// <summary> メモリ上にデータを保持して学習させた </summary>
            private bool dataOnMemory = false;
            /// <summary> 学習で使用したGPUのデバイスID (-2：未指定) </summary>
            private int gpu = -2;
            /// <summary> 学習で使用したGPUデバイスのメモリサイズ[MByte] (0以下：未指定) </summary>
            private int gpu_mem = -1;
            /// <summary> クロップ比率の最小値 0<x<=1，x<z の場合CropOperation.Generatorを使用 </summary>
            private float minCropRatio = -1;
            /// <summary> クロップ比率の最大値 0< x <=1，z<x の場合CropOperation.GeneratorRandomを使用 </summary>
            private float maxCropRatio = -1;
            /// <summary> 学習時の各クラスの正解ラベルのAnnotationを利用するかどうか (True=利用する) </summary>
            private bool useAnnotation = true;
            /// <summary> 学習時にLabelImageを利用したかどうか (True=利用した) </summary>
            private bool useLabelImage = true;
            /// <summary> 学習時にWeightMapを利用したかどうか (True=利用した) null=情報無し</summary>
            private bool? useWeightMap = null;//null=情報無し，true=利用した，false=利用していない
            /// <summary> 学習設定</summary>
            private TrainSetting trainSetting;
            /// <summary>
            /// 3チャンネルのマージの有無
            /// </summary>
            public bool IsThreeChannelMerge
            {
                // The file sets this only from version 4 onward, and the reader stores true for
                // older files.
                get { return this.isThreeChannelMerge; }
                set { this.isThreeChannelMerge = value; }
            }
            #endregion

            #region attribute property
            /// <summary>
            /// fileVersion
            /// 0：7.0.0.1～7.0.0.2、1：7.0.0.3～7.0.955
            /// 2/7.0.14.15: 7.0.0.955 ~ 9.2.13.34
            /// 3/7.1.13.15: 9.2.13.35 ~ 9.3.16.71
            /// 4: 9.3.16.72~9.3.16.72
            /// 5: 9.3.16.73~9.3.17.74
            /// 9.3.16.72: UseWeightMap 追加
            /// 9.3.16.72_1: InputChannel 追加(それ以前は入力チャンネル1固定ということにしてよいだろう)
            /// DisplayMemoryとModel側の.netbinary同士を比較するために、古いファンクションにある入力チャンネル数1固定の定義は、3だったところを1に変更した。
            /// Opt側で作成される.netbinary同士を比較するためには、3だったところを1に変更する必要がある。修正済み。
            /// 
            /// 9.3.17.07:AIAnnotationImageを入力する場合も対象とするか判定する方法を変更した。
            /// 
            /// </summary>
            public int FileVersion { get; set; } = -1;//7.0.0.2以前はメタデータ部の存在が無いので-1をデフォルト値とする

            /// <summary>
            /// データ部の開始番地
            /// </summary>
            public int DataStartPosition
            {
                // Taken from the int32 that follows the version byte. The header reader stores it
                // but never seeks to it.
                get
                {
                    return this.dataStartPosition;
                }
                set { this.dataStartPosition = value; }
            }
            /// <summary>
            /// 学習済みモデルの構造種別
            /// </summary>
            public DeepLearningStructureType StructureType
            {
                get { return this.structureType; }
                set { this.structureType = value; }
            }
            /// <summary>
            /// 構造バージョン
            /// </summary>
            public int StructureVersion
            {
                get { return this.structureVersion; }
                set { this.structureVersion = value; }
            }
            /// <summary>
            /// 入力チャンネル数
            /// </summary>
            public int InputChannel
            {
                // The file sets this only from version 4 onward, and the reader stores 3 for
                // earlier files. Use InputChannelCount to get a value that takes the file version
                // into account.
                get { return this.inputChannel; }
                set { this.inputChannel = value; }
            }
            /// <summary>
            /// 出力チャンネル数
            /// </summary>
            public int OutputChannel
            {
                get { return this.outputChannel; }
                set { this.outputChannel = value; }
            }
            /// <summary>
            /// 学習時の損失
            /// </summary>
            public float Loss
            {
                get { return this.loss; }
                set { this.loss = value; }
            }
            /// <summary>
            /// 学習時のエポック数
            /// </summary>
            public int Epock
            {
                get { return this.epock; }
                set { this.epock = value; }
            }
            /// <summary>
            /// 学習時の画像枚数
            /// </summary>
            public int LearningImageNumber
            {
                get { return this.imageNumber; }
                set { this.imageNumber = value; }
            }
            /// <summary>
            /// 学習時のパート数
            /// </summary>
            public int DividedLearningImageNumber
            {
                get { return this.dividedLearningImageNumber; }
                set { this.dividedLearningImageNumber = value; }
            }
            /// <summary>
            /// 作成日時
            /// </summary>
            public string TimeStampString
            {
                get { return this.timeStampString; }
                set { this.timeStampString = value; }
            }
            /// <summary>
            /// 学習済みモデル生成主体 
            /// </summary>
            public DeepParameterBinary.DeepParameterStamp DeepParameterStamp
            {
                get { return this.deepParameterStamp; }
                set { this.deepParameterStamp = value; }
            }
            /// <summary> 最適化手法名 </summary>
            public string Optimizer
            {
                // Stays "Unknown" unless the file version is 2 or later.
                get { return optimizer; }
                set { optimizer = value; }
            }
            /// <summary> ストップトリガー </summary>
            public int StopTrigger
            {
                // This value and the training values after it are read only for file version 3 and
                // later. Otherwise they keep their field defaults, such as -1, -2 for Gpu, or true
                // for UseAnnotation and UseLabelImage.
                get { return stopTrigger; }
                set { stopTrigger = value; }
            }
            /// <summary> セーブトリガー </summary>
            public int SaveTrigger
            {
                get { return saveTrigger; }
                set { saveTrigger = value; }
            }
            /// <summary> バッチサイズ </summary>
            public int BatchSize
            {
                get { return batchSize; }
                set { batchSize = value; }
            }
            /// <summary> メモリ上にデータを保持して学習させた </summary>
            public bool DataOnMemory
            {
                get { return dataOnMemory; }
                set { dataOnMemory = value; }
            }
            /// <summary> 学習で使用したGPUのデバイスID (-2：未指定) </summary>
            public int Gpu
            {
                get { return gpu; }
                set { gpu = value; }
            }
            /// <summary> 学習で使用したGPUデバイスのメモリサイズ[MByte] (0以下：未指定) </summary>
            public int Gpu_mem
            {
                get { return gpu_mem; }
                set { gpu_mem = value; }
            }
            /// <summary> クロップ比率の最小値 0<x<=1，x<z の場合CropOperation.Generatorを使用 </summary>
            public float MinCropRatio
            {
                get { return minCropRatio; }
                set { minCropRatio = value; }
            }
            /// <summary> クロップ比率の最大値 0< x <=1，z<x の場合CropOperation.GeneratorRandomを使用 </summary>
            public float MaxCropRatio
            {
                get { return maxCropRatio; }
                set { maxCropRatio = value; }
            }
            /// <summary> 学習時の各クラスの正解ラベルのAnnotationを利用するかどうか (True=利用する) </summary>
            public bool UseAnnotation
            {
                get { return useAnnotation; }
                set { useAnnotation = value; }
            }
            /// <summary> 学習時にLabelImageを利用したかどうか (True=利用した) </summary>
            public bool UseLabelImage
            {
                get { return useLabelImage; }
                set { useLabelImage = value; }
            }
            /// <summary> 学習時にWeightMapを利用したかどうか (True=利用した) null=情報無し</summary>
            public bool? UseWeightMap
            {
                // Stays null, meaning no information, for files before version 4.
                get { return useWeightMap; }
                set { useWeightMap = value; }
            }
            /// <summary> 学習設定</summary>
            public TrainSetting TrainSetting
            {
                // Null unless the file holds a non-empty training settings XML section.
                get { return trainSetting; }
                set { trainSetting = value; }
            }
            /// <summary> 学習データ画像の縮小一覧　len[枚数] { len[入力1，入力...，出力1，出力...，LabelImage，AIAnnotationImage，セグメーション1，セグメーション...，WeightMap] } </summary>
            public List<List<BitmapSource>> Imgs
            {
                // Empty unless the file holds images. Each inner list holds the thumbnails of one
                // training sample, in the order the file stores them.
                get { return imgs; }
                set { imgs = value; }
            }
            /// <summary>
            /// 入力チャンネルの説明
            /// </summary>
            public List<string> InputChannelDescriptions
            {
                // The reader replaces the whole list only when the file gives at least one
                // description, and otherwise the empty list remains.
                get { return inputChannelDescriptions; }
                set { inputChannelDescriptions = value; }
            }
            /// <summary>
            /// 出力チャンネルの説明
            /// </summary>
            public List<string> OutputChannelDescriptions
            {
                get { return outputChannelDescriptions; }
                set { outputChannelDescriptions = value; }
            }
            /// <summary>
            /// Read only from file version 5, and -1 otherwise.
            /// </summary>
            public float ObjectSize_um
            {
                get { return objectSize_um; }
                set { objectSize_um = value; }
            }
            /// <summary>
            /// Also read only from file version 5, and -1 otherwise.
            /// </summary>
            public int ObjectSize_pixel
            {
                get { return objectSize_pixel; }
                set { objectSize_pixel = value; }
            }
            #endregion

            /// <summary>
            /// 入力チャンネル数
            /// Binaryファイルの情報を優先する
            /// </summary>
            public int InputChannelCount
            {
                get
                {
                    // Example: a version 2 header with three input descriptions gives 3, and one
                    // with no descriptions gives 1. Version 4 and later return the stored
                    // InputChannel. A header not read from a file keeps FileVersion at -1 and so
                    // also returns InputChannel.
                    if(FileVersion == 0)
                    {
                        return 1;
                    }
                    else if (FileVersion == 1 || FileVersion == 2 || FileVersion== 3)
                    {
                        // 学習済みモデルの入力チャンネル数はAnnotationをR/Gチャンネルに埋め込んだ場合を考慮して
                        // 入力画像数とした。例えば入力画像はグレーでも入力チャンネル数は1ではなく3とした。
                        // 本来であれば、旧バージョンでもメタデータを表示する画面があるので、そこに記載されている
                        // InputChannelDescriptionで情報を知らせるべき。このメソッドを使うべきでないと思われる。
                        if (InputChannelDescriptions.Count > 0)
                        {
                            return InputChannelDescriptions.Count;
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        return this.InputChannel;
                    }
                }
            }

            virtual public object Clone()
            {
                // MemberwiseClone shares the two description lists and the strings with the
                // source, so only TrainSetting and the thumbnails become separate copies.
                var clo = this.MemberwiseClone() as HeaderInformation;
                clo.TrainSetting = this.TrainSetting?.Clone() as TrainSetting;
                clo.Imgs = new List<List<BitmapSource>>();
                foreach (var srcs in imgs)
                {
                    var srcs_clo = new List<BitmapSource>();
                    clo.Imgs.Add(srcs_clo);
                    foreach (var src in srcs)
                    {
                        // BitmapSource.Clone makes a modifiable copy of each image, so the clone
                        // owns its own thumbnails.
                        srcs_clo.Add(src.Clone() as BitmapSource);
                    }
                }
                return clo;
            }
            /// <summary> 学習データ画像の縮小一覧　len[枚数] { len[入力1，入力...，出力1，出力...，LabelImage，AIAnnotationImage，セグメーション1，セグメーション...，WeightMap] } </summary>
            private List<List<BitmapSource>> imgs = new List<List<BitmapSource>>();
            /// <summary>
            /// 入力チャンネルの説明
            /// </summary>
            private List<string> inputChannelDescriptions = new List<string>();
            /// <summary>
            /// 出力チャンネルの説明
            /// </summary>
            private List<string> outputChannelDescriptions = new List<string>();
            /// <summary>
            /// 対象物の大きさ
            /// 当初は入力画像の解像度から換算して求めていたが切り出し可能にするとモデルに依存することになる。
            /// </summary>
            private float objectSize_um = -1;
            /// <summary>
            /// The pixel value that goes with objectSize_um, where -1 means the value was not read
            /// from the file.
            /// </summary>
            private int objectSize_pixel = -1;
        }
        /// <summary>
        /// 学習済みモデル生成主体と関連番号
        /// </summary>
        public enum DeepParameterStamp : int
        {
            /// <summary>  標準モデル </summary>
            Welbetor_Developer = 0,  //標準モデル  
            /// <summary> 技術トレーニングモデル </summary>
            Welbetor_Supporter = 1,  //技術トレーニングモデル
            /// <summary> ユーザ特注モデル </summary>
            User = 2                 //ユーザ特注モデル
        }

        /// <summary>
        /// ファイルパスからバイナリデータを取得する。
        /// </summary>
        /// <param name="path">ファイルパス</param>
        /// <returns>文字列</returns>
        public static DeepParameterBinary GetDeepParameterBinary(string path)
        {
            // Reads the whole file into memory and encodes it. File.ReadAllBytes throws if the
            // file cannot be read, and no header check is done here.
            return new DeepParameterBinary()
            {
                Base64Str = Convert.ToBase64String(File.ReadAllBytes(path))
            };
        }

        /// <summary>
        /// Returns true only when the header can be read and its structure type is in
        /// targetStructure. info holds the parsed header even when the type is not accepted, and it
        /// is null when the file is missing or reading throws.
        /// </summary>
        public static bool ValidationParameter(string path, HashSet<DeepLearningStructureType> targetStructure, out HeaderInformation info)
        {
            info = null;
            // A missing file returns false with info null, and nothing is opened.
            if (!File.Exists(path)) { return false; }
            bool ret = true;
            try
            {
                // ファイルストリームを開いて、ヘッダー情報を読み込む。
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    // Only the header is read from the stream, and the model data after it is left
                    // unread.
                    info = ReadBinaryHeaderBase(fs);
                    ret = targetStructure.Contains(info.StructureType);
                    fs.Close();
                }
            }
            catch
            {
                // Any exception, such as an unknown structure name or a stream that ends early,
                // becomes a false result.
                ret = false;
                info = null;
            }

            return ret;
        }

        /// <summary>
        /// ストリームから学習済みモデルのヘッダー情報を読み込む。
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static HeaderInformation ReadBinaryHeaderBase(Stream stream)
        {
            Encoding enc = Encoding.UTF8;
            // leaveOpen is true, so disposing the reader leaves the caller's stream open for the
            // caller to dispose. Numbers are read little-endian, and each string is an int32 byte
            // length followed by that many UTF-8 bytes.
            using (var reader = new BinaryReader(stream, enc, true))
            {
                // The layout begins with one version byte and an int32 data start position, and
                // every later section depends on that version.
                int file_version = reader.ReadByte();
                int data_start_position = reader.ReadInt32();
                if (file_version >= 0)
                {
                    // Version 0 files stop after the common part, so their stamp, optimizer,
                    // training values and descriptions keep their defaults.
                    HeaderInformation info = ReadBinaryHeaderCommonPart(enc, reader, file_version, data_start_position);
                    if (file_version >= 1)
                    {
                        int deepParameterStamp = reader.ReadInt32();
                        // The int32 is cast without a range check, so values outside the enum are
                        // kept as they are.
                        info.DeepParameterStamp = (DeepParameterStamp)deepParameterStamp;
                        if (file_version >= 2)
                        {
                            int len = reader.ReadInt32();
                            // The optimizer name uses the same format of an int32 length followed
                            // by UTF-8 bytes as the other strings.
                            string optimizer = enc.GetString(ReadBytesWithinStream(reader, len));
                            info.Optimizer = optimizer;
                        }
                        if (file_version >= 3)
                        {
                            info.StopTrigger = reader.ReadInt32();
                            info.SaveTrigger = reader.ReadInt32();
                            info.BatchSize = reader.ReadInt32();
                            // Each flag is stored as one byte, and only 255 means true, while any
                            // other value gives false.
                            info.DataOnMemory = (reader.ReadByte() == 255);
                            info.Gpu = reader.ReadInt32();
                            info.Gpu_mem = reader.ReadInt32();
                            // Crop ratios are single-precision floats, and their field default of
                            // -1 stays when the file has none.
                            info.MinCropRatio = reader.ReadSingle();
                            info.MaxCropRatio = reader.ReadSingle();
                            info.UseAnnotation = (reader.ReadByte() == 255);
                            info.UseLabelImage = (reader.ReadByte() == 255);
                            if (file_version >= 4) { info.UseWeightMap = (reader.ReadByte() == 255); }
                        }
                        // An int32 is consumed here and its value discarded. It must still be read
                        // so that the following sections start at the right position.
                        reader.ReadInt32();
                        ReadBinaryHeaderBaseForCSharp(enc, reader, info);
                    }
                    reader.Close();
                    reader.Dispose();
                    return info;
                }
                reader.Close();
                reader.Dispose();
            }
            return null;
        }

        /// <summary>
        /// 学習済みモデルのバイナリデータよりヘッダー情報の共通部分を取得する。
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>ヘッダー情報</returns>
        private static HeaderInformation ReadBinaryHeaderCommonPart(Encoding enc, BinaryReader reader, int file_version, int data_start_position)
        {
            // 保存構造種別名
            int len_structre_type = reader.ReadInt32();
            // The structure type is stored as a UTF-8 name, and Enum.Parse throws for text that is
            // neither a member name nor a number.
            string structure_type_name = enc.GetString(ReadBytesWithinStream(reader, len_structre_type));
            DeepLearningStructureType struct_type = (DeepLearningStructureType)Enum.Parse(typeof(DeepLearningStructureType), structure_type_name);
            // 保存構造のバージョン
            int struct_ver = reader.ReadByte();
            // 入力チャンネル数
            int inputChCount = 3;
            // Before version 4 the file has no channel fields, so three input channels and merging
            // are assumed.
            bool isThreeChannelMerge = true;
            if (file_version >= 4)
            {
                inputChCount = reader.ReadByte();
                // ３チャンネル入力モードのマージの有無
                isThreeChannelMerge = (reader.ReadByte() == 255);
            }
            // 出力チャンネル数
            int outputChCount = reader.ReadByte();
            // 損失
            float loss = reader.ReadSingle();
            // 学習時のエポック数
            int epock = reader.ReadInt32();
            // 学習時の画像枚数
            int imageNumber = reader.ReadInt32();
            // 学習時のパート数
            int dividedLearningImageNumber = reader.ReadInt32();
            // 保存時の時刻
            int timeStampLen = reader.ReadInt32();
            // FileVersion is stored in the header so that later code, such as the object size
            // check and InputChannelCount, can branch on it.
            string timeStamp = enc.GetString(ReadBytesWithinStream(reader, timeStampLen));
            return new HeaderInformation
            {
                FileVersion = file_version,
                DataStartPosition = data_start_position,
                StructureVersion = struct_ver,
                StructureType = struct_type,
                LearningImageNumber = imageNumber,
                DividedLearningImageNumber = dividedLearningImageNumber,
                InputChannel = inputChCount,
                IsThreeChannelMerge = isThreeChannelMerge,
                OutputChannel = outputChCount,
                Loss = loss,
                Epock = epock,
                TimeStampString = timeStamp
            };
        }

        /// <summary>
        /// 学習済みモデルのバイナリデータよりヘッダー情報とモデルの画像の縮小画像を取得する。
        /// </summary>
        /// <param name="reader"></param>
        /// <returns>ヘッダー情報</returns>
        private static void ReadBinaryHeaderBaseForCSharp(Encoding enc, BinaryReader reader, HeaderInformation info)
        {
            // Reads four count-prefixed or length-prefixed sections in a fixed order: input
            // descriptions, output descriptions, training settings XML and thumbnails. The object
            // size follows for version 5 and later. A count of zero or less skips that section's
            // content and keeps the default.
            int len;
            // 入力チャンネルの順番の説明
            len = reader.ReadInt32();
            if (len > 0)
            {
                var inputChannelList = new List<string>();
                for (int cnt = 0; cnt < len; cnt++)
                {
                    // Each description is an int32 byte length followed by that many UTF-8 bytes.
                    int length = reader.ReadInt32();
                    string inputChannelKind = enc.GetString(ReadBytesWithinStream(reader, length));
                    inputChannelList.Add(inputChannelKind);
                }
                // The list is replaced only when the count is positive. A header with no
                // descriptions therefore keeps an empty list, which InputChannelCount treats as
                // one channel for versions 1 to 3.
                info.InputChannelDescriptions = inputChannelList;
            }
            // 出力チャンネルの順番の説明
            len = reader.ReadInt32();
            if (len > 0)
            {
                var outputChannelList = new List<string>();
                for (int cnt = 0; cnt < len; cnt++)
                {
                    int length = reader.ReadInt32();
                    string outputChannelKind = enc.GetString(ReadBytesWithinStream(reader, length));
                    outputChannelList.Add(outputChannelKind);
                }
                info.OutputChannelDescriptions = outputChannelList;
            }
            // 学習設定の文字列。9.2.0.6
            len = reader.ReadInt32();
            if (len > 0)
            {
                // XElement.Parse throws on malformed XML, and ValidationParameter turns that into
                // a false result.
                XElement element = XElement.Parse(enc.GetString(ReadBytesWithinStream(reader, len)));
                info.TrainSetting = TrainSetting.GetInstance(element);
            }
            // 学習データ画像の縮小一覧
            len = reader.ReadInt32();
            if (len > 0)
            {
                var imgs = new List<List<BitmapSource>>();
                info.Imgs = imgs;
                for (int i = 0; i < len; i++)
                {
                    var serial = new List<BitmapSource>();
                    imgs.Add(serial);
                    // Each sample starts with its own image count, followed by each image as an
                    // int32 size and then the JPEG bytes.
                    var count = reader.ReadInt32();
                    for (int cnt = 0; cnt < count; cnt++)
                    {
                        int size = reader.ReadInt32();
                        var s = new MemoryStream(ReadBytesWithinStream(reader, size));
                        // BitmapCacheOption.OnLoad decodes the pixels at once, which lets the
                        // memory stream be disposed on the next line. Only the first frame is
                        // kept.
                        var img = new JpegBitmapDecoder(s, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                        s.Dispose();
                        serial.Add(img);
                    }
                }
            }
            // 対象物の大きさ
            if (info.FileVersion >= 5)
            {
                // Object size is present only from version 5, as a float in micrometres followed
                // by an int32 in pixels.
                info.ObjectSize_um = reader.ReadSingle();
                info.ObjectSize_pixel = reader.ReadInt32();
            }
        }

        /// <summary>
        /// ストリームの残りバイト数を超えない範囲で指定バイト数を読み込む。
        /// </summary>
        private static byte[] ReadBytesWithinStream(BinaryReader reader, int count)
        {
            Stream stream = reader.BaseStream;
            // The count is clamped only for seekable streams: with 50 bytes requested and 10 left,
            // 10 are read. In every case BinaryReader.ReadBytes returns a shorter array at the end
            // of the stream instead of throwing, while a negative count is passed on unchanged and
            // makes it throw.
            if (count > 0 && stream.CanSeek)
            {
                // Math.Max keeps the remainder at zero if the position is past the end.
                long remaining = Math.Max(0L, stream.Length - stream.Position);
                if (count > remaining)
                {
                    count = (int)remaining;
                }
            }
            return reader.ReadBytes(count);
        }

        /// <summary>
        /// 学習済みモデルバイナリよりヘッダー情報を復元する。
        /// </summary>
        public static HeaderInformation RestoreBinaryHeaderBase(DeepParameterBinary binary)
        {
            if (binary == null)
            {
                return null;
            }

            // Requires base64Str to hold real Base64 model data. A value stored in light data mode
            // is hash text, and a null or non-Base64 string makes Convert.FromBase64String throw.
            var binaryarray = Convert.FromBase64String(binary.base64Str);
            MemoryStream ms = new MemoryStream(binaryarray);

            var ret = ReadBinaryHeaderBase(ms);
            ms.Dispose();
            return ret;
        }

        /// <summary>
        /// 2つのモデルの入力チャンネル数と出力チャンネル数の一致判定をする。
        /// </summary>
        public static bool? CheckInputChAndOutputCh(HeaderInformation item1, HeaderInformation item2)
        {
            // Returns null when either header is missing, so callers can tell an unknown result
            // from a mismatch.
            if (item1 == null || item2 == null) { return null; }
            // 入力チャネル数
            var part1_1 = item1.InputChannelCount;
            // InputChannelCount is used instead of InputChannel, so headers from different file
            // versions are compared by a count that takes their version into account. Example: a
            // version 2 header with three descriptions and a version 4 header with InputChannel 3
            // match.
            var part1_2 = item2.InputChannelCount;
            var retbool = part1_1 == part1_2;

            // 出力チャネル数
            var part2_1 = item1.OutputChannel;
            var part2_2 = item2.OutputChannel;
            // Both the input and the output counts must match for a true result.
            if (part2_1 != part2_2) { retbool = false; }

            return retbool;
        }

        /// <summary>
        /// オブジェクトを複製する。
        /// </summary>
        /// <returns>複製したオブジェクト</returns>
        public virtual object Clone()
        {
            // The shallow copy shares the Base64 string and the cached hash, and both are
            // immutable.
            return this.MemberwiseClone() as DeepParameterBinary;
        }


        /// <summary>
        /// xml要素からオブジェクトを取得する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <returns>オブジェクト</returns>
        public static DeepParameterBinary GetInstance(XElement element, bool lightDataMode = false)
        {
            DeepParameterBinary parameter = new DeepParameterBinary();
            parameter.SetValuesFromXElement(element, PFSchemaUtil.NS, lightDataMode);
            return parameter;
        }

        /// <summary>
        /// xml要素を取得する。
        /// </summary>
        /// <returns>xml要素</returns>
        public virtual XElement GetElement(string elementName, bool lightDataMode = false)
        {
            // In light data mode only the hash text is written, so the model data cannot be
            // restored from that XML.
            return new XElement(PFSchemaUtil.NS + elementName)
            {
                Value = lightDataMode ? Base64StrHashCode : Base64Str
            };
        }

        /// <summary>
        /// xml要素からオブジェクトの属性を設定する。
        /// </summary>
        /// <param name="element">xml要素</param>
        /// <param name="ns">名前空間</param>
        protected void SetValuesFromXElement(XElement element, XNamespace ns, bool lightDataMode)
        {
            // In light data mode Base64Str holds hash text computed from the element text rather
            // than model data. It can be used for comparison, but not with
            // RestoreBinaryHeaderBase.
            this.Base64Str = lightDataMode ? StringUtil.GetHashCode(element.Value).ToString() : element.Value;
        }

        /// <summary>
        /// 学習済みモデルのバイナリデータよりヘッダー情報を復元する。
        /// </summary>
        public HeaderInformation RestoreBinaryHeaderBase()
        {
            return RestoreBinaryHeaderBase(this);
        }
    }
}
