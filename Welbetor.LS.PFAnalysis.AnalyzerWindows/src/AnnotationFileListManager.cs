/*
 * Keeps an in-memory index of a training setting's annotation entries and their loaded annotation
 * data, and builds the file names that go with each image position. Each entry is keyed by a
 * seven-integer tuple of block, well, row, column, F, T and Z indices. Intialize must run first:
 * it stores the setting and the folder path, indexes each entry of the setting's list, then loads
 * each annotation file relative to that folder. Two dictionaries share the same keys.
 * AppendAnnoation adds to both and RemoveAnnotation removes from both. The bulk edits walk every
 * loaded annotation, and most of them write the result back under MappedPath.
 */
using Welbetor.LS.PFAnalysis.Model;
using GalaSoft.MvvmLight.CommandWpf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Welbetor.LS.PF.ControlLibrary;
using static Welbetor.LS.PFAnalysis.AnalyzerWindows.DataContainer;
using Welbetor.LS.PF.ControlLibrary.Model;
using System.Xml.Schema;
using System.Windows;
using Welbetor.LS.PFADeepLearningTool;
using Welbetor.LS.PF.Utility;
using VR = Welbetor.LS.PFAnalysis.ViewerRedist;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
    public class AnnotationFileListManager
    {
        /// <summary>
        /// Tuple keys compare by value, so a freshly built tuple with the same seven numbers finds
        /// the stored entry.
        /// </summary>
        Dictionary<Tuple<int, int, int, int, int, int, int>, AnnotationFile> annotationFileDic = new Dictionary<Tuple<int, int, int, int, int, int, int>, AnnotationFile>();
        /// <summary>
        /// Holds the loaded annotation for each key in annotationFileDic; every method that adds or
        /// removes a key updates both dictionaries.
        /// </summary>
        Dictionary<Tuple<int, int, int, int, int, int, int>, Annotation> annotationDic = new Dictionary<Tuple<int, int, int, int, int, int, int>, Annotation>();
        TrainSetting trainSetting;
        string mappedPath;

        public TrainSetting TrainSetting
        {
            get => trainSetting;
            set => trainSetting = value;
        }

        /// <summary>
        /// 元になる、アノテーションリスト
        /// </summary>
        public AnnotationFileList Source
        {
            // Reads through trainSetting, so TrainSetting must be set (normally by Intialize)
            // before Source, AppendAnnoation or Intialize's loop is used.
            get => trainSetting.AnnotationFileList;
        }

        /// <summary>
        /// マウントフォルダのバス
        /// </summary>
        public string MappedPath
        {
            get => mappedPath;
            set => mappedPath = value;
        }

        /// <summary>
        /// アノテーションファイルリストマネージャー初期化処理
        /// </summary>
        /// <param name="trainSetting"></param>
        /// <param name="parametersetFolderPath"></param>
        public void Intialize(TrainSetting trainSetting,string parametersetFolderPath)
        {
            // The dictionaries are not cleared here, so calling Intialize a second time with the
            // same entries makes Add throw on the first duplicate key.
            TrainSetting = trainSetting;
            MappedPath = parametersetFolderPath;

            //アノテーションファイルリストをTupleで管理できるようにしている。
            foreach (AnnotationFile annotationFile in Source)
            {
                var mkey = MakeKey(annotationFile);
                // Two entries in the list with identical seven indices make Dictionary.Add throw
                // an ArgumentException.
                annotationFileDic.Add(mkey, annotationFile);
            }

            //アノテーションファイルを読み込む。
            foreach (var item in annotationFileDic)
            {
                var key = item.Key;
                var value = item.Value;
                // Entry paths are relative to the parameter-set folder. A load failure propagates
                // and leaves the dictionaries partly filled.
                var annotation = Annotation.Load(Path.Combine(parametersetFolderPath, value.Path));
                annotationDic.Add(key, annotation); 
            }
        }

        /// <summary>
        /// Keyを作る
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        Tuple<int, int, int, int, int, int, int> MakeKey(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            // The component order (block, well, row, column, F, T, Z) defines key identity; the
            // other key builders in this class use the same order, and any new one must too.
            return new Tuple<int, int, int, int, int, int, int>(blockID, wellID,row,colmun, f_index, t_index, z_index);
        }


        Tuple<int, int, int, int, int, int, int> MakeKey( AnnotationFile annotationFile)
        {
            return new Tuple<int, int, int, int, int, int, int>(
                annotationFile.BlockID, 
                annotationFile.WellID, 
                annotationFile.Row, 
                annotationFile.Column, 
                annotationFile.FIndex,  
                annotationFile.TIndex, 
                annotationFile.ZIndex);
        }

        /// <summary>
        /// アノテーションファイル名を作る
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
            // The name omits wellID and writes T before F. For example, block 1, row 2, column 3,
            // F 4, T 5, Z 0 gives "B0001R02C03T0005F0004Z0000.xml".
            return "B" + blockID.ToString("D4") + "R" + row.ToString("D2") + "C" + colmun.ToString("D2") + "T" + t_index.ToString("D4") + "F" + f_index.ToString("D4") + "Z" + z_index.ToString("D4") + ".xml";
        }

        /// <summary>
        /// 画像データファイル名を作る
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <param name="ch"></param>
        /// <returns></returns>
        public string CreateImageSourceFileName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index,Channel ch)
        {
            // With no Z projection the Z part is the four-digit index; otherwise it is the
            // projection value's enum name. For example, row 2, column 3, T 5, F 4, channel 1, Z 2
            // with no projection gives "R02C03T0005F0004C01Z0002", with no extension added.
            string z_name = ch.ZProjection == ProjectionType.None ? z_index.ToString("D4") : ch.ZProjection.ToString();
            return "R" + row.ToString("D2") + "C" + colmun.ToString("D2") + "T" + t_index.ToString("D4") + "F" + f_index.ToString("D4") + "C" + ch.Number.ToString("D2") + "Z" + z_name;
        }

        /// <summary>
        /// Shared stem for the segmentation (.png) and label (.tif) names. It is the image name
        /// without the channel part, and blockID and wellID do not appear in it.
        /// </summary>
        string CreateSourceFileBaseName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {           return "R" + row.ToString("D2") + "C" + colmun.ToString("D2") + "T" + t_index.ToString("D4") + "F" + f_index.ToString("D4") + "Z" + z_index.ToString("D4");
        }

        /// <summary>
        /// セグメンテーション画像ソースファイル名を作る
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        public string CreateSegmentationImageSourceFileName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            return CreateSourceFileBaseName(blockID, wellID, row, colmun, f_index, t_index, z_index) + ".png";
        }

        /// <summary>
        /// ラベル画像ソースファイル名を作る
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        public string CreateLabelSourceFileName(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            return CreateSourceFileBaseName(blockID, wellID, row, colmun, f_index, t_index, z_index) + ".tif";
        }

        /// <summary>
        /// 指定アノテーションファイルが作成されているか
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        public bool HasAnnotationFile(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            var key = MakeKey(blockID, wellID, row, colmun, f_index, t_index, z_index);
            // Checks only the entry dictionary; the annotation dictionary is assumed to hold the
            // same keys.
            return annotationFileDic.ContainsKey(key);
        }

        /// <summary>
        /// アノテーションファイルリストにアノテーションを追加する
        /// </summary>
        public void AppendAnnoation( int blockID, int wellID, int row, int colmun, string wellName, int f_index, int t_index, int z_index)
        {
            // The new entry's path is the file name placed inside an "annotation" subfolder,
            // relative to MappedPath. Nothing is written to disk here; a later SaveAnnotation call
            // creates the file.
            string fileName = CreateAnnotationFileName(blockID, wellID, row, colmun, f_index, t_index, z_index);

            var annnotationFile = new AnnotationFile()
            {
                BlockID = blockID,
                Column = colmun,
                Row = row,
                WellID = wellID,
                WellName = wellName,
                FIndex = f_index,
                TIndex = t_index,
                ZIndex = z_index,
                Path = Path.Combine("annotation", fileName),
            };

            // Source.Add runs before the dictionary Adds, so callers should check
            // HasAnnotationFile first; a duplicate key would throw after the setting's list has
            // already grown.
            Source.Add(annnotationFile);

            // The new annotation starts empty and is stored under the same key as its entry.
            var annotation = new Annotation();

            var key = MakeKey(annnotationFile);
            annotationFileDic.Add(key, annnotationFile);
            annotationDic.Add(key, annotation);
        }

        /// <summary>
        /// アノテーションファイルを取得する
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        Tuple< AnnotationFile, Annotation> GetAnnotationFileAndAnnotation(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            var key = new Tuple<int, int, int, int, int, int, int>(blockID, wellID, row, colmun, f_index, t_index, z_index);

            // Null is returned only when the key is missing from both dictionaries. Because they
            // are kept in step, normally either both hold the key or neither does.
            if (annotationFileDic.ContainsKey(key) == false &&
                annotationDic.ContainsKey(key) == false)
            {
                return null;
            }

            return new Tuple<AnnotationFile, Annotation>(annotationFileDic[key], annotationDic[key]);
        }

        /// <summary>
        /// アノテーションファイルを取得する
        /// </summary>
        /// <param name="blockID"></param>
        /// <param name="wellID"></param>
        /// <param name="row"></param>
        /// <param name="colmun"></param>
        /// <param name="f_index"></param>
        /// <param name="t_index"></param>
        /// <param name="z_index"></param>
        /// <returns></returns>
        public Annotation GetAnnotation(int blockID, int wellID, int row, int colmun, int f_index, int t_index, int z_index)
        {
            // Returns null rather than throwing when no annotation exists at this position.
            var key = new Tuple<int, int, int, int, int, int, int>(blockID, wellID, row, colmun, f_index, t_index, z_index);

            if (annotationDic.ContainsKey(key) == false)
            {
                return null;
            }

            return annotationDic[key];

        }

        /// <summary>
        /// アノテーションファイルを取得する
        /// </summary>
        /// <param name="annotationFile"></param>
        /// <returns></returns>
        public Annotation GetAnnotation(AnnotationFile annotationFile)
        {
            // Builds the key from the entry's own fields in the same order as MakeKey, so entries
            // taken from Source resolve to their loaded annotations.
            var key = new Tuple<int, int, int, int, int, int, int>(annotationFile.BlockID, annotationFile.WellID, annotationFile.Row, annotationFile.Column, annotationFile.FIndex, annotationFile.TIndex, annotationFile.ZIndex);

            if (annotationDic.ContainsKey(key) == false)
            {
                return null;
            }

            return annotationDic[key];

        }

        /// <summary>
        /// Copies the values into a new list in dictionary enumeration order, so callers can
        /// reassign each annotation's TrainObjectInfoList while looping.
        /// </summary>
        List<Annotation> GetAllAnnotation()
        {
            var list = new List<Annotation>();
            foreach (var item in annotationDic)
            {
                list.Add(item.Value);
            }
            return list;

        }

        /// <summary>
        /// 次に使えるIDを取得する
        /// </summary>
        /// <returns></returns>
        public long GetNextID()
        {
            // Gathers each annotation's largest object ID and returns the overall maximum plus
            // one. For example, per-annotation maxima of 7, 12 and 3 give 13.
            var list = new List<long>();

            foreach (var item in annotationDic)
            {
                list.Add(item.Value.TrainObjectInfoList.GetMaxID());
            }

            // With no annotations loaded the list is empty and Enumerable.Max throws
            // InvalidOperationException.
            return list.Max() + 1;
        }

        /// <summary>
        /// ディクショナリから指定クラスタ番号のものを削除する
        /// </summary>
        /// <param name="label"></param>
        public void RemoveObjectsAtLabel(int label)
        {
            foreach (var item in GetAllAnnotation())
            {
                var list = new TrainObjectInfoList();
                foreach (var info in item.TrainObjectInfoList)
                {
                    // The label argument is one-based while stored labels are zero-based, so label
                    // 3 drops objects whose Label is 2. The filtered lists are only replaced in
                    // memory; nothing is saved here.
                    if (info.Label != label - 1)
                    {
                        list.Add(info);
                    }
                }
                item.TrainObjectInfoList = list;
            }
        }

        /// <summary>
        /// オブジェクトを削除する
        /// </summary>
        /// <param name="featureDataIDs"></param>
        public void RemoveObjectAtObjectID(HashSet<long> featureDataIDs)
        {
            foreach (var item in annotationDic)
            {
                // The caller's set is consumed as IDs are found. Once it is empty, the remaining
                // annotations are skipped.
                if(featureDataIDs.Count == 0)
                {
                    break;
                }
                var key = item.Key;
                var value = item.Value;
                // Matches are collected first and removed afterwards, because removing from
                // TrainObjectInfoList while enumerating it would invalidate the enumerator.
                var deleteList = new List<TrainObjectInfo>();
                foreach (var info in value.TrainObjectInfoList)
                {
                    // Every object is expected to carry an ID, since it is read through Value.
                    long objectID = info.ID.Value;
                    if (featureDataIDs.Contains(objectID))
                    {
                        featureDataIDs.Remove(objectID);
                        deleteList.Add(info);
                    }
                }

                // Only annotations that actually lost objects are saved back, with the auto-calc
                // flag set to true.
                if (deleteList.Count > 0)
                {
                    //対象リストを削除
                    foreach (var info in deleteList)
                    {
                        value.TrainObjectInfoList.Remove(info);
                    }

                    //保存
                    value.Save(Path.Combine(mappedPath, annotationFileDic[key].Path),true);
                }
            }
        }



        /// <summary>
        /// セルのラベルを再設定して保存し直す
        /// </summary>
        /// <param name="dic"></param>
        public void ReLabelAndSave(Dictionary<int, int> dic)
        {
            foreach (var item in annotationFileDic)
            {
                var key = item.Key;
                var value = item.Value;

                var annotation = annotationDic[key];
                foreach (var trainObjectInfo in annotation.TrainObjectInfoList)
                {
                   // The map goes from old one-based label to new one-based label. For example,
                   // stored Label 0 looks up dic[1], and if that is 3 the object is stored as
                   // Label 2. A label missing from the map throws KeyNotFoundException part way
                   // through, leaving earlier annotations already saved.
                   int newLabel=  dic[trainObjectInfo.Label +1];
                    trainObjectInfo.Label = newLabel - 1;
                }

                // Every annotation is rewritten, even when none of its labels changed.
                annotation.Save(Path.Combine(MappedPath , value.Path), true);
            }
        }

        /// <summary>
        /// 全セルのラベルとIDを取得する
        /// </summary>
        /// <returns></returns>
        public List<Tuple<int, long>> GetAllCellLabelAndID()
        {
            List<Tuple<int, long>> result = new List<Tuple<int, long>>();

            foreach (var annotation in GetAllAnnotation())
            {
                foreach (var info in annotation.TrainObjectInfoList)
                {
                    long id = info.ID.Value;
                    // Converts the stored zero-based label to the one-based form used by
                    // RemoveObjectsAtLabel and ReLabelAndSave.
                    int label = info.Label + 1;
                    result.Add(new Tuple<int, long>(label, id));
                }
            }

            return result;
        }

        /// <summary>
        /// オブジェクトのサイズを取得する
        /// </summary>
        /// <returns></returns>
        public int GetObjectSize()
        {
            if (annotationDic.Count() == 0)
            {
                // Falls back to 20 pixels when no annotation is loaded.
                return 20;

            }

            // Reads only the first annotation, relying on SetObjectSize having written the same
            // size to all of them.
            return annotationDic.First().Value.AverageObjectPixelSize;
        }

        /// <summary>
        /// オブジェクトのサイズをセットする
        /// </summary>
        /// <param name="size"></param>
        public void SetObjectSize(int size)
        {
            foreach (var item in annotationDic)
            {
                var key = item.Key;
                var value = item.Value;

                var annotation = value;
                annotation.AverageObjectPixelSize = size;

                // Saves each annotation with the auto-calc flag false, whereas the relabel and
                // object-removal saves pass true.
                SaveAnnotation(MappedPath, annotation, annotationFileDic[key],false);
            }
        }

        /// <summary>
        /// アノテーション情報を保存する
        /// </summary>
        public void SaveAnnotation(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int z_index,bool isAutoCalcAverageObjectSize)
        {

            // The signature takes t_index before f_index, but the values are passed in key order
            // (F then T). An unknown position returns null, and the next line then throws a
            // NullReferenceException.
            var tuple = GetAnnotationFileAndAnnotation(blockID, wellID, row, colmun, f_index, t_index, z_index);
            SaveAnnotation(MappedPath, tuple.Item2, tuple.Item1,isAutoCalcAverageObjectSize);
        }

        /// <summary>
        /// アノテーション情報を保存する
        /// </summary>
        /// <param name="mappedPath"></param>
        /// <param name="annotation"></param>
        /// <param name="annotationFile"></param>
        void SaveAnnotation(string mappedPath, Annotation annotation, AnnotationFile annotationFile, bool isAutoCalcAverageObjectSize)
        {
            // The annotation file path is resolved relative to the given folder rather than
            // MappedPath.
            annotation.Save(Path.Combine(mappedPath , annotationFile.Path), isAutoCalcAverageObjectSize);
        }

        /// <summary>
        /// アノテーションを削除する
        /// </summary>
        /// <param name="annotationFile"></param>
        public void RemoveAnnotation(string mappedPath, AnnotationFile annotationFile)
        {
   
            // The indexer throws KeyNotFoundException for an unknown entry before anything is
            // removed. Only the two dictionaries are updated here; Source is not touched.
            var key = new Tuple<int, int, int, int, int, int, int>(annotationFile.BlockID, annotationFile.WellID, annotationFile.Row, annotationFile.Column, annotationFile.FIndex, annotationFile.TIndex, annotationFile.ZIndex);

            //アノテーションデータを取得する
            Annotation annotation = annotationDic[key];
            //管理しているディクショナリデータから削除する。
            annotationFileDic.Remove(key);
            annotationDic.Remove(key);


            //アノテーションファイルを削除する
            string annotationPath = Path.Combine(mappedPath, annotationFile.Path);
            // Checking existence first lets removal go ahead for an annotation that was appended
            // but never saved.
            if (File.Exists(annotationPath))
            {
                File.Delete(annotationPath);
            }

            //TrainImageSourceを消す
            foreach (TrainImageSource trainImageSource in annotation.TrainImageSourceList)
            {
                //トレインファイルを削除する
                var imagePath = Path.Combine(mappedPath, trainImageSource.Path);
                FileInfo fileInfo = new FileInfo(imagePath);
                // An image is deleted only when its directory's full name equals the image folder
                // under mappedPath as an exact string, so images stored elsewhere are kept.
                if (fileInfo.Directory.FullName == Path.Combine(mappedPath , TrainSettingViewModel.Image_Folder_Name))
                {
                    File.Delete(imagePath);
                }
            }

            //セグメンテーションを削除する。
            if (annotation.SegmentationPath != null)
            {
                // Segmentation and label paths are optional, and each is deleted only if set and
                // present on disk.
                var segmentationPath = Path.Combine(mappedPath, annotation.SegmentationPath);
                if (File.Exists(segmentationPath))
                {
                    File.Delete(segmentationPath);
                }
            }

            //ラベルを削除する
            if (annotation.LabelPath != null)
            {
                // Resolved against the same folder as the annotation file itself.
                var labelPath = Path.Combine(mappedPath, annotation.LabelPath);
                if (File.Exists(labelPath))
                {
                    File.Delete(labelPath);
                }
            }
        }
    }
}
