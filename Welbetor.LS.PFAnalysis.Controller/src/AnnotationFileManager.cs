/*
 * Keeps an in-memory index of a training setting's annotation records, keyed by seven integers:
 * block, well, row, column, F, T and Z index. Intialize must run first: it stores the setting,
 * folder and Dispatcher, fills annotationFileDic from the setting's AnnotationFileList, and loads
 * each Annotation from disk under the same key into annotationDic. Later calls look up, add,
 * relabel, delete and save through both dictionaries, which are filled and emptied together by
 * Intialize, AppendAnnoation and RemoveAnnotation. Static helpers build file names from the same
 * indices. Relabeling also rewrites segmentation PNG pixels and raises ProgressChanged, on the
 * Dispatcher when one is set.
 */
using System;
using System.Windows;
using MeasurementMetaDataManager;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Welbetor.LS.PFAnalysis.Model;

namespace Welbetor.LS.PFAnalysis.Controller
{
    /// <summary>
    /// Trainセッティング内のAnnotation.xml管理クラス
    /// </summary>
    public class AnnotationFileManager
    {
        #region Events
        /// <summary>
        /// 進捗バーの状態を通知する際に使用するデリゲートを定義します
        /// </summary>
        public event Action<Double> ProgressChanged = delegate { };
        #endregion

        /// <summary>
        /// annotationファイルを管理する辞書
        /// </summary>
        Dictionary<Tuple<int, int, int, int, int,int,int>, AnnotationFile> annotationFileDic = new Dictionary<Tuple<int, int, int, int, int,int,int>, AnnotationFile>();

        /// <summary>
        /// annotationファイルの中身を管理する辞書
        /// </summary>
        Dictionary<Tuple<int, int, int, int, int, int, int>, Annotation> annotationDic = new Dictionary<Tuple<int, int, int, int, int,int,int>, Annotation>();

        #region Properties

        /// <summary>
        /// トレーニングセッティング情報．
        /// </summary>
        TrainSetting trainSetting;

        /// <summary>
        /// 対象axisデータ
        /// </summary>
        public TrainSetting TrainSetting
        {
            get { return trainSetting; }
            set { trainSetting = value; }
        }

        /// <summary>
        /// 対象axisデータ
        /// </summary>
        public AnnotationFileList Source
        {
            // Reads through trainSetting on every access, so it throws NullReferenceException
            // until TrainSetting has been assigned; Intialize assigns it before enumerating
            // Source.
            get { return trainSetting.AnnotationFileList; }
        }

        /// <summary>
        /// 実際のマウント先のパス
        /// </summary>
        string mappedPath;

        /// <summary>
        /// 実際のマウント先のパス
        /// </summary>
        public string MappedPath
        {
            get { return mappedPath; }
            set { mappedPath = value; }
        }

