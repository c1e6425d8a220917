/*
 * Generates training data for a DeepImageResponse model. Each response group becomes a label, and
 * every recognized object of the first object-link tree is boxed, annotated through a
 * TrainSettingManager, clipped from an RGB field image and saved. Initialize must run before
 * Start. Start runs a BackgroundWorker whose DoWork runs four stages in order: it splits the jobs,
 * checks disk space, checks that every label has recognized objects, and runs the main loop only
 * if both checks pass. Progress and errors go out through events. Completed reports whether the
 * loop ran to the end, the output folder, and two binary headers: JPEG thumbnails per label and an
 * average object size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.IO;
using System.Threading;

using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFData.MetaData;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Region;
using Welbetor.LS.PFData.MetaData.Ex;


namespace Welbetor.LS.PFAnalysis.Controller
{

	public class DeepImageResponseTrainDataController : IDisposable
	{
		/// <summary>
		/// Set only by Initialize. If it is still false, DoWork raises ErrorOccured with
		/// InitErrorMessage and does no work.
		/// </summary>
		private bool isInitialized;
		/// <summary>
		/// Becomes true only when WorkMain finishes without cancellation, and is passed to
		/// Completed as the result.
		/// </summary>
		private bool isFinished;
		private TrainSettingManager trainSettingManager;

		private AnalysisProtocol protocol;
		private DeepImageResponseSetting setting;
		private string pfAnalysisFolder;
		private string analysisFolder;		// for output forder path name
		private string pfTrainFolder;
		private string userName;		// train setting writer
		private MeasurementBlock block;
		private MeasurementMetaData metaData;
		private ExMeasurementMetaData exMetaData;
		private RegionDB regionDB;
		private List<Tuple<AnalysisChannel, ChannelViewSetting>> viewChSettingList;	// channel for train image
		private string firstAnalysisFolderSuffix;

		/// <summary>
		/// Name of the first object-link setting. Only link trees stored under this name supply the
		/// objects used as training cells.
		/// </summary>
		private string targetNode;
		/// <summary>
		/// Used only by the disk-space estimate in WorkCheackHDD.
		/// </summary>
		private Func<MeasurementBlock, ChannelSetting, int, int, int?, int?, int?, int?, string, int, List<ImageInfo>> getImageInfoListFromMeasurementBlock;
		private Func<MeasurementBlock, int> getMinimumBinning;
		private Func<MeasurementBlock, double> getPixelSizePerMicro;

		private string initErrorMessage;
		/// <summary>
		/// Written once, from the first timepoint that yields any cell boxes. It stays null if no
		/// cells are found or the run is cancelled first.
		/// </summary>
		private byte[] objectSizeContent;
		/// <summary>
		/// Filled at the end of WorkMain only, so a cancelled run reports null.
		/// </summary>
		private byte[] imageContent;

		/// <summary>
		/// DoWork and RunWorkerCompleted handlers are attached in Start and detached on completion,
		/// so a finished controller can be started again without doubled handlers.
		/// </summary>
		private BackgroundWorker worker = new BackgroundWorker();
		/// <summary>
		/// Maps a label index to at most three full-field RGB bitmaps kept for the thumbnail
		/// header. A field is added once per cell, so one field can fill several of the three
		/// slots.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<int, List<BitmapSource>> bitmapSourceDic = new System.Collections.Generic.Dictionary<int, List<BitmapSource>>();

		public event Action<string> ErrorOccured = delegate { };
		public event Action<int, int> ProgressChanged = delegate { };
		public event Action<bool, string, byte[], byte[]> Completed = delegate { }; //result:bool, outputFolderPath:string, imageContent:byte[], objectSizeContent:byte[]

		public DeepImageResponseTrainDataController()
		{
			this.isInitialized = false;
		}

		public string InitErrorMessage
		{
			get
			{
				return this.initErrorMessage;
			}
			set
			{
				this.initErrorMessage = value;
			}
		}

		/// <summary>
		/// Stores the inputs and builds the TrainSetting, then hands it with getImage to a new
		/// TrainSettingManager. It then resets the run state: the finished flag, thumbnails and
		/// both headers. The getImage delegate is kept only by the manager.
		/// </summary>
		public void Initialize(AnalysisProtocol analysisProtocol,
							   DeepImageResponseSetting setting,
							   string pfAnalysisFolder,
							   string analysisFolder,
							   string firstAnalysisFolderSuffix,
							   string pfTrainFolder,
							   string userName,
							   List<Tuple<AnalysisChannel, ChannelViewSetting>> viewChSettingList,
							   MeasurementBlock block,
							   MeasurementMetaData metaData,
							   ExMeasurementMetaData exMetaData,
							   RegionDB regionDB,
							   Func<int, int, int, int, int, ChannelSetting, Dictionary<int, ImageData>> getImage,
							   Func<MeasurementBlock, ChannelSetting, int, int, int?, int?, int?, int?, string, int, List<ImageInfo>> getImageInfoListFromMeasurementBlock,
							   Func<MeasurementBlock, int> getMinimumBinning,
							   Func<MeasurementBlock, double> getPixelSizePerMicro)
		{
			this.protocol = analysisProtocol;
			this.setting = setting;
			this.pfAnalysisFolder = pfAnalysisFolder;
			this.analysisFolder = analysisFolder;
			this.firstAnalysisFolderSuffix = firstAnalysisFolderSuffix;
			this.pfTrainFolder = pfTrainFolder;
			this.userName = userName;
			this.viewChSettingList = viewChSettingList;
			this.block = block;
			this.metaData = metaData;
			this.exMetaData = exMetaData;
			this.regionDB = regionDB;
			this.getImageInfoListFromMeasurementBlock = getImageInfoListFromMeasurementBlock;
			this.getMinimumBinning = getMinimumBinning;
			this.getPixelSizePerMicro = getPixelSizePerMicro;
			// First throws InvalidOperationException when the protocol has no object-link
			// settings, and then isInitialized stays false.
			this.targetNode = analysisProtocol.ImagingAnalysisProtocol.ObjectLinkSettingList.First().Name;

			TrainSetting ts = this.CreateTrainSetting();
			this.trainSettingManager = new TrainSettingManager();
			this.trainSettingManager.Initialize(ts, this.protocol, this.pfAnalysisFolder, this.analysisFolder, this.pfTrainFolder, this.userName, this.block, this.metaData, this.exMetaData, this.regionDB, getImage, DeepLearningTrainModeType.DeepImageResponse, this.targetNode, null, this.firstAnalysisFolderSuffix);

			this.isInitialized = true;
			this.isFinished = false;
			this.bitmapSourceDic.Clear();
			this.objectSizeContent = null;
			this.imageContent = null;
		}

		/// <summary>
		/// Builds the TrainSetting for this run: folder, mode, tree name, block, pixel size, one
		/// TrainChannel per input channel and one TrainLabel per response group.
		/// </summary>
		private TrainSetting CreateTrainSetting()
		{
			TrainSetting ts = TrainSetting.GenDefault();
			// Makes the folder relative by removing the root plus a backslash. For example, root
			// C:\root and folder C:\root\run1 give run1.
			ts.AnalysisFolder = this.analysisFolder.Replace(this.pfAnalysisFolder + "\\", "");
			ts.DeepLearningTrainMode = DeepLearningTrainModeType.DeepImageResponse;

			ts.TrainClipSetting.TreeName = this.targetNode;
			ts.BlockID = this.block.ID;
			ts.PixelSizePerMicro = MeasurementDataAccesor.GetPixelSize(this.block, protocol.ChannelSetting);

			// Channel Setting
			ChannelSetting analysisChannelSetting = protocol.ChannelSetting;
			ChannelSetting chSetting = protocol.ChannelSetting.Clone() as ChannelSetting;
			chSetting.Clear();
			foreach (int ch in this.setting.InputChannelList)
			{
				chSetting.Add(analysisChannelSetting[ch - 1].Clone() as Model.Channel);
			}

			List<Welbetor.LS.PFData.MetaData.Channel> cl = block.ChannelList;

			ts.TrainChannelList = new TrainChannelList();
			ts.TrainChannelList.FTarget = analysisChannelSetting.FTarget;
			ts.TrainChannelList.ZTarget = analysisChannelSetting.ZTarget;

			// InputChannelList holds 1-based channel numbers, hence ch - 1. Single throws unless
			// exactly one metadata channel has the index named by ReferenceChannel.
			foreach (int ch in this.setting.InputChannelList)
			{
				Model.Channel aCanal = analysisChannelSetting[ch - 1].Clone() as Model.Channel;
				Welbetor.LS.PFData.MetaData.Channel mCanal = cl.Single(c => c.Index == aCanal.ReferenceChannel);

				TrainChannel tCanal = new TrainChannel(aCanal, mCanal);
				ts.TrainChannelList.Add(tCanal);
			}

			// Labels are added in response-group order, so TrainLabelList position i matches the
			// label index i given by WorkInitialize.
			ts.TrainLabelList = new TrainLabelList();
			foreach (var responceGroup in setting.ResponseGroupList)
			{
				TrainLabel tl = new TrainLabel();
				tl.Caption = responceGroup.Caption;
				ts.TrainLabelList.Add(tl);
			}

			return ts;
		}

		public void Start()
		{
			this.worker.DoWork += Worker_DoWork;
			this.worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
			this.worker.WorkerSupportsCancellation = true;
			this.worker.RunWorkerAsync(new object[] { });
		}

		/// <summary>
		/// Only sets CancellationPending. WorkMain polls it before each timepoint, while the two
		/// checks never poll it.
		/// </summary>
		public void Stop()
		{
			this.worker.CancelAsync();
		}

		/// <summary>
		/// Runs on the worker thread, so ErrorOccured and ProgressChanged are raised from that
		/// thread.
		/// </summary>
		private void Worker_DoWork(object sender, DoWorkEventArgs e)
		{
			if (this.isInitialized == false)
			{
				ErrorOccured(this.InitErrorMessage);
				return;
			}

			Tuple<List<TrainDataSequencerItem>, int> sequencerInfo = this.WorkInitialize();
			List<TrainDataSequencerItem> trainSequencerItems = sequencerInfo.Item1;
			int totalJob = sequencerInfo.Item2;

			// Both checks are evaluated before the test, so the recognition check runs even when
			// the disk check has already failed, and two errors can be raised.
			bool checkHDD = this.WorkCheackHDD(trainSequencerItems, totalJob);
			bool checkRecongnition = this.WorkCheackRecongnition(trainSequencerItems, totalJob);

			if (checkHDD && checkRecongnition)
			{
				this.WorkMain(trainSequencerItems, totalJob);
			}
		}

		private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			worker.DoWork -= Worker_DoWork;
			worker.RunWorkerCompleted -= Worker_RunWorkerCompleted;

			// OutputFolder is read through ?. so this handler still completes when no manager
			// exists.
			Completed(this.isFinished, this.trainSettingManager?.OutputFolder, this.imageContent, this.objectSizeContent);
		}

		/// <summary>
		/// Creates one sequencer item per response group from its analysis range, with the label
		/// set to the group's position. totalJob counts jobs only, not timepoints or z slices, and
		/// matches how ProgressChanged counts in WorkMain.
		/// </summary>
		private Tuple<List<TrainDataSequencerItem>, int> WorkInitialize()
		{
			#region Job Split
			List<TrainDataSequencerItem> trainSequencerItems = new List<TrainDataSequencerItem>();
			int label = 0;
			foreach (ResponseGroup responceGroup in this.setting.ResponseGroupList)
			{
				AnalysisSequencer.AnalysisSequencerItem baseItem = AnalysisSequencer.CreateAnalysisSequencerItem(responceGroup.AnalysisRangeSetting, protocol.ChannelSetting, block, metaData, exMetaData);
				trainSequencerItems.Add(new TrainDataSequencerItem(baseItem, label));
				label++;
			}

			/* Total Task Job Count*/
			int totalJob = 0;

			trainSequencerItems.ForEach(item =>
			{
				totalJob += item.BaseItem.JobList.Count;
			});

			return new Tuple<List<TrainDataSequencerItem>, int>(trainSequencerItems, totalJob);
		}
		#endregion

		#region Check HDD
		/// <summary>
		/// Estimates output size as the largest image area per job, timepoint and z. The area is
		/// scaled to the finest binning, then multiplied by the channel count and by 6. The sum is
		/// treated as bytes and compared with free space in gigabytes.
		/// </summary>
		private bool WorkCheackHDD(List<TrainDataSequencerItem> trainSequencerItems, int totalJob)
		{
			/* Empty Disk*/
			ChannelSetting chSetting = this.GetChannelSettingForTrain();
			double fileCount = 0;

			foreach (TrainDataSequencerItem trainSequencerItem in trainSequencerItems)
			{
				foreach (SequenceKey job in trainSequencerItem.BaseItem.JobList)
				{
					foreach (int t_index in trainSequencerItem.BaseItem.TimepointList)
					{
						Tuple<int, int, int> ZRange = trainSequencerItem.BaseItem.ZRange;

						// The loop expects a positive step in ZRange.Item3. The image query below
						// does not depend on t or z, so each pass adds the same amount.
						for (int z = ZRange.Item1; z <= ZRange.Item2; z += ZRange.Item3)
						{
							List<ImageInfo> imageInfoList = this.getImageInfoListFromMeasurementBlock(this.block, chSetting, job.Well.Column, job.Well.Row, job.Filed, 1, null, null, "NotSpecified", 1);
							if (imageInfoList.Count == 0)
							{
								continue;
							}
							double maxSize = imageInfoList.Max(info => info.Width * info.Height);
							// When several images share the largest area, the first one is taken.
							ImageInfo maxImageInfo = imageInfoList.Where(info => info.Width * info.Height == maxSize).First();

							int scaleNow = block.ChannelList[maxImageInfo.Ch - 1].Binning;
							int scaleMin = this.getMinimumBinning(block);

							double scaleNowToMin = scaleNow * 1.0 / scaleMin;
							// Area grows with the square of the binning ratio. For example, a
							// 1000x1000 image at binning 2, with minimum binning 1, counts as
							// 4,000,000.
							maxSize = maxSize * scaleNowToMin * scaleNowToMin;

							/* Raw	1xN images per 1 field										*/
							/* A & B *.bin																*/
							/* BoundaryRect of Rotate(90) A & B images	(4Channels) per 1 field	*/
							fileCount += maxSize * chSetting.Count * 6;		// 2: A & B	*	3: Original, Mask, Clip
						}
					}
				}
			}

			double? driveFree = this.GetDriveInfo(this.metaData.BaseDirectory);
			double dColFile = fileCount / 1e9;

			// Fails when less than 1 GB would remain. For example, 10.0 GB free and a 9.5 GB
			// estimate leave 0.5 GB. An unknown free size (null) passes.
			if (driveFree != null && driveFree.Value - dColFile < 1)
			{
				ErrorOccured("HDD-Drive doesn't have enough space in DeepImageResponse or DeepImageThreshold");
				return false;
			}

			return true;
		}
		#endregion

		#region Check Cells are Recongnized
		/// <summary>
		/// For each label, counts the job and timepoint pairs that have at least one object in the
		/// target tree. It fails if any label counts zero, so no label is left without training
		/// samples.
		/// </summary>
		private bool WorkCheackRecongnition(List<TrainDataSequencerItem> trainSequencerItems, int totalJob)
		{
			Dictionary<int, int> labelDic = new Dictionary<int, int>();
			for (int i = 0; i < setting.ResponseGroupList.Count; i++)
			{
				labelDic.Add(i, 0);
			}

			foreach (TrainDataSequencerItem trainSequencerItem in trainSequencerItems)
			{
				foreach (SequenceKey job in trainSequencerItem.BaseItem.JobList)
				{
					foreach (int t_index in trainSequencerItem.BaseItem.TimepointList)
					{
						Well well = job.Well;
						List<Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>> cellItems;

						// In Slice mode every z in the range is queried. Otherwise a null z index
						// is passed to the region database.
						if (protocol.ChannelSetting.ZTarget == ZTargetEnum.Slice)
						{
							Tuple<int, int, int> ZRange = trainSequencerItem.BaseItem.ZRange;
							cellItems = GetCellItemsSlice(block.ID, well.ID, well.Row, well.Column, t_index, job.Filed, ZRange, this.targetNode, regionDB);
						}
						else
						{
							cellItems = GetCellItems(block.ID, well.ID, well.Row, well.Column, t_index, job.Filed, null, this.targetNode, regionDB);
						}

						if (cellItems.Count > 0)
						{
							labelDic[trainSequencerItem.Label]++;
						}
					}
				}
			}

			if (labelDic.Values.Any(v => v == 0))
			{
				ErrorOccured("There's no reconginition in DeepImageResponse or DeepImageThreshold.");
				return false;
			}
			return true;
		}
		#endregion

		#region Main Loop
		/// <summary>
		/// For each label, job and timepoint, this collects the target objects and finds for each
		/// object the z slices where its bounding box is largest. It groups the objects by z and
		/// writes one training field per z through AddDataForOneField. Progress is raised after
		/// each job, once all its timepoints are done.
		/// </summary>
		private void WorkMain(List<TrainDataSequencerItem> trainSequencerItems, int totalJob)
		{
			int completedJob = 0;
			foreach (TrainDataSequencerItem trainSequencerItem in trainSequencerItems)
			{
				foreach (SequenceKey job in trainSequencerItem.BaseItem.JobList)
				{
					foreach (int t_index in trainSequencerItem.BaseItem.TimepointList)
					{
						if (this.worker.CancellationPending)
						{
							// Returning here leaves isFinished false and imageContent null, which
							// Completed reports as a failed run.
							return;
						}

						Well well = job.Well;
						List<Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>> cellItems;

						Tuple<int, int, int> ZRange = trainSequencerItem.BaseItem.ZRange;

						if (protocol.ChannelSetting.ZTarget == ZTargetEnum.Slice)
						{
							cellItems = GetCellItemsSlice(block.ID, well.ID, well.Row, well.Column, t_index, job.Filed, ZRange, this.targetNode, regionDB);
						}
						else
						{
							cellItems = GetCellItems(block.ID, well.ID, well.Row, well.Column, t_index, job.Filed, null, this.targetNode, regionDB);
						}

						//each z-range
						Dictionary<int, List<Tuple<long, int, Int32Rect>>> zCellDic = new Dictionary<int, List<Tuple<long, int, Int32Rect>>>();
						foreach (Tuple<long, int, Dictionary<string, YRegions>, LinkTrees> cellItem in cellItems)
						{
							long featureID = cellItem.Item1;
							int objectID = cellItem.Item2;
							Dictionary<string, YRegions> yRegionDic = cellItem.Item3;
							LinkTrees linkTrees = cellItem.Item4;

							Dictionary<int, Int32Rect> cellDic = SearchRectAndZ(block.ID, well.ID, well.Row, well.Column, t_index, job.Filed, ZRange, featureID, objectID, yRegionDic, linkTrees);
							AddZCellDic(zCellDic, featureID, objectID, cellDic);
						}

						foreach (KeyValuePair<int, List<Tuple<long, int, Int32Rect>>> keyPair in zCellDic)
						{
							int z_index = keyPair.Key;
							List<Tuple<long, int, Int32Rect>> cellDic = keyPair.Value;

							AddDataForOneField(well, job.Filed, t_index, z_index, trainSequencerItem.Label, cellDic);
						}

						if (objectSizeContent == null && zCellDic.Count > 0)
						{
							objectSizeContent = GetDeepBinaryHeaderObjectSizeContent(zCellDic);
						}
					}
					completedJob++;

					ProgressChanged(completedJob, totalJob);
				}
			}

			imageContent = this.GetDeepBinaryHeaderThumbnailImage();
			this.isFinished = true;
		}

		/// <summary>
		/// Returns one tuple per link tree stored under the target node. All tuples share the same
		/// region dictionary and LinkTrees. The list is empty when the node is absent.
		/// </summary>
		private static List<Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>> GetCellItems(int blockID, int wellID, int row, int colmun, int t_index, int f_index, int? z_index,
																									string targetNode, RegionDB regionDB)
		{
			List<Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>> cellItems = new List<Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>>();

			Dictionary<string, YRegions> yRegionDic = regionDB.GetYRegions(colmun, row, f_index, t_index, z_index);
			Dictionary<string, LinkTrees> linkTreesDic = regionDB.GetLinkTrees(colmun, row, f_index, t_index, z_index);

			if (linkTreesDic.ContainsKey(targetNode))
			{
				LinkTrees linkTrees = linkTreesDic[targetNode];

				foreach (KeyValuePair<long, LinkTree> keyPair in linkTrees.TreeUIDDic)
				{
					long featureID = keyPair.Key;
					int objectID = keyPair.Value.ObjectID;

					cellItems.Add(new Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>(featureID, objectID, yRegionDic, linkTrees));
				}
			}

			return cellItems;
		}

		/// <summary>
		/// Runs the same lookup as GetCellItems once per z in the range and joins the results. Each
		/// tuple carries the dictionaries of its own slice.
		/// </summary>
		private static List<Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>> GetCellItemsSlice(int blockID, int wellID, int row, int colmun, int t_index, int f_index, Tuple<int, int, int> zRnage,
																										string targetNode, RegionDB regionDB)
		{
			List<Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>> cellItems = new List<Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>>();

			for (int z_index = zRnage.Item1; z_index <= zRnage.Item2; z_index += zRnage.Item3)
			{
				Dictionary<string, YRegions> yRegionDic = regionDB.GetYRegions(colmun, row, f_index, t_index, z_index);
				Dictionary<string, LinkTrees> linkTreesDic = regionDB.GetLinkTrees(colmun, row, f_index, t_index, z_index);

				if (linkTreesDic.ContainsKey(targetNode))
				{
					LinkTrees linkTrees = linkTreesDic[targetNode];

					foreach (KeyValuePair<long, LinkTree> keyPair in linkTrees.TreeUIDDic)
					{
						long featureID = keyPair.Key;
						int objectID = keyPair.Value.ObjectID;

						cellItems.Add(new Tuple<long, int, Dictionary<string, YRegions>, LinkTrees>(featureID, objectID, yRegionDic, linkTrees));
					}
				}
			}

			return cellItems;
		}

		/// <summary>
		/// Gathers every YRegion that the object's tree points to, per link node, by source object
		/// name and index. For each z it takes the union bounding box of the regions with positive
		/// area. It returns only the z slices whose box area is the largest.
		/// </summary>
		public static Dictionary<int, Int32Rect> SearchRectAndZ(int blockID, int wellID, int row, int colmun, int t_index, int f_index, Tuple<int, int, int> ZRange, long featureID, int objectID,
															  Dictionary<string, YRegions> yRegionDic, LinkTrees linkTrees)
		{
			YRegions yRegions = new YRegions();
			LinkTree tree = linkTrees.TreeUIDDic[featureID];

			foreach (LinkNodeInfo linkInfo in linkTrees.LinkNodeInfoOfInfoKey.Values)
			{
				List<int> indexList = tree.GetNode(linkInfo.NodePath).ObjectIndices;

				foreach (int index in indexList)
				{
					var yr = yRegionDic[linkInfo.SourceObject][index];
					yRegions.Add(yr);
				}
			}

			Dictionary<int, int> areaDic = new Dictionary<int, int>();
			Dictionary<int, Int32Rect> zRectDic = new Dictionary<int, Int32Rect>();
			for (int z_index = ZRange.Item1; z_index <= ZRange.Item2; z_index += ZRange.Item3)
			{
				int roundXMin = Int32.MaxValue;
				int roundYMin = Int32.MaxValue;
				int roundXMax = Int32.MinValue;
				int roundYMax = Int32.MinValue;

				foreach (YRegion yRegion in yRegions)
				{
					if (yRegion[z_index] != null)
					{
						if (yRegion[z_index].Area > 0)
						{
							int xMin = yRegion[z_index].LocationBaseX;
							int yMin = yRegion[z_index].LocationBaseY;
							// The maximum is exclusive. Regions (5,5,10,10) and (12,3,4,4) give a
							// min of (5,3) and a max of (16,15), so the rect is (5,3,11,12).
							int xMax = yRegion[z_index].LocationBaseX + yRegion[z_index].Width;
							int yMax = yRegion[z_index].LocationBaseY + yRegion[z_index].Height;

							if (xMin < roundXMin) roundXMin = xMin;
							if (xMax > roundXMax) roundXMax = xMax;

							if (yMin < roundYMin) roundYMin = yMin;
							if (yMax > roundYMax) roundYMax = yMax;
						}
					}
				}

				// A z with no region of positive area keeps the sentinel values and is skipped.
				if (roundXMin < roundXMax && roundYMin < roundYMax)
				{
					Int32Rect rect = new Int32Rect(roundXMin, roundYMin, roundXMax - roundXMin, roundYMax - roundYMin);
					zRectDic.Add(z_index, rect);
					areaDic.Add(z_index, rect.Width * rect.Height);
				}
			}

			// Max throws InvalidOperationException when no z produced a box. For areas {z1:100,
			// z2:200, z3:200}, the result keeps z2 and z3.
			int maxArea = areaDic.Values.Max();
			List<int> zMaxIndexList = areaDic.Where(keyPair => keyPair.Value == maxArea).Select(keyPair => keyPair.Key).ToList();

			Dictionary<int, Int32Rect> maxAreaZRectDic = new Dictionary<int, Int32Rect>();
			foreach (var zIndex in zMaxIndexList)
			{
				maxAreaZRectDic.Add(zIndex, zRectDic[zIndex]);
			}

			return maxAreaZRectDic;
		}

		/// <summary>
		/// Inverts per-object z results into the per-z lists of (featureID, objectID, rect) used by
		/// WorkMain.
		/// </summary>
		private static void AddZCellDic(Dictionary<int, List<Tuple<long, int, Int32Rect>>> zCellDic, long featureID, int objectID, Dictionary<int, Int32Rect> cellDic)
		{

			foreach (KeyValuePair<int, Int32Rect> keyPair in cellDic)
			{
				int z_index = keyPair.Key;
				Int32Rect rect = keyPair.Value;

				if (!zCellDic.ContainsKey(z_index))
				{
					zCellDic.Add(z_index, new List<Tuple<long, int, Int32Rect>>());
				}

				zCellDic[z_index].Add(new Tuple<long, int, Int32Rect>(featureID, objectID, rect));
			}
		}

		/// <summary>
		/// Writes one field at one z. The order is: register the train and label images, render the
		/// RGB field, then annotate and clip each cell. It then saves the clipped samples, the
		/// annotation and the train setting. An empty cell list returns before anything is
		/// registered.
		/// </summary>
		private void AddDataForOneField(Well well, int field, int t_index, int z_index, int label, List<Tuple<long, int, Int32Rect>> cellDic)
		{
			string wellName = WellNameConvertor.ColRowToWellName(well.Column, well.Row);
			int cellCount = cellDic.Count(c => true);
			if (cellCount == 0) return;

			trainSettingManager.AddTrainImage(block.ID, well.ID, well.Row, well.Column, wellName, t_index, field, z_index);
			trainSettingManager.AddLabelImage(block.ID, well.ID, well.Row, well.Column, wellName, t_index, field, z_index);

			// viewChSettingList decides which channels and colors make up this RGB image. The same
			// bitmap feeds both the clips and the thumbnails.
			BitmapSource trainBitmap = trainSettingManager.GetRGBImage(block.ID, well.ID, well.Row, well.Column, wellName, t_index, field, z_index, viewChSettingList);
			List<BitmapSource> clippedBitmaps = new List<BitmapSource>();
			List<long> featureIDsOfOneField = new List<long>();

			foreach(var cell in cellDic)
			{
				long featureID = cell.Item1;
				int objectIndex = cell.Item2;
				Int32Rect itemRect = cell.Item3;

				trainSettingManager.AddCellToAnnotation(block.ID, well.ID, well.Row, well.Column, wellName, t_index, field, z_index, itemRect, featureID, objectIndex, label);
				featureIDsOfOneField.Add(featureID);

				BitmapSource bitmap = ClipImage(itemRect, trainBitmap);
				clippedBitmaps.Add(bitmap);
				if (bitmapSourceDic.ContainsKey(label) == false)
				{
					bitmapSourceDic.Add(label, new System.Collections.Generic.List<BitmapSource>());
				}

				if (bitmapSourceDic[label].Count < 3)
				{
					bitmapSourceDic[label].Add(trainBitmap);
				}
			}

			// clippedBitmaps and featureIDsOfOneField are filled in the same loop, so their
			// positions match.
			trainSettingManager.SaveSampleAtSampleFolder(clippedBitmaps, featureIDsOfOneField);

			trainSettingManager.SaveAnnotation(block.ID, well.ID, well.Row, well.Column, t_index, field, z_index);
			trainSettingManager.SaveTrainSetting();
		}

		/// <summary>
		/// Copies the rect out of a 3-bytes-per-pixel WriteableBitmap into a new Rgb24 bitmap at 96
		/// dpi, row by row, through the locked back buffers. The rect must lie inside the source,
		/// because no bounds are checked.
		/// </summary>
		private static unsafe BitmapSource ClipImage(Int32Rect rect, BitmapSource oneFieldBitmap)
		{
			var sourceBitmap = oneFieldBitmap as WriteableBitmap;
			WriteableBitmap clippedBitmap = null;

			int w = 0;
			int h = 0;
			int stride = 0;
			byte* ptr = null;

			int sourceStride = 0;
			byte* sourcePtr = null;

			//ClipBitmap
			clippedBitmap = new WriteableBitmap(rect.Width, rect.Height, 96.0, 96.0, PixelFormats.Rgb24, null);
			clippedBitmap.Lock();
			w = clippedBitmap.PixelWidth;
			h = clippedBitmap.PixelHeight;

			stride = clippedBitmap.BackBufferStride;
			ptr = (byte*)clippedBitmap.BackBuffer.ToPointer();

			sourceBitmap.Lock();
			sourcePtr = (byte*)sourceBitmap.BackBuffer.ToPointer();
			sourceStride = sourceBitmap.BackBufferStride;

			for (int j = 0; j < h; j++)
			{
				byte* tPtr = ptr + (j * stride);
				// For rect X=10, Y=4 and source stride 3000, row j starts at byte (4 + j) * 3000 +
				// 30.
				byte* tSourcePtr = sourcePtr + (rect.Y + j) * sourceStride + 3 * rect.X;
				for (int i = 0; i < w; i++)
				{
					*(tPtr + i * 3 + 0) = *(tSourcePtr + i * 3 + 0);
					*(tPtr + i * 3 + 1) = *(tSourcePtr + i * 3 + 1);
					*(tPtr + i * 3 + 2) = *(tSourcePtr + i * 3 + 2);
				}
			}

			// The dirty rect covers the whole clip so WPF picks up the pixels written through the
			// pointer.
			clippedBitmap.AddDirtyRect(new Int32Rect(0, 0, clippedBitmap.PixelWidth, clippedBitmap.PixelHeight));
			clippedBitmap.Unlock();
			sourceBitmap.Unlock();

			return clippedBitmap;
		}
		#endregion

		/// <summary>
		/// Clones the protocol channel setting and keeps only the input channels, in
		/// InputChannelList order. Its Count is the channel factor in the disk estimate.
		/// </summary>
		private ChannelSetting GetChannelSettingForTrain()
		{
			// Channel Setting
			ChannelSetting analysisChannelSetting = protocol.ChannelSetting;
			ChannelSetting chSetting = protocol.ChannelSetting.Clone() as ChannelSetting;
			chSetting.Clear();
			foreach (int ch in this.setting.InputChannelList)
			{
				chSetting.Add(analysisChannelSetting[ch - 1].Clone() as Model.Channel);
			}
			return chSetting;
		}

		/// <summary>
		/// Returns free space in gigabytes (bytes / 1e9) for the drive holding path, using the
		/// current directory when path is null. Returns null when DriveUtil cannot report it.
		/// </summary>
		public double? GetDriveInfo(string path)
		{
			if (path == null)
			{
				path = Environment.CurrentDirectory;
			}

			string drivePath = System.IO.Path.GetPathRoot(path).Trim(new char[] { '\\' });

			long? freeBytes = DriveUtil.GetDriveFreeBytes(path);
			if (freeBytes == null)
			{
				return null;
			}

			return freeBytes.Value / 1e9;
		}

		/// <summary>
		/// Layout: an int count of labels, then for each label an int image count (at most 3), and
		/// per image an int byte length followed by the JPEG bytes. The label keys themselves are
		/// not written, and labels follow the dictionary's enumeration order.
		/// </summary>
		public byte[] GetDeepBinaryHeaderThumbnailImage()
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(BitConverter.GetBytes(this.bitmapSourceDic.Keys.Count()));	//int to startconvert tagnumber (4bytes)

			foreach (var entry in this.bitmapSourceDic)
			{
				int itag = entry.Key;
				List<BitmapSource> lstbitmap = entry.Value;
				int strNumber = lstbitmap.Count < 3 ? lstbitmap.Count : 3;	//num to start convert image (4bytes)

				writer.Write(BitConverter.GetBytes(strNumber));

				for (int j = 0; j < strNumber; j++)
				{
					using (MemoryStream tms = new MemoryStream())
					{
						BitmapSource tbitmap = lstbitmap[j];
						JpegBitmapEncoder tje = new JpegBitmapEncoder();
						tje.Frames.Add(BitmapFrame.Create(tbitmap));
						tje.Save(tms);
						byte[] tarr = tms.ToArray();
						writer.Write(BitConverter.GetBytes(tarr.Length));
						writer.Write(tarr);
					}
				}
			}

			writer.Close();
			byte[] headerbytes = ms.ToArray();
			ms.Close();
			return headerbytes;
		}

		/// <summary>
		/// Takes the middle z key after sorting. With keys {1,3,5,7}, index 2 selects 5. The mean
		/// box width at that z is truncated to int, and the output is 8 bytes: float micrometres,
		/// then int pixels.
		/// </summary>
		public byte[] GetDeepBinaryHeaderObjectSizeContent(Dictionary<int, List<Tuple<long, int, Int32Rect>>> zCellDic)
		{
			int num = zCellDic.Keys.Count() / 2;
			int avgZSlice = zCellDic.Keys.OrderBy(i => i).ToList()[num];

			// For example, widths 30 and 31 average to 30.5, which truncates to 30. At 0.65 µm per
			// pixel that gives 19.5.
			int avgPixle = (int)zCellDic[avgZSlice].Average(item => item.Item3.Width);
			float avgUm = (float)Convert_pixel_um(avgPixle);

			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(avgUm);
			writer.Write(avgPixle);
			writer.Close();
			byte[] headerbytes = ms.ToArray();
			ms.Close();
			return headerbytes;
		}

		/// <summary>
		/// Multiplies by the block's pixel size for the protocol channels and rounds to two
		/// decimals.
		/// </summary>
		private decimal Convert_pixel_um(int pram_pixel)
		{
			return (decimal)Math.Round(MeasurementDataAccesor.GetPixelSize(this.block, this.protocol.ChannelSetting) * pram_pixel, 2);
		}

		/// <summary>
		/// Releases only the TrainSettingManager. Calling it before Initialize does nothing.
		/// </summary>
		public void Dispose()
		{
			if (trainSettingManager != null)
			{
				trainSettingManager.Dispose();
			}
		}

		/// <summary>
		/// Pairs an analysis sequencer item with the label index of the response group it came
		/// from.
		/// </summary>
		internal class TrainDataSequencerItem
		{
			private AnalysisSequencer.AnalysisSequencerItem baseItem;
			private int label;

			public TrainDataSequencerItem(AnalysisSequencer.AnalysisSequencerItem analysisSequencerItem, int label)
			{
				this.baseItem = analysisSequencerItem;
				this.label = label;
			}

			public AnalysisSequencer.AnalysisSequencerItem BaseItem
			{
				get
				{
					return this.baseItem;
				}
			}

			public int Label
			{
				get
				{
					return this.label;
				}
			}
		}
	}
}
