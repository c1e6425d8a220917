/*
 * Abstract view model that loads per-channel image data for the selected well, field, timepoint
 * and Z, merges the visible channels into one RGB bitmap, and overlays region outlines built from
 * the analysis region database. Location changes enter through ChangeLocation, are cached by a
 * ParameterCacheTimer and replayed into the subclass's ChangeLocation_Main. UpdateImage fetches
 * the channel dictionary, and LoadedImage stores it, builds ViewImage and then runs
 * SetRegionViewModel on the STA thread. SetRegionViewModel reloads region and link-tree data only
 * when the location it last loaded no longer matches. UpdateRegionSetting then builds the
 * RegionsViewModel and groups it by FeatureDataID in RegionsDic, and GetClipImage cuts the
 * bounding box of one linked object out of ViewImage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using System.Windows;
using Welbetor.LS.PFAnalysis.Image;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Welbetor.LS.PFAnalysis.Region;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Provider;
using Welbetor.LS.PF.Utility;
using Welbetor.LS.PFData.MetaData;

namespace Welbetor.LS.PFAnalysis.AnalyzerWindows
{
	/// <summary>
	/// Subclasses supply CheckRegionVisibility, which filters regions by FeatureDataID in
	/// UpdateRegionView, and ChangeLocation_Main, which receives the location after the cache timer
	/// fires.
	/// </summary>
	public abstract class ImageViewMLCommonRegionViewModel : ImageViewMLCommonViewModel, IDisposable
	{
		private int controlIndex;
		/// <summary>
		/// Maps a channel number to its raw image data; the ViewImageSourceDic setter disposes the
		/// entries it replaces, so this object owns them.
		/// </summary>
		private Dictionary<int, ImageData> viewImageSourceDic;
		private BitmapSource viewImage;
		private int regionWidth;
		private int regionHeight;
		/// <summary>
		/// Ratio of displayed image size to region-coordinate size, set by UpdateViewParameter.
		/// </summary>
		private double regionWidthScale;
		private double regionHeightScale;
		private List<ChannelImagePresentationParamViewModel> channelImagePresentationParams;
		private List<ChannelViewSetting> viewSettingList;
		private bool doCreateImaging;
		private RegionsViewModel regions;
		private bool showObjectID;
		private bool showHighlightObjectID;
		private List<RegionViewMLSettingViewModel> regionSettingVMs;
		/// <summary>
		/// Lookup by setting Name, rebuilt every time RegionSettingVMs is assigned.
		/// </summary>
		private Dictionary<string, RegionViewMLSettingViewModel> regionSettingVMDic;
		private bool ignoreImageAreaMouseMove;
		private bool isRectangleMode;
		private bool isPolygonMode;
		private ObjectLinkSettingList targetObjectLinkSettingList;
		private Dictionary<string, Brush> targetObjectLinkColorDic;
		private bool hasAnalysisData;

		private bool isUpdateImage = true;
		/// <summary>
		/// Records the column, row, field, timepoint and Z the current region data were loaded for,
		/// so SetRegionViewModel can tell whether a reload is needed.
		/// </summary>
		private RegionSourceViewModel regionSource = new RegionSourceViewModel();
		/// <summary>
		/// FeatureDataID to the regions of that linked tree; cleared and refilled by
		/// UpdateRegionSetting.
		/// </summary>
		private Dictionary<long, List<RegionViewModel>> regionsDic = new Dictionary<long, List<RegionViewModel>>();
		private int maxShowCount = 100;
		/// <summary>
		/// Stays Rect.Empty until a ROI is assigned.
		/// </summary>
		private Rect roi = Rect.Empty;


		/// <summary>
		/// Starts with an empty handler, so On_ImageViewPreview_Completed can raise it with no
		/// subscriber attached.
		/// </summary>
		public event Action<ImageViewMLCommonRegionViewModel> ImageViewPreview_Completed = vm => { };

		public ImageViewMLCommonRegionViewModel()
		{
			// The timer's callback is the object[] overload of ChangeLocation, which unpacks the
			// cached array.
			this.cacheTimer = new ParameterCacheTimer(this.ChangeLocation);
		}

		public int ControlIndex { get => this.controlIndex; set => this.controlIndex = value; }

		public Dictionary<int, ImageData> ViewImageSourceDic
		{
			get
			{
				return this.viewImageSourceDic;
			}
			set
			{
				//古いViewImageSourceをdisposeしておく
				if (this.viewImageSourceDic != null)
				{
					foreach (var imageData in this.viewImageSourceDic.Values)
					{
						// Old entries are disposed before the new value is stored, so callers must
						// not keep using image data from the previous dictionary.
						imageData.Info.Dispose();
						imageData.Data.Dispose();
					}
				}

				this.viewImageSourceDic = value;
				this.RaisePropertyChanged("ViewImageSourceDic");
				// Width and height are recomputed from both ViewImage and the dictionary, so
				// setting either property keeps the image size in step.
				ImageWidth = ImageViewBaseViewModel.GetImageWidth(this.viewImage, this.viewImageSourceDic);
				ImageHeight = ImageViewBaseViewModel.GetImageHeight(this.viewImage, this.viewImageSourceDic);
			}
		}

		public BitmapSource ViewImage
		{
			get
			{
				return this.viewImage;
			}
			set
			{
				this.viewImage = value;
				this.RaisePropertyChanged("ViewImage");
				ImageWidth = ImageViewBaseViewModel.GetImageWidth(this.viewImage, this.viewImageSourceDic);
				ImageHeight = ImageViewBaseViewModel.GetImageHeight(this.viewImage, this.viewImageSourceDic);
			}
		}

		public int RegionWidth
		{
			get
			{
				return this.regionWidth;
			}
			set
			{
				this.regionWidth = value;
				this.RaisePropertyChanged("RegionWidth");
			}
		}

		public int RegionHeight
		{
			get
			{
				return this.regionHeight;
			}
			set
			{
				this.regionHeight = value;
				this.RaisePropertyChanged("RegionHeight");
			}
		}

		public double RegionWidthScale
		{
			get
			{
				return this.regionWidthScale;
			}
			set
			{
				this.regionWidthScale = value;
				this.RaisePropertyChanged("RegionWidthScale");
			}
		}

		public double RegionHeightScale
		{
			get
			{
				return this.regionHeightScale;
			}
			set
			{
				this.regionHeightScale = value;
				this.RaisePropertyChanged("RegionHeightScale");
			}
		}

		public List<ChannelImagePresentationParamViewModel> ChannelImagePresentationParams
		{
			get
			{
				return this.channelImagePresentationParams;
			}
			set
			{
				this.channelImagePresentationParams = value;
			}
		}

		public List<ChannelViewSetting> ViewSettingList
		{
			get
			{
				return this.viewSettingList;
			}
			set
			{
				this.viewSettingList = value;
			}
		}

		public bool DoCreateImaging
		{
			get
			{
				return this.doCreateImaging;
			}
			set
			{
				this.doCreateImaging = value;
				this.RaisePropertyChanged("DoCreateImaging");
			}
		}

		public bool IsUpdateImage
		{
			get
			{
				return this.isUpdateImage;
			}
			set
			{
				this.isUpdateImage = value;
				this.RaisePropertyChanged("IsUpdateImage");
			}
		}

		public RegionSourceViewModel RegionSource
		{
			get
			{
				return this.regionSource;
			}
			set
			{
				this.regionSource = value;
			}
		}

		public RegionsViewModel Regions
		{
			get
			{
				return this.regions;
			}
			set
			{
				// Assigning the instance already held does nothing and raises no change; a
				// different instance disposes the old one first.
				if (this.regions != value)
				{
					if (this.regions != null)
					{
						this.regions.Dispose();
					}

					this.regions = value;
					this.RaisePropertyChanged("Regions");
				}
			}
		}

		public Dictionary<long, List<RegionViewModel>> RegionsDic
		{
			get
			{
				return this.regionsDic;
			}
			set
			{
				this.regionsDic = value;
			}
		}

		public bool ShowObjectID
		{
			get
			{
				return this.showObjectID;
			}
			set
			{
				this.showObjectID = value;
				this.RaisePropertyChanged("ShowObjectID");
			}
		}

		public bool ShowHighlightObjectID
		{
			get
			{
				return this.showHighlightObjectID;
			}
			set
			{
				this.showHighlightObjectID = value;
				this.RaisePropertyChanged("ShowHighlightObjectID");
			}
		}

		public int MaxShowCount
		{
			get
			{
				return this.maxShowCount;
			}
			set
			{
				this.maxShowCount = value;
				this.RaisePropertyChanged("MaxShowCount");
			}
		}

		public List<RegionViewMLSettingViewModel> RegionSettingVMs
		{
			get
			{
				return this.regionSettingVMs;
			}
			set
			{
				this.regionSettingVMs = value;
				// A null list makes the foreach throw, and two settings with the same Name make
				// Dictionary.Add throw.
				this.RegionSettingVMDic = new Dictionary<string, RegionViewMLSettingViewModel>();
				foreach (var regionSettingVM in regionSettingVMs)
				{
					this.RegionSettingVMDic.Add(regionSettingVM.Name, regionSettingVM);
				}
			}
		}

		public Dictionary<string, RegionViewMLSettingViewModel> RegionSettingVMDic
		{
			get
			{
				return this.regionSettingVMDic;
			}
			set
			{
				this.regionSettingVMDic = value;
			}
		}

		public bool IgnoreImageAreaMouseMove
		{
			get
			{
				return this.ignoreImageAreaMouseMove;
			}
			set
			{
				this.ignoreImageAreaMouseMove = value;
				this.RaisePropertyChanged("IgnoreImageAreaMouseMove");
			}
		}

		public bool IsRectangleMode
		{
			get
			{
				return this.isRectangleMode;
			}
			set
			{
				this.isRectangleMode = value;
				this.RaisePropertyChanged("IsRectangleMode");
			}
		}

		public bool IsPolygonMode
		{
			get
			{
				return this.isPolygonMode;
			}
			set
			{
				this.isPolygonMode = value;
				this.RaisePropertyChanged("IsPolygonMode");
			}
		}

		public Rect ROI
		{
			get
			{
				return this.roi;
			}
			set
			{
				this.roi = value;
				this.RaisePropertyChanged("ROI");
			}
		}

		public ObjectLinkSettingList TargetObjectLinkSettingList
		{
			get
			{
				return this.targetObjectLinkSettingList;
			}
			set
			{
				this.targetObjectLinkSettingList = value;
			}
		}

		public Dictionary<string, Brush> TargetObjectLinkColorDic
		{
			get
			{
				return this.targetObjectLinkColorDic;
			}
			set
			{
				this.targetObjectLinkColorDic = value;
			}
		}

		public bool HasAnalysisData
		{
			get
			{
				return this.hasAnalysisData;
			}
			set
			{
				this.hasAnalysisData = value;
				this.RaisePropertyChanged("HasAnalysisData");
			}
		}

		public virtual void AddScaleBar()
		{
			this.AddScaleBar(typeof(ImageViewControlWithRegion));
		}

		/// <summary>
		/// Shows the pointer position and each channel's pixel value. With ImageWidth 512, x = 511
		/// is shown, while x = 512 or x = -1 gives "---, ---".
		/// </summary>
		public virtual void UpdateMouseLocationInfo(int x, int y)
		{
			//Regionのアクションより先にこのViewModelのアクションが呼ばれる場合がある。
			if (x > -1 && x < ImageWidth && y > -1 && y < ImageHeight)
			{
				this.LocationStr = $"{x}, {y}";
				var intensity = "";
				// When no channel data is loaded, the loop runs over an empty dictionary and
				// IntensityStr becomes empty.
				foreach (var image in this.ViewImageSourceDic ?? new Dictionary<int, ImageData>())
				{
					var chNumber = image.Key;
					// The pixel is indexed [x, y], column first. It is truncated to an int for
					// display, and every entry, including the last, ends with ", ". A channel
					// smaller than the point shows "----".
					var pixel = x < image.Value.Data.Width && y < image.Value.Data.Height ? ((int)image.Value.Data[x, y]).ToString() : "----";
					intensity += "Ch" + chNumber.ToString() + ":" + pixel + ", ";
				}
				this.IntensityStr = intensity;
			}
			else
			{
				this.LocationStr = "---, ---";
				this.IntensityStr = "---";
			}
		}

		//頻繁に処理が呼ばれ画像生成処理が後に回ると処理エラーになるためキャッシュしてタイマーで実行する
		private ParameterCacheTimer cacheTimer;
		public void ChangeLocation(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type)
		{
			// The array order must match the casts in the object[] overload below.
			cacheTimer.SetCache(new object[] { well, timepoint, field, z, type });
		}
		public void ChangeLocation(object[] param)
		{
			// Unpacks in the fixed order well, timepoint, field, z, operation type.
			ChangeLocation_Main((MeasurementWell)param[0], (int)param[1], (int)param[2], (int)param[3], (ImageLocationControl.OperationType)param[4]);
		}
		public abstract bool CheckRegionVisibility(long id);
		public abstract void ChangeLocation_Main(MeasurementWell well, int timepoint, int field, int z, ImageLocationControl.OperationType type);

		/// <summary>
		/// Returns silently when updates are disabled or no block or well is selected;
		/// DoCreateImaging stays true while the load runs.
		/// </summary>
		public virtual void UpdateImage()
		{
			if (this.IsUpdateImage == false || this.Block == null || this.SelectWell == null)
			{
				return;
			}

			this.DoCreateImaging = true;
			var param = WindowItemProvider.ViewMeasurement.GetImageDic(this.SelectWell.Well.Column, this.SelectWell.Well.Row, this.FIndex, this.TIndex, this.ZIndex);

			// Passes false, so LoadedImage never stops early from this path.
			this.LoadedImage(false, param);
		}

		private void LoadedImage(bool isStop, Dictionary<int, ImageData> arg2)
		{
			if (isStop) return;

			// The dictionary must be stored first because GetRBGImage reads ViewImageSourceDic,
			// and ViewImage must be set before SetRegionViewModel because UpdateViewParameter uses
			// ImageWidth and ImageHeight.
			this.ViewImageSourceDic = arg2;
			// A null dictionary clears the displayed image.
			this.ViewImage = arg2 != null ? this.GetRBGImage() : null;

			Welbetor.LS.PF.ControlLibrary.ViewModelBase.ExecInSTAThread(new Action(this.SetRegionViewModel));

			this.DoCreateImaging = false;
		}

		/// <summary>
		/// Re-merges the visible channels after a contrast change. Only the channel named by
		/// chNumber, and only when its auto contrast is on, gets a freshly computed contrast; every
		/// other visible channel uses its stored ContrastMin and ContrastMax.
		/// </summary>
		public void LoadImageByContrastChanged(int chNumber)
		{
			BitmapSource newimage = null;
			try
			{
				if (this.ViewImageSourceDic != null)
				{
					var paramList = new List<IScreenImageParameter>();
					var imageList = new List<IImage>();

					// ソートして重ねる
					var channelSetting = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;

					foreach (var view in WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(channelSetting, this.block))
					{
						// Single throws when no presentation parameter, or more than one, has this
						// channel number.
						var ic = this.ChannelImagePresentationParams.Single(prm => prm.ChannelNumber == view.Item1.VirtualCh.Number);
						if (ic.IsVisible)
						{
							if (ic.IsAutoContrastEnabled && chNumber == ic.ChannelNumber)
							{
								// Only the auto-contrast channel is skipped when its data is
								// missing; other visible channels index the dictionary directly
								// below.
								if (!this.ViewImageSourceDic.ContainsKey(ic.ChannelNumber))
								{
									continue;
								}
								ic.SetImageData(this.ViewImageSourceDic[ic.ChannelNumber]);
								int[] contrast = ic.GetContrast(view);

								var param = new ScreenImageParameter()
								{
									MinContrast = contrast[0],
									MaxContrast = contrast[1],
									Color = ic.DisplayColor,
									Gamma = 1,
									Mode = (int)ic.ViewMode,
								};
								paramList.Add(param);
							}
							else
							{
								var param = new ScreenImageParameter()
								{
									MinContrast = ic.ContrastMin,
									MaxContrast = ic.ContrastMax,
									Gamma = ic.IsAutoContrastEnabled ? 1 : ic.GammaValue,
									Color = ic.DisplayColor,
									Mode = (int)ic.ViewMode,
								};
								paramList.Add(param);
							}

							imageList.Add(this.ViewImageSourceDic[view.Item1.VirtualCh.Number].Data);
						}
					}
					// The current ViewImage is passed by reference so the merge can draw into it;
					// when ViewImage is not a WriteableBitmap the cast yields null.
					var wbitmap = this.viewImage as WriteableBitmap;
					ScreenImageManager.MergeImage(ref wbitmap, imageList, paramList);
					newimage = wbitmap;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Runs even when the dictionary is null or an exception is rethrown, so ViewImage
				// becomes null in those cases.
				this.ViewImage = newimage;
			}
		}

		/// <summary>
		/// Works in two passes: the first computes auto contrast for every listed channel and
		/// writes it back into the view settings, and the second collects parameters and image data
		/// for the visible channels only.
		/// </summary>
		private BitmapSource GetRBGImage()
		{
			if (this.ViewImageSourceDic == null)
			{
				return null;
			}

			// ソートして重ねる
			var channelSetting = WindowItemProvider.ViewMeasurement.Protocol.Source.ChannelSetting;
			WindowItemProvider.ViewMeasurement.ViewSetting.GetViewChSettingList(channelSetting, this.block);
			var viewChSetting = ViewSettingProvider.GetViewChSettingList(channelSetting, WindowItemProvider.ViewMeasurement.MeasurementBlock, this.ViewSettingList);

			// For example, three loaded channels against four view settings returns null and no
			// image is built.
			if (this.ViewImageSourceDic.Count != viewChSetting.Count)
			{
				return null;
			}

			// 一回画像を生成
			foreach (var item in viewChSetting)
			{
				var ic = this.ChannelImagePresentationParams.Single(prm => prm.ChannelNumber == item.Item1.VirtualCh.Number);
				// Each listed channel is looked up directly, so a channel absent from the
				// dictionary throws here even when the counts match.
				ic.SetImageData(this.ViewImageSourceDic[item.Item1.VirtualCh.Number]);

				// 自動の場合のみ-gettorで自動で作成している
				if (item.Item2.IsAuto)
				{
					// The computed values are stored in the setting item, which the second pass
					// then reads as MinContrast and MaxContrast.
					int[] contrast = ic.GetContrast(item);
					item.Item2.MinContrast = contrast[0];
					item.Item2.MaxContrast = contrast[1];
				}
			}

			var imageList = new List<IImage>();
			var paramList = new List<IScreenImageParameter>();

			foreach (var item in viewChSetting)
			{
				if (this.ViewImageSourceDic.ContainsKey(item.Item1.VirtualCh.Number) && item.Item2.IsVisible)
				{
					var param = new ScreenImageParameter()
					{
						MinContrast = item.Item2.MinContrast,
						MaxContrast = item.Item2.MaxContrast,
						Gamma = item.Item2.IsAuto ? 1 : item.Item2.GammaValue,
						Color = item.Item2.Color,
						Mode = (int)item.Item2.ViewMode
					};
					paramList.Add(param);
					imageList.Add(this.ViewImageSourceDic[item.Item1.VirtualCh.Number].Data);
				}
			}

			Func<BitmapSource> scc = () =>
			{
				if (this.ViewImageSourceDic == null)
				{
					return null;
				}
				var wbitmap = this.viewImage as WriteableBitmap;
				ScreenImageManager.MergeImage(ref wbitmap, imageList, paramList);
				return wbitmap;
			};
			// Dispatcher.Invoke blocks until the merge finishes on the application dispatcher and
			// returns the lambda's bitmap.
			return Application.Current.Dispatcher.Invoke(scc);

		}


		/// <summary>
		/// Chooses among four cases. An invalid location clears the regions. A different column,
		/// row or field, or a Z change with per-slice data, reloads regions and link trees, as does
		/// a timepoint change alone. A Z change with non-slice data only retargets the existing
		/// regions through UpdateRegionZIndex.
		/// </summary>
		public void SetRegionViewModel()
		{
			if (this.HasAnalysisData == true && (this.ViewImageSourceDic != null) && WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB != null)
			{
				var regionDB = WindowItemProvider.ViewMeasurement.AnalysisData.RegionDB;

				var column = this.SelectWell.Well.Column;
				var row = this.SelectWell.Well.Row;

				if (!regionDB.GetIsValidLocation(column, row, this.FIndex, this.TIndex, this.ZIndex))
				{
					// The location fields below are still recorded after this branch, so an
					// unchanged invalid location is checked again next time.
					this.UpdateRegionSetting(null, this.ZIndex, this.TIndex);
				}
				else if (this.RegionSource == null ||
						 this.RegionSource.Column != column ||
						 this.RegionSource.Row != row ||
						 this.RegionSource.FieldIndex != this.FIndex ||
						 this.RegionSource.IsSliceData && this.RegionSource.ZIndex != this.ZIndex)
				{
					this.regionSource.YRegionsDic = regionDB.GetYRegions(column, row, this.FIndex, this.TIndex, this.ZIndex);
					this.regionSource.LinkTreesDic = regionDB.GetLinkTrees(column, row, this.FIndex, this.TIndex, this.ZIndex);
					this.UpdateRegionSetting(this.regionSource, this.ZIndex, this.TIndex);
				}
				else if (this.RegionSource.TimePoint != this.TIndex)
				{
					this.regionSource.YRegionsDic = regionDB.GetYRegions(column, row, this.FIndex, this.TIndex, this.ZIndex);
					this.regionSource.LinkTreesDic = regionDB.GetLinkTrees(column, row, this.FIndex, this.TIndex, this.ZIndex);
					this.UpdateRegionSetting(this.regionSource, this.ZIndex, this.TIndex);
				}
				else if (!this.RegionSource.IsSliceData && this.RegionSource.ZIndex != this.ZIndex)
				{
					this.UpdateRegionZIndex(this.ZIndex);
				}

				// Recording the location after every branch makes the next call compare against
				// what is now shown.
				this.regionSource.Column = column;
				this.regionSource.Row = row;
				this.regionSource.FieldIndex = this.FIndex;
				this.regionSource.TimePoint = this.TIndex;
				this.regionSource.ZIndex = this.ZIndex;
				// EnabledZIndex sets IsSliceData; when true, regions are stored per Z and a Z
				// change needs a reload.
				this.regionSource.IsSliceData = regionDB.DBInfo.EnabledZIndex;
			}
			else
			{
				this.UpdateRegionSetting(null, this.ZIndex, this.TIndex);
			}
		}

		/// <summary>
		/// A null source, or one with no YRegions, leaves Regions null and RegionsDic empty.
		/// Otherwise the list is built from the RegionSource property, not from the regionSource
		/// argument.
		/// </summary>
		public void UpdateRegionSetting(RegionSourceViewModel regionSource, int zIndex, int timepoint)
		{
			RegionsViewModel regions;
			if (regionSource == null || regionSource.YRegionsDic == null || regionSource.YRegionsDic.Count == 0)
			{
				regions = null;
			}
			else
			{
				regions = this.CreateRegionViewModelList_Link(this.targetObjectLinkSettingList, this.RegionSource, zIndex);
			}

			if (regions != null)
			{
				var regionsSource = regionSource.YRegionsDic.Values.First();
				// Scales come from the first YRegions entry; for example, a 2048-pixel-wide image
				// over regions 1024 wide gives RegionWidthScale 2.0.
				this.UpdateViewParameter(regionsSource, this.ImageWidth, this.ImageHeight);
			}
			// Assigning through the property disposes the previous RegionsViewModel.
			this.Regions = regions;

			this.RegionsDic.Clear();
			if (Regions != null)
			{
				// Regions of the same linked tree share a FeatureDataID, so all of them land in
				// one list.
				foreach (RegionViewModel region in Regions)
				{
					var id = region.LinkTreeSource.FeatureDataID;
					if (!this.RegionsDic.ContainsKey(id))
					{
						this.RegionsDic.Add(id, new List<RegionViewModel>());
					}
					this.RegionsDic[id].Add(region);
				}
			}
			return;
		}

		/// <summary>
		/// Takes one LinkTrees per link setting from LinkTreesDic by its Name, which throws if the
		/// name is absent, and flattens every tree's regions into one RegionsViewModel in setting
		/// order.
		/// </summary>
		private RegionsViewModel CreateRegionViewModelList_Link(ObjectLinkSettingList targetObjectLinkSettings, RegionSourceViewModel source, int zIndex)
		{
			var regions = new RegionsViewModel();
			foreach (var linkSetting in targetObjectLinkSettings)
			{
				var linkTreesList = new List<LinkTrees>();

				linkTreesList.Add(source.LinkTreesDic[linkSetting.Name]);

				foreach (var linkTrees in linkTreesList)
				{
					var regionsDic = this.GetTreeRegionViewModelDic(linkSetting, linkTrees, source, zIndex);
					foreach (KeyValuePair<long, List<RegionViewModel>> kvp in regionsDic)
					{
						regions.AddRange(kvp.Value);
					}
				}
			}
			return regions;
		}

		internal void UpdateViewParameter(YRegions regions, int imageWidth, int imageHeigth)
		{
			this.RegionWidth = regions.Width;
			this.RegionHeight = regions.Height;
			// Double division, so a region width of zero gives infinity rather than an exception.
			this.RegionWidthScale = (double)imageWidth / (double)regions.Width;
			this.RegionHeightScale = (double)imageHeigth / (double)regions.Height;
		}

		/// <summary>
		/// Updates the Z of the existing region and track-line view models instead of rebuilding
		/// them, which is enough when region data are not stored per slice.
		/// </summary>
		public void UpdateRegionZIndex(int zIndex)
		{
			if (this.Regions == null)
			{
				return;
			}

			foreach (RegionViewModel region in this.Regions)
			{
				region.ZIndex = zIndex;
			}
			foreach (TrackLineViewModel trackLine in this.Regions.TrackLineList)
			{
				trackLine.ZIndex = zIndex;
			}
		}

		/// <summary>
		/// Builds one list per tree UniqueID, then for each node info, each tree and each object
		/// index in that node, adds one RegionViewModel. WriteIndex is the node's position in the
		/// setting's node list.
		/// </summary>
		private Dictionary<long, List<RegionViewModel>> GetTreeRegionViewModelDic(ObjectLinkSetting objectLinkSetting, LinkTrees linkTrees, RegionSourceViewModel source, int zIndex)
		{
			var regionsDic = new Dictionary<long, List<RegionViewModel>>();
			foreach (var tree in linkTrees.TreeUIDDic.Values)
			{
				regionsDic.Add(tree.UniqueID, new List<RegionViewModel>());
			}

			// 各ツリー内のNodeを取り出す
			foreach (LinkNodeInfo nodeInfo in linkTrees.LinkNodeInfoOfInfoKey.Values)
			{
				var regionsSource = source.YRegionsDic[nodeInfo.SourceObject];
				var nodeList = objectLinkSetting.GetNodeList().ToList();
				// Single throws if the link name is missing from the node list or appears more
				// than once.
				var item = nodeList.Single(i => i.Name == nodeInfo.LinkName);
				var writeIndexItem = nodeList.IndexOf(item);

				foreach (var tree in linkTrees.TreeUIDDic.Values)
				{
					var node = tree.GetNode(nodeInfo.NodePath);
					for (int i = 0; i < node.ObjectIndices.Count; i++)
					{
						int index = node.ObjectIndices[i];

						var regionViewModel = new RegionViewModel()
						{
							ParentSource = regionsSource,
							SourceObject = regionsSource[index],
							LinkTreesSource = linkTrees,
							LinkTreeSource = tree,
							LinkNodeInfo = nodeInfo,
							LinkNode = node,
							LinkNodeIndex = i,
							WriteIndex = writeIndexItem,
							ZIndex = zIndex
						};

						// Both RegionSettingVMDic and the link color dictionary must hold an entry
						// for the region's Name, or the indexer throws.
						var regionSetting = RegionSettingVMDic[regionViewModel.Name];
						// This first outline brush comes from the link color dictionary;
						// UpdateRegionView later replaces it with a brush made from the setting's
						// Color.
						regionViewModel.OutlineBrush = this.targetObjectLinkColorDic[regionViewModel.Name];
						regionViewModel.IsFill = regionSetting.IsFill;
						regionViewModel.VisibilityBase = regionSetting.IsVisible ? Visibility.Visible : Visibility.Collapsed;
						regionViewModel.Opacity = regionSetting.Opacity;
						regionViewModel.StrokeThickness = regionSetting.StrokeThickness;
						regionsDic[tree.UniqueID].Add(regionViewModel);
					}
				}
			}
			return regionsDic;
		}

		/// <summary>
		/// Reapplies the current settings to every region. A region is visible only when the
		/// subclass's CheckRegionVisibility accepts its FeatureDataID and its setting IsVisible.
		/// </summary>
		public virtual void UpdateRegionView()
		{
			if (this.Regions == null)
			{
				return;
			}

			foreach (var region in Regions)
			{
				var regionVisibility = this.RegionSettingVMDic[region.Name];
				var id = region.LinkTreeSource.FeatureDataID;
				region.IsFill = regionVisibility.IsFill;
				region.VisibilityBase = this.CheckRegionVisibility(id) && regionVisibility.IsVisible ? Visibility.Visible : Visibility.Collapsed;
				region.Opacity = regionVisibility.Opacity;
				region.StrokeThickness = regionVisibility.StrokeThickness;
				region.OutlineBrush = new SolidColorBrush(regionVisibility.Color);
				// A frozen brush is read-only and can be used from threads other than the one that
				// created it.
				region.OutlineBrush.Freeze();
			}
			Welbetor.LS.PF.ControlLibrary.ViewModelBase.ExecInSTAThread(new Action(this.Regions.UpdateRegionView));
		}

		/// <summary>
		/// Collects every object of the tree with this FeatureDataID across all link settings and
		/// node infos, and clips the union of their boxes at the current ZIndex. For example, boxes
		/// at (10, 20) sized 30 by 40 and at (50, 5) sized 10 by 10 give left 10, top 5, right 60,
		/// bottom 60, so the clip rectangle is (10, 5, 50, 55).
		/// </summary>
		public BitmapSource GetClipImage(RegionViewModel regionViewModel)
		{
			if (this.ViewImage == null)
			{
				return null;
			}
			if (regionViewModel.LinkTreeSource == null)
			{
				return null;
			}

			var id = regionViewModel.LinkTreeSource.FeatureDataID;

			var clipRegions = new YRegions();
			foreach (var linkSetting in this.TargetObjectLinkSettingList)
			{
				var linkTrees = this.RegionSource.LinkTreesDic[linkSetting.Name];
				// Every link setting must hold a tree with this FeatureDataID, or the indexer
				// throws.
				var tree = linkTrees.TreeUIDDic[id];
				foreach (var nodeInfo in linkTrees.LinkNodeInfoOfInfoKey.Values)
				{
					var node = tree.GetNode(nodeInfo.NodePath);
					foreach (int index in node.ObjectIndices)
					{
						clipRegions.Add(this.regionSource.YRegionsDic[nodeInfo.SourceObject][index]);
					}
				}
			}

			// The bounds start at the extreme ints and then shrink or grow to fit the regions. If
			// no region has a non-null slice with Area > 0 at the current ZIndex, the values are
			// never replaced, and no clip image is produced.
			int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
			foreach (var region in clipRegions)
			{
				if (region[this.ZIndex] != null && region[this.ZIndex].Area > 0)
				{
					var l = region[this.ZIndex].LocationBaseX;
					var t = region[this.ZIndex].LocationBaseY;
					var r = region[this.ZIndex].LocationBaseX + region[this.ZIndex].Width;
					var b = region[this.ZIndex].LocationBaseY + region[this.ZIndex].Height;
					if (l < left)
					{
						left = l;
					}
					if (r > right)
					{
						right = r;
					}
					if (t < top)
					{
						top = t;
					}
					if (b > bottom)
					{
						bottom = b;
					}
				}
			}

			if (right < left || bottom < top)
			{
				return null;
			}
			// The rectangle is in region coordinates and is applied to ViewImage pixels with no
			// RegionWidthScale.
			return ClipImage(new Int32Rect(left, top, right - left, bottom - top), this.ViewImage);
		}

		public BitmapSource GetClipImage(Int32Rect rect)
		{
			// The rectangle is used as given, with no clamping to the image size.
			return ClipImage(rect, this.ViewImage);
		}

		/// <summary>
		/// Copies the rectangle out of a 3-byte-per-pixel bitmap into a new Rgb24 bitmap. For
		/// example, with rect.X 10, rect.Y 5 and source stride 1536, the first copied row starts at
		/// byte 5 * 1536 + 30 = 7710.
		/// </summary>
		private static unsafe BitmapSource ClipImage(Int32Rect rect, BitmapSource oneFieldBitmap)
		{
			var src = oneFieldBitmap as WriteableBitmap;

			// 表示用Bitmap
			WriteableBitmap bitmap = null;
			int imageWidth = 0;
			int imageHeight = 0;
			int imageStride = 0;
			int imageSize = 0;
			byte* imagePointer_byte = null;

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				// Creation and locking run on the dispatcher so the new bitmap belongs to the UI
				// thread; the copy then runs on the calling thread through raw pointers.
				bitmap = new WriteableBitmap(rect.Width, rect.Height, 96, 96, System.Windows.Media.PixelFormats.Rgb24, null);

				bitmap.Lock();
				imageWidth = bitmap.PixelWidth;
				imageHeight = bitmap.PixelHeight;
				imageStride = bitmap.BackBufferStride;
				imageSize = imageWidth * imageHeight;
				imagePointer_byte = (byte*)bitmap.BackBuffer.ToPointer();
			}));

			src.Lock();
			unsafe
			{
				var srcImagePointerByte = (byte*)src.BackBuffer.ToPointer();
				int srcImageStride = src.BackBufferStride;
				for (int y = 0; y < imageHeight; y++)
				{
					var pixel = imagePointer_byte + y * imageStride;
					// Offsets in the source use its own stride, while the target rows use the clip
					// bitmap's stride.
					var srcPixcel = srcImagePointerByte + ((rect.Y + y) * srcImageStride) + (3 * rect.X);
					for (int x = 0; x < imageWidth; x++)
					{
						pixel[x * 3] = srcPixcel[x * 3];
						(pixel + x * 3)[1] = (srcPixcel + x * 3)[1];
						(pixel + x * 3)[2] = (srcPixcel + x * 3)[2];
					}
				}
			}

			Application.Current.Dispatcher.Invoke(new Action(() =>
			{
				// The whole clip is marked dirty before Unlock so the new pixels are picked up
				// when it is displayed.
				bitmap.AddDirtyRect(new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight));
				bitmap.Unlock();
			}));
			// The source stays locked until the copy is done and the target is unlocked.
			src.Unlock();

			return bitmap;
		}

		public void ResetRegionSource()
		{
			// Replaces the record of the loaded location with a fresh instance, so
			// SetRegionViewModel's next comparison runs against its initial values.
			this.RegionSource = new RegionSourceViewModel();
		}

		public void On_ImageViewPreview_Completed(ImageViewMLCommonRegionViewModel vm)
		{
			// Raises ImageViewPreview_Completed with the given view model, which can be a
			// different one from this instance.
			ImageViewPreview_Completed(vm);
		}

		public void Dispose()
		{
		}
	}
}