        /// <summary>
        /// 親Dispatcher
        /// </summary>
        Dispatcher dispatcher;
        /// <summary>
        /// 親Dispatcher
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return dispatcher; }
            set { dispatcher = value; }
        }
        #endregion

        #region Controler
        /// <summary>
        /// PFレシピを格納するフォルダを初期化する関数
        /// </summary>
        /// <param name="trainSetting"></param>
        /// <param name="parametersetFolderPath"></param>
        public void Intialize(TrainSetting trainSetting, string parametersetFolderPath, Dispatcher dispatcher)
        {
            // These three assignments must come before the loops, because Source and the later
            // load paths depend on them.
            TrainSetting = trainSetting;
            MappedPath = parametersetFolderPath;
            Dispatcher = dispatcher;

            //annotaitonFileDicを初期化
            foreach (AnnotationFile file in Source)
            {
                // Keys must be unique across the list, because Dictionary.Add throws
                // ArgumentException on a duplicate. The same happens on a second call on one
                // instance, since nothing here clears the dictionaries first.
                var key = MakeKey(file);
                annotationFileDic.Add(key, file);
            }

            //annotationDicを初期化
            foreach (var item in this.annotationFileDic)
            {
                var key = item.Key;
                var file = item.Value;
                // file.Path is relative to the mapped folder, for example an entry made by
                // AppendAnnoation joins "annotation" and the XML name under
                // parametersetFolderPath.
                var path = Path.Combine(parametersetFolderPath, file.Path);
                Annotation annotation = Annotation.Load(path);
                annotationDic.Add(key, annotation);
            }
        }

        /// <summary>
        /// キーの作成(アノテーションファイル用)
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        Tuple<int, int, int, int, int, int,int> MakeKey(int blockID,int wellID,int row,int colmun,int f_index,int t_index,int z_index)
        {
            // Key order is block, well, row, column, F, T, Z. Tuple compares its items by value,
            // so keys built separately from equal numbers find the same entry.
            return new Tuple<int, int, int, int, int,int,int>(blockID,  wellID, row, colmun, f_index, t_index, z_index);
        }

        /// <summary>
        /// キーの作成(アノテーションファイル用)
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        Tuple<int, int, int, int, int, int,int> MakeKey(AnnotationFile a)
        {
            return new Tuple<int, int, int, int, int, int, int>(a.BlockID, a.WellID, a.Row, a.Column, a.FIndex, a.TIndex, a.ZIndex);
        }

        /// <summary>
        /// Annotationファイル名を作成する。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        public static string CreateAnnotationFileName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            // The well ID is not part of the name, and T comes before F here, unlike in the key.
            // Example: block 1, row 2, column 3, T 0, F 5, Z 0 gives
            // "B0001R02C03T0000F0005Z0000.xml". D4 and D2 only pad, so larger numbers make a
            // longer name rather than being cut.
            return "B" + blockID.ToString("D4")
                + "R" + row.ToString("D2")
                + "C" + colmun.ToString("D2")
                + "T" + t_index.ToString("D4")
                + "F" + f_index.ToString("D4") + "Z" + z_index.ToString("D4")
                + ".xml";
        }

        /// <summary>
        /// 撮像画像ファイル名を作成する。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        public static string CreateImageSourceFileName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index, Channel ch)
        {
            // With a Z projection set, the projection's enum name replaces the padded Z index.
            // Example: row 2, column 3, T 0, F 5, channel 1, no projection gives
            // "R02C03T0000F0005C01Z0000", with no block and no extension.
            var zIndex = ch.ZProjection == ProjectionType.None ? z_index.ToString("D4") : ch.ZProjection.ToString();
            return "R" + row.ToString("D2")
                + "C" + colmun.ToString("D2")
                + "T" + t_index.ToString("D4")
                + "F" + f_index.ToString("D4") + "C" + ch.Number.ToString("D2") + "Z" + zIndex;
        }

        /// <summary>
        /// Common stem for the segmentation, label and weightmap names, built without block, well
        /// or channel. Example: row 2, column 3, T 0, F 5, Z 0 gives "R02C03T0000F0005Z0000".
        /// </summary>
        private static string CreateSourceFileBaseName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            return "R" + row.ToString("D2") 
             + "C" + colmun.ToString("D2") 
             + "T" + t_index.ToString("D4") 
             + "F" + f_index.ToString("D4") + "Z" + z_index.ToString("D4");
        }

        /// <summary>
        /// SegmentationImageソースファイル名を作成する。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        public static string CreateSegmentationImageSourceFileName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            return CreateSourceFileBaseName(blockID, wellID, row, colmun, f_index, t_index, z_index) + ".png";
        }

        /// <summary>
        /// Labelソースファイル名を作成する。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        public static string CreateLabelSourceFileName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            // The label name and the weightmap name both append ".tif" to the same stem, so they
            // come out identical for the same indices.
            return CreateSourceFileBaseName(blockID, wellID, row, colmun, f_index, t_index, z_index) + ".tif";
        }

        /// <summary>
        /// Weightmapソースファイル名を作成する。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        public static string CreateWeightmapSourceFileName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            return CreateSourceFileBaseName(blockID, wellID, row, colmun, f_index, t_index, z_index) + ".tif";
        }

        /// <summary>
        /// 指定したデータに該当するアノテーション情報があるか調べる
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        public bool HasAnnotationFile(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            // Only annotationFileDic is consulted. Callers can check here before AppendAnnoation,
            // whose Add throws for indices already present.
            var key = MakeKey(blockID, wellID, row, colmun, f_index, t_index, z_index);
            return annotationFileDic.ContainsKey(key);
        }

        /// <summary>
        /// アノテーション要素をannotationFileDicとannotationDicに追加する
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="wellName"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        public void AppendAnnoation(int blockID, int wellID, int row, int colmun, string wellName, int f_index, int t_index, int z_index)
        {
            var annotationFileName = CreateAnnotationFileName(blockID, wellID, row, colmun, f_index, t_index, z_index);
            // The path is relative to the mapped folder, inside an "annotation" subfolder, and is
            // later joined with MappedPath when saving or deleting.
            var annotationFile = new AnnotationFile()
            {
                BlockID = blockID,
                Column = colmun,
                Row = row,
                WellID = wellID,
                WellName = wellName,
                FIndex = f_index,
                TIndex = t_index,
                ZIndex = z_index,
                Path = Path.Combine("annotation", annotationFileName)
            };
            // Source.Add runs before the dictionary adds, so an exception from a duplicate key
            // still leaves the new entry in the setting's list.
            Source.Add(annotationFile);

            // This annotation starts empty and exists only in memory until SaveAnnotation writes
            // it.
            var annotation = new Annotation();

            var key = MakeKey(annotationFile);
            annotationFileDic.Add(key, annotationFile);
            annotationDic.Add(key, annotation);
        }

        /// <summary>
        /// 指定したデータに該当するアノテーションファイル情報, アノテーション情報を返す
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        Tuple<AnnotationFile, Annotation> GetAnnotationFileAndAnnotation(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            // Built inline, in the same order as MakeKey, so it matches keys made from
            // AnnotationFile entries.
            var key = new Tuple<int, int, int, int, int, int, int>(blockID, wellID, row, colmun, f_index, t_index, z_index);
            if (!annotationFileDic.ContainsKey(key) && !annotationDic.ContainsKey(key))
            {
                return null;
            }

            // Item1 is the file entry and Item2 the annotation. This is the reverse of the pair
            // order in GetAllAnnotationAndAnotationFile.
            return new Tuple<AnnotationFile, Annotation>(annotationFileDic[key], annotationDic[key]);
        }

        /// <summary>
        /// 指定したデータに該当するアノテーション情報を返す。
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        public Annotation GetAnnotation(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            var key = new Tuple<int, int, int, int, int, int, int>(blockID, wellID, row, colmun, f_index, t_index, z_index);
            // An unknown key gives null rather than a KeyNotFoundException from the indexer.
            if (!annotationDic.ContainsKey(key))
            {
                return null;
            }

            return annotationDic[key];
        }

        /// <summary>
        /// 指定したデータに該当するアノテーション情報を返す。
        /// </summary>
        /// <param name="annotationFile"></param>
        public Annotation GetAnnotation(AnnotationFile annotationFile)
        {
            // Uses the entry's own index fields, the same ones MakeKey(AnnotationFile) reads.
            var key = new Tuple<int, int, int, int, int, int, int>(annotationFile.BlockID, annotationFile.WellID, annotationFile.Row, annotationFile.Column, annotationFile.FIndex, annotationFile.TIndex, annotationFile.ZIndex);
            if (!annotationDic.ContainsKey(key))
            {
                return null;
            }

            return annotationDic[key];
        }

        /// <summary>
        /// 全てのアノテーションと該当するアノテーションファイルを返す
        /// </summary>
        public List<Tuple<Annotation, AnnotationFile>> GetAllAnnotationAndAnotationFile()
        {
            var resultList = new List<Tuple<Annotation, AnnotationFile>>();
            // Enumerates the setting's list rather than the dictionary, so results follow list
            // order. An entry whose key has left annotationDic, such as one passed to
            // RemoveAnnotation, which does not touch the list, pairs with null.
            foreach (var annotationFile in trainSetting.AnnotationFileList)
            {
                var annotation = GetAnnotation(annotationFile);
                resultList.Add(new Tuple<Annotation, AnnotationFile>(annotation, annotationFile));
            }
            return resultList;
        }

        /// <summary>
        /// 全てのアノテーションを返す
        /// </summary>
        List<Annotation> GetAllAnnotation()
        {
            // Copies the values into a new list, so callers can replace each annotation's
            // TrainObjectInfoList while looping without changing the dictionary being enumerated.
            List<Annotation> list = new List<Annotation>();
            foreach (KeyValuePair<Tuple<int, int, int, int, int,int,int>, Annotation> item in annotationDic)
            {
                list.Add(item.Value);
            }

            return list;
        }

        /// <summary>
        /// 最新のidを算出して次のIDを返す。
        /// </summary>
        public long GetNextID()
        {
            var idMaxList = new List<long>();
            foreach (var item in annotationDic)
            {
                // One maximum per annotation. Example: maxima 4, 9 and 0 give a next ID of 10.
                idMaxList.Add(item.Value.TrainObjectInfoList.GetMaxID());
            }

            // Enumerable.Max throws InvalidOperationException on an empty list, so at least one
            // annotation must be loaded.
            return idMaxList.Max() + 1;
        }

        /// <summary>
        /// 全てのアノテション内の細胞数を探索し、指定細胞数のオブジェクトを削除する。
        /// </summary>
        public void RemoveObjectsAtLabel(int label)
        {
            // Changes stay in memory; nothing is saved here.
            foreach (var annotation in GetAllAnnotation())
            {
                // Builds a filtered copy instead of removing entries while enumerating the same
                // list, which would throw.
                TrainObjectInfoList newTrainObjectInfoList = new TrainObjectInfoList();
                foreach (var trainObjectInfo in annotation.TrainObjectInfoList)
                {
                    // label is one-based, like the numbers from GetAllCellLabelAndID, while stored
                    // labels are zero-based. Example: label 2 drops objects whose Label is 1.
                    if (trainObjectInfo.Label != label - 1)
                    {
                        newTrainObjectInfoList.Add(trainObjectInfo);
                    }
                }
                annotation.TrainObjectInfoList = newTrainObjectInfoList;
            }
        }

        /// <summary>
        /// 指定idのオブジェクトを削除する。
        /// </summary>
        /// <param name="featureDataIDs">削除対称のFeatureData</param>
        public void RemoveObjectAtObjectID(HashSet<long> featureDataIDs)
        {
            foreach(var item in annotationDic)
            {
                // The caller's set is consumed, and the scan stops as soon as every requested ID
                // has been found.
                if (featureDataIDs.Count == 0)
                {
                    break;
                }
                var key = item.Key;
                var annotation = item.Value;
                var removeTrainObjectInfoList = new List<TrainObjectInfo>();
                foreach (TrainObjectInfo trainObjectInfo in annotation.TrainObjectInfoList)
                {
                    long id = (long)trainObjectInfo.ID;
                    if (featureDataIDs.Contains(id))
                    {
                        // Removing each found ID leaves the caller's set holding only the IDs that
                        // matched nothing.
                        featureDataIDs.Remove(id);
                        removeTrainObjectInfoList.Add(trainObjectInfo);
                    }
                }
                // Removal waits until the inner loop has finished, because changing the list
                // during its foreach would throw. Only annotations that lost an object are
                // rewritten to disk.
                if (removeTrainObjectInfoList.Count > 0)
                {
                    foreach (var removeInfo in removeTrainObjectInfoList)
                    {
                        annotation.TrainObjectInfoList.Remove(removeInfo);
                    }
                    annotation.Save(Path.Combine(mappedPath, annotationFileDic[key].Path), true);
                }
            }
        }

        /// <summary>
        /// ラベルを付けなおす。
        /// </summary>
        /// <param name="dic">ラベルを付け替える辞書 [key:変更前の数, value:変更後の数]</param>
        public void ReLabelAndSave(Dictionary<int, int> dic)
        {
            // The byte casts keep the low 8 bits, so 257 becomes 1; two keys that collide this way
            // make Add throw. The same map is later applied to segmentation pixel values.
            var convertDictionary = new Dictionary<byte, byte>();
            foreach(var item in dic)
            {
                //辞書の生成 [key:変更前の数, value:変更後の数]
                convertDictionary.Add((byte)item.Key, (byte)item.Value);
            }
            var paths = new List<string>();

            foreach (var annotationItem in annotationFileDic)
            {
                var key = annotationItem.Key;
                var annotationFile = annotationItem.Value;
                // Every file entry is expected to have an annotation under the same key; the
                // indexer throws otherwise.
                var annotation = annotationDic[annotationItem.Key];
                
                // セルの種類ラベル情報の付け替え
                foreach (var trainObjectInfo in annotation.TrainObjectInfoList)
                {
                    // Stored labels are zero-based, so the one-based dictionary keys are matched
                    // against Label + 1. Example: an object with Label 0 matches key 1. Objects
                    // whose number has no key keep their label.
                    if (dic.ContainsKey(trainObjectInfo.Label + 1))
                    {
                        var newLabel = dic[trainObjectInfo.Label + 1];
                        trainObjectInfo.Label = newLabel;
                    }
                }
                // 付け替え情報の保存
                annotation.Save(Path.Combine(MappedPath, annotationFile.Path), true);

                // SegmentationのPath情報を格納
                if (annotation.SegmentationPath != null)
                {
                    // Only segmentation files that exist on disk are collected, and their pixels
                    // are rewritten only after every XML has been saved.
                    var segmentationPath = System.IO.Path.Combine(MappedPath, annotation.SegmentationPath);
                    if (File.Exists(segmentationPath))
                    {
                        paths.Add(segmentationPath);
                    }
                }
            }
            // 格納したSegmentationPath一覧から存在するものを再描画する。
            if (paths.Count != 0)
            {
                RePaintSegmentation(paths, convertDictionary);
            }
        }

        /// <summary>
        /// SegmentationImageの領域情報の値を付けかえて再描画する
        /// </summary>
        /// <param name="segmentationPaths">Segmentationファイルの一覧</param>
        /// <param name="dic">付け替え情報</param>
        void RePaintSegmentation(List<string> segmentationPaths, Dictionary<byte, byte> dic)
        {
            // Progress runs from 0 to 100 as a percentage. Example: 4 paths report 25, 50, 75 and
            // 100.
            OnProgressChanged(0);
            int count = 0;
            foreach (var segmentationPath in segmentationPaths)
            {
                RePaintSegmentationBase(segmentationPath, dic);
                count++;
                OnProgressChanged((double)count / segmentationPaths.Count() * 100);
            }
        }

        /// <summary>
        /// Decodes the first PNG frame, copies it into a WriteableBitmap, maps every pixel value
        /// through dic, then encodes the result back over the same file.
        /// </summary>
        void RePaintSegmentationBase(string segmetationFullPath, Dictionary<byte, byte> dic)
        {
            var writableBitmap = default(WriteableBitmap);

            //value値を付け替え
            using (var stream = new FileStream(segmetationFullPath, FileMode.Open, FileAccess.ReadWrite))
            {
                var decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.None, BitmapCacheOption.Default);
                var bitmap = decoder.Frames[0];
                writableBitmap = new WriteableBitmap(bitmap);
                var width = writableBitmap.PixelWidth;
                var height = writableBitmap.PixelHeight;
                // The stride is used as the row step because rows may be padded beyond the pixel
                // width.
                var stride = writableBitmap.BackBufferStride;
                unsafe
                {
                    var p = (byte*)writableBitmap.BackBuffer.ToPointer();
                    for (int i = 0; i < height; i++)
                    {
                        int offset = stride * i;
                        for (int j = 0; j < width; ++j)
                        {
                            // One byte is read per pixel, so this assumes an 8-bit single-channel
                            // image. Every value present, including the background, must be a key
                            // in dic, or the indexer throws KeyNotFoundException partway through.
                            var val = *(p + j + offset);
                            *(p + j + offset) = dic[val];
                        }
                    }
                }
            }

            //Segmentationを上書き保存
            using (var stream = new FileStream(segmetationFullPath, FileMode.Open, FileAccess.ReadWrite))
            {
                // The read stream is closed before this second open. The edited bitmap is encoded
                // as a new PNG and written over the same file, starting from its beginning.
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(writableBitmap));
                encoder.Save(stream);
            }
        }

        /// <summary>
        /// 全てのアノテーション内の細胞数を探索
        /// </summary>
        public List<Tuple<int, long>> GetAllCellLabelAndID()
        {
            var list = new List<Tuple<int, long>>();
            foreach(var annotation in GetAllAnnotation())
            {
                foreach(var trainObjectInfo in annotation.TrainObjectInfoList)
                {
                    var id = (long)trainObjectInfo.ID;
                    // trainObjectInfo.Label は0-3の値設定なので+1をしてインデックスを作成する
                    var num = trainObjectInfo.Label + 1;
                    list.Add(new Tuple<int, long>(num, id));
                }
            }
            return list;
        }

        /// <summary>
        /// オブジェクトのサイズを探索
        /// </summary>
        public decimal GetObjectSize()
        {
            // With no annotations loaded, 20 is returned; otherwise the value comes from whichever
            // annotation the dictionary enumerates first.
            if (annotationDic.Count() == 0)
            {
                return 20;
            }
            else
            {
                return annotationDic.First().Value.AverageObjectPixelSize;
            }
        }
        
        /// <summary>
        /// オブジェクトのサイズを指定のサイズに
        /// </summary>
        public void SetObjectSize(decimal size)
        {
            foreach (var annotationItem in annotationDic)
            {
                var key = annotationItem.Key;
                var annotation = annotationItem.Value;
                var annotationFile = annotationFileDic[key];
                // The same size goes to every annotation, and each file is rewritten at once with
                // isAutoCalcAverageObjectSize set to false.
                annotation.AverageObjectPixelSize = size;
                SaveAnnotation(MappedPath, annotation, annotationFile, false);
            }
        }

        /// <summary>
        /// UserLabelを指定のものに
        /// </summary>
        public void SetTrainLabeList(TrainLabelList trainLabelList)
        {
            foreach (var annotationItem in annotationDic)
            {
                var key = annotationItem.Key;
                var annotation = annotationItem.Value;
                var annotationFile = annotationFileDic[key];
                // Every annotation receives the given list and is written at once.
                annotation.TrainLabelList = trainLabelList;
                SaveAnnotation(MappedPath, annotation, annotationFile, false);
            }
        }

        /// <summary>
        /// アノテーション情報の更新
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="t_index"></param>
        /// <param name="f_index"></param>
        /// <param name="z_index"></param>
        public void SaveAnnotation(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int z_index, bool isAutoCalcAverageObjectSize)
        {
            // The parameters arrive as T then F, but are passed to the lookup as F then T to match
            // the key order. Unknown indices yield null here, which fails at Item2.
            var annotations = GetAnnotationFileAndAnnotation(blockID, wellID, row, colmun, f_index, t_index, z_index);
            SaveAnnotation(MappedPath, annotations.Item2, annotations.Item1, isAutoCalcAverageObjectSize);
        }

        /// <summary>
        /// アノテーション情報を保存します。
        /// </summary>
        /// <param name="mappedPath"></param>
        /// <param name="annotation"></param>
        /// <param name="annotationFile"></param>
        /// <param name="isAutoCalcAverageObjectSize"></param>
        void SaveAnnotation(string mappedPath, Annotation annotation, AnnotationFile annotationFile, bool isAutoCalcAverageObjectSize)
        {
            // The mappedPath parameter shadows the field, so callers choose the base folder.
            annotation.Save(Path.Combine(mappedPath, annotationFile.Path), isAutoCalcAverageObjectSize);
        }

        /// <summary>
        /// アノテーションを対象から削除し、ファイルも存在ファイルを削除する。（Segmentationなどは削除しない）
        /// </summary>
        /// <param name="mappedPath"></param>
        /// <param name="annotationFile"></param>
        public void RemoveAnnotation(string mappedPath, AnnotationFile annotationFile)
        {
            // Entry from the setting's list identifies the annotation to delete; the list itself
            // is left unchanged.
            var key = new Tuple<int, int, int, int, int, int, int>(annotationFile.BlockID, annotationFile.WellID, annotationFile.Row, annotationFile.Column, annotationFile.FIndex, annotationFile.TIndex, annotationFile.ZIndex);
            // Read before the removals, because its file lists are needed below. An unknown key
            // throws here, before anything is removed.
            var annotation = annotationDic[key];
            annotationFileDic.Remove(key);
            annotationDic.Remove(key);
            string filePath = Path.Combine(mappedPath, annotationFile.Path);
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            foreach (var trainImageSour in annotation.TrainImageSourceList)
            {
                string imageFilePath = Path.Combine(mappedPath, trainImageSour.Path);
                var fileInfo = new FileInfo(imageFilePath);
                // An image is deleted only when it sits directly in the setting's image folder
                // under mappedPath; images stored elsewhere are kept.
                if (fileInfo.Directory.FullName == Path.Combine(mappedPath, TrainSettingManager.Image_Folder_Name))
                {
                    File.Delete(imageFilePath);
                }
            }
            // The segmentation, label and weightmap files are each deleted when their path is set
            // and the file exists.
            if (annotation.SegmentationPath != null)
            {
                string segmentationPath = Path.Combine(mappedPath, annotation.SegmentationPath);
                if (File.Exists(segmentationPath))
                {
                    File.Delete(segmentationPath);
                }
            }
            if (annotation.LabelPath != null)
            {
                string labelPath = Path.Combine(mappedPath, annotation.LabelPath);
                if (File.Exists(labelPath))
                {
                    File.Delete(labelPath);
                }
            }
            if (annotation.WeightMapPath != null)
            {
                string weightMapPath = Path.Combine(mappedPath, annotation.WeightMapPath);
                if (File.Exists(weightMapPath))
                {
                    File.Delete(weightMapPath);
                }
            }
        }

        #endregion

        #region 内部メソッド

        private void OnProgressChanged(Double progress)
        {
            // The lambda captures progress, so the same call works on either path.
            Action a = () => ProgressChanged(progress);
            if (dispatcher != null)
            {
                // Invoke is synchronous, so the repaint loop waits for the handlers to run on the
                // Dispatcher's thread. Without a Dispatcher, the handlers run on the calling
                // thread.
                dispatcher.Invoke(a);
            }
            else
            {
                a();
            }
        }
        #endregion
    }
}
