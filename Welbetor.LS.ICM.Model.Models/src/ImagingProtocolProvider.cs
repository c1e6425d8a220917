/*
 * Holds the measurement protocol being edited or run, and derives from it the data the imaging
 * steps need: stage coordinates for each well, the Z slice numbers each channel takes, and one
 * channel per filter wheel. SetProtocol stores the source, binds each channel's light source and
 * emission filter to the equipment, clamps Z slice counts, selects the first channel and sets
 * environment control info by machine type. The overload that takes an ImagingResult also rebuilds
 * every channel's camera accessor. InitializeWells rebuilds the well list from container and
 * attachment geometry and seeds the shared well setting. Most instance members read Protocol, so a
 * source carrying an imaging protocol must be set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.LocalizeResource.Properties;
using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;

namespace Welbetor.LS.ICM.Model.Models
{
	public class ImagingProtocolProvider
	{
		/// <summary>
		/// Backing store for Source; Protocol is read through it on every access, so replacing it
		/// switches every derived lookup at once.
		/// </summary>
		private MeasurementProtocol source;

		/// <summary>
		/// Changed only through the SelectedChannel setter, which can keep, replace or clear it.
		/// </summary>
		private Channel selectedChannel;

		/// <summary>
		/// Maps each supported Z stack mode to a function that turns a channel and a Z setting into
		/// 1-based slice numbers. For All with Slices = 5 the result is [1, 2, 3, 4, 5]; the other
		/// modes delegate to NumericSequence, and NSlices and CenterNSlices also pass the channel's
		/// ZSliceNumber. A mode missing from this table makes every Z lookup below throw
		/// NotSupportedException.
		/// </summary>
		private Dictionary<EChannelZStackMode, Func<Channel, ZSetting, int[]>> GetChannelZIndexesDic =
			new Dictionary<EChannelZStackMode, Func<Channel, ZSetting, int[]>>
			{
				{
					EChannelZStackMode.All,
					(Channel c, ZSetting zr) => Enumerable.Range(1, zr.Slices).ToArray()
				},
				{
					EChannelZStackMode.Center1,
					(Channel c, ZSetting zr) => NumericSequence.GetCenter1(zr.Slices)
				},
				{
					EChannelZStackMode.NSlices,
					(Channel c, ZSetting zr) => NumericSequence.GetExpressedSequence(zr.Slices, c.ZParameter.ZSliceNumber)
				},
				{
					EChannelZStackMode.CenterNSlices,
					(Channel c, ZSetting zr) => NumericSequence.GetCenterNSequence(zr.Slices, c.ZParameter.ZSliceNumber)
				}
			};

		private BoolSettingItemBase waterShortageAlarmEnabled = new BoolSettingItemBase
		{
			Value = true,
			Default = true,
			Attribute = new ItemAttr
			{
				Caption = "Water Alarm Enabled",
				Description = "Water Full / Shortage alarm watch"
			}
		};

		/// <summary>
		/// Defaults to 20 % and may range from 0 to 80 %; its upper bound equals the full-alarm
		/// default.
		/// </summary>
		private NumericSettingItemBase<decimal> waterShortageAlarmThreshold = new NumericSettingItemBase<decimal>
		{
			Value = 20m,
			Default = 20m,
			Maximum = 80m,
			Minimum = 0m,
			Attribute = new ItemAttr
			{
				Caption = "Water Shortage Alarm Threshold",
				Description = "",
				Unit = "%"
			}
		};

		/// <summary>
		/// Defaults to 80 % and may range from 20 to 100 %; its lower bound equals the
		/// shortage-alarm default.
		/// </summary>
		private NumericSettingItemBase<decimal> waterFullAlarmThreshold = new NumericSettingItemBase<decimal>
		{
			Value = 80m,
			Default = 80m,
			Maximum = 100m,
			Minimum = 20m,
			Attribute = new ItemAttr
			{
				Caption = "Water Full Alarm Threshold",
				Description = "",
				Unit = "%"
			}
		};

		/// <summary>
		/// InitializeImagingProtocol replaces its EnvironmentControlInfo for the CV1000, ICM and CQ
		/// machine types; it is left as it was for any other type.
		/// </summary>
		private EnvironmentProtocol environmentProtocol = new EnvironmentProtocol();

		/// <summary>
		/// Nothing in this class writes to it apart from its property setter.
		/// </summary>
		private EnvironmentProtocol handlingEnvironmentProtocol = new EnvironmentProtocol();

		private EFolderDividingMethod folderDividingMethod;

		public MeasurementProtocol Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}
		}

		/// <summary>
		/// Null when no source is set, and also when the source carries no imaging protocol.
		/// </summary>
		public ImagingProtocol Protocol
		{
			get
			{
				if (source == null)
				{
					return null;
				}
				return source.ImagingProtocol;
			}
		}

		/// <summary>
		/// Always the first objective in the list. Both accessors throw when Protocol is null, and
		/// the getter also throws when the list is empty.
		/// </summary>
		public ObjectiveLens SelectedObjectiveLens
		{
			get
			{
				return Protocol.ObjectiveList.First();
			}
			set
			{
				Protocol.ObjectiveList[0] = value;
			}
		}

		public Channel SelectedChannel
		{
			get
			{
				return selectedChannel;
			}
			set
			{
				// A non-null value is stored as given. Null means "recheck": the current channel
				// is kept if a channel with the same Number is still in the list; otherwise the
				// first channel is taken, or null if the list is empty. Without a protocol or a
				// current channel the selection is cleared.
				if (value != null)
				{
					selectedChannel = value;
					return;
				}
				if (Protocol != null && selectedChannel != null)
				{
					if (!Protocol.ChannelList.Any(delegate (Channel item)
					{
						return item.Number == selectedChannel.Number;
					}))
					{
						selectedChannel = Protocol.ChannelList.FirstOrDefault();
					}
				}
				else
				{
					selectedChannel = null;
				}
			}
		}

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

		/// <summary>
		/// Throws when Protocol is null, so check Protocol before reading it.
		/// </summary>
		public bool IsFastTimelapse => Protocol.TimelapsSetting.TimelapseSelectType == ETimelapseSelectType.Fast;

		public BoolSettingItemBase WaterShortageAlarmEnabled
		{
			get
			{
				return waterShortageAlarmEnabled;
			}
			set
			{
				waterShortageAlarmEnabled = value;
			}
		}

		public NumericSettingItemBase<decimal> WaterShortageAlarmThreshold
		{
			get
			{
				return waterShortageAlarmThreshold;
			}
			set
			{
				waterShortageAlarmThreshold = value;
			}
		}

		public NumericSettingItemBase<decimal> WaterFullAlarmThreshold
		{
			get
			{
				return waterFullAlarmThreshold;
			}
			set
			{
				waterFullAlarmThreshold = value;
			}
		}

		public EnvironmentProtocol EnvironmentProtocol
		{
			get
			{
				return environmentProtocol;
			}
			set
			{
				environmentProtocol = value;
			}
		}

		public EnvironmentProtocol HandlingEnvironmentProtocol
		{
			get
			{
				return handlingEnvironmentProtocol;
			}
			set
			{
				handlingEnvironmentProtocol = value;
			}
		}

		/// <summary>
		/// The attachment X, less the plate width, gives the plate's left edge. The Y value is
		/// passed through unchanged, and callers step rows downward from it. Example: attachment X
		/// 130 and width 127.76 give a left edge of 2.24.
		/// </summary>
		private static void GetPlateLeftTopPoint(AttachmentProvider attachmentProvider, Microplate wellPlate, out decimal plateLeft, out decimal plateBottom)
		{
			GetAttachmentPoint(attachmentProvider, out plateLeft, out plateBottom);
			plateLeft -= wellPlate.Width_mm;
		}

		/// <summary>
		/// Only the first holder is read. Both branches add half the lens access window to a guide
		/// wall offset, e.g. window X 100 and Right 30 give centerX 80. For WellPlate_FixedLens the
		/// guide wall is cast to GuideWallAll, which throws if it is another type, and the Top of
		/// the first obstacle is subtracted; all other attachment types add GuideWallAll.Top.
		/// </summary>
		public static void GetAttachmentPoint(AttachmentProvider attachmentProvider, out decimal centerX, out decimal bottomY)
		{
			HolderInfo holderInfo = attachmentProvider.HolderInfoList.First();
			if (attachmentProvider.Attachment.AttachmentType == EAttachmentType.WellPlate_FixedLens)
			{
				GuideWallAll guideWall = (GuideWallAll)holderInfo.GuideWall;
				Obstacle obstacle = holderInfo.ObstacleList.First();
				centerX = holderInfo.LensAccessWindowSize.X / 2m + guideWall.Right;
				bottomY = holderInfo.LensAccessWindowSize.Y / 2m - obstacle.Top;
			}
			else
			{
				centerX = holderInfo.LensAccessWindowSize.X / 2m + holderInfo.GuideWallAll.Right;
				bottomY = holderInfo.LensAccessWindowSize.Y / 2m + holderInfo.GuideWallAll.Top;
			}
		}

		/// <summary>
		/// Turns UseFPS off as soon as any channel's camera has FPS setting disabled. It never
		/// turns UseFPS back on, skips channels with no camera, and does nothing for a null
		/// protocol.
		/// </summary>
		public static void UpdateTimelapseSeting(ImagingProtocol protocol)
		{
			if (protocol == null)
			{
				return;
			}
			TimelapsSetting timeLapseProtocol = protocol.TimelapsSetting;
			foreach (Channel channel in protocol.ChannelList)
			{
				if (channel.CameraSetting.Camera?.IsFPSSettingDisabled == true)
				{
					timeLapseProtocol.UseFPS = false;
					break;
				}
			}
		}

		/// <summary>
		/// Ratio of the camera's effective pixel area to a fixed 2560 x 2160 reference. Example: a
		/// 2048 x 2048 camera gives 4194304 / 5529600 ≈ 0.7585.
		/// </summary>
		public static double GetCameraSizeRatio(CameraAccessor camera)
		{
			int referenceHorizontalPixels = 2560;
			int referenceVerticalPixels = 2160;
			int deviceEffectiveHorizontalPixels_pixel = camera.DeviceEffectiveHorizontalPixels_pixel;
			int deviceEffectiveVerticalPixels_pixel = camera.DeviceEffectiveVerticalPixels_pixel;
			return (double)(deviceEffectiveHorizontalPixels_pixel * deviceEffectiveVerticalPixels_pixel) / (double)(referenceHorizontalPixels * referenceVerticalPixels);
		}

		/// <summary>
		/// Walks acquisitions and their channel numbers in order; the first enabled channel met for
		/// each filter wheel wins, and a missing FilterWheelIndex counts as wheel 1. Example: order
		/// ch3 (wheel 2), ch1 (wheel 1), ch2 (wheel 2) gives [ch1, ch3] after sorting by wheel.
		/// SingleOrDefault throws if two channels share a number.
		/// </summary>
		public static List<Channel> GetFirstAcquisitionChannelEachFilterWheel(List<Channel> channelList, AcquisitionSetting acqSetting)
		{
			Dictionary<int, Channel> channelByWheel = new Dictionary<int, Channel>();
			foreach (AcquisitionItem acquisition in acqSetting.AcquisitionList)
			{
				foreach (int chNo in acquisition.ChannelNumberList)
				{
					Channel channel = channelList.SingleOrDefault(delegate (Channel c)
					{
						return c.Number == chNo;
					});
					if (channel != null && channel.IsEnabled)
					{
						int filterWheelIndex = channel.Emission.FilterWheelIndex.HasValue ? channel.Emission.FilterWheelIndex.Value : 1;
						if (!channelByWheel.ContainsKey(filterWheelIndex))
						{
							channelByWheel.Add(filterWheelIndex, channel);
						}
					}
				}
			}
			return channelByWheel.OrderBy((KeyValuePair<int, Channel> x) => x.Key).Select((KeyValuePair<int, Channel> x) => x.Value).ToList();
		}

		/// <summary>
		/// Same selection, but list order decides which channel wins: grouping keeps source order,
		/// so each wheel yields its first enabled channel in the list, and the groups are sorted by
		/// wheel index.
		/// </summary>
		public static List<Channel> GetFirstAcquisitionChannelEachFilterWheel(List<Channel> list)
		{
			List<Channel> result = new List<Channel>();
			foreach (IGrouping<int, Channel> item in from c in list
				where c.IsEnabled
				group c by c.Emission.FilterWheelIndex ?? 1 into c
				orderby c.Key
				select c)
			{
				Channel channel = item.FirstOrDefault();
				if (channel != null)
				{
					result.Add(channel);
				}
			}
			return result;
		}

		/// <summary>
		/// The channels are bound to the equipment before the camera assignment manager runs, since
		/// that call follows the initialization.
		/// </summary>
		public void SetProtocol(MeasurementProtocol protocol, EquipmentConfiguration equip)
		{
			InitializeImagingProtocol(protocol, equip);
			CameraAssignManager.Current.SetNotAssignedCameraToEachChannel();
		}

		/// <summary>
		/// After the same initialization, gives each channel a camera accessor sized to the
		/// aperture recorded in the result. Camera INI files are cached by path, so each file is
		/// loaded at most once per call.
		/// </summary>
		public void SetProtocol(MeasurementProtocol source, EquipmentConfiguration equip, ImagingResult result)
		{
			InitializeImagingProtocol(source, equip);
			Dictionary<string, CameraBaseParameter> cameraParameterByIniFile = new Dictionary<string, CameraBaseParameter>();
			foreach (Channel ch in Protocol.ChannelList)
			{
				// Single throws unless the result holds exactly one aperture result for the
				// channel's camera number and the equipment holds exactly one port for its
				// parameter key.
				CameraApertureResult ar = result.CameraApertureResults.Single((CameraApertureResult e) => e.CameraNumber == ch.CameraSetting.Number);
				CameraPortInformation cpInfo = equip.CameraPortInfos.Single((CameraPortInformation e) => e.SimpleCameraParameterKey == ch.CameraSetting.SimpleCameraParameterKey);
				CameraBaseParameter cameraBaseParameter = null;
				if (cameraParameterByIniFile.ContainsKey(cpInfo.CameraParameter.Camera.CamIniFile))
				{
					cameraBaseParameter = cameraParameterByIniFile[cpInfo.CameraParameter.Camera.CamIniFile];
				}
				else if (File.Exists(cpInfo.CameraParameter.Camera.CamIniFile))
				{
					cameraBaseParameter = CameraBaseParameter.Load(cpInfo.CameraParameter.Camera.CamIniFile);
					cameraParameterByIniFile.Add(cpInfo.CameraParameter.Camera.CamIniFile, cameraBaseParameter);
				}
				// When the INI file was found, the accessor comes from its specification and
				// properties, with the recorded aperture as the effective size.
				if (cameraBaseParameter != null)
				{
					ch.CameraSetting.Camera = new CameraAccessor(cameraBaseParameter.CameraBaseSpecification, cameraBaseParameter.CameraBaseProperty, ar.ApertureHorizontalPixels, ar.ApertureVerticalPixels);
					continue;
				}
				// With no INI file, the channel's info is looked up by channel number, falling
				// back to the first entry (which throws if the list is empty). Cell size = pixel
				// size / binning × magnification; e.g. 0.65 / 2 × 20 = 6.5.
				Welbetor.LS.ICM.Models.ModelData.Schema.ChannelInfo channelInfo = result.ChannelInfoList.SingleOrDefault((Welbetor.LS.ICM.Models.ModelData.Schema.ChannelInfo e) => e.Ch == ch.Number);
				if (channelInfo == null)
				{
					channelInfo = result.ChannelInfoList.First();
				}
				decimal magnification = Protocol.ObjectiveList[ch.ObjectiveIndex].Magnification;
				ch.CameraSetting.Camera = new CameraAccessor
				{
					EffectiveHorizontalPixels_pixel = ar.ApertureHorizontalPixels,
					EffectiveVerticalPixels_pixel = ar.ApertureVerticalPixels,
					HorizonalCellSize_um = channelInfo.HorizontalPixelSize / (decimal)ch.CameraSetting.Binning * magnification,
					VerticalCellSize_um = channelInfo.VerticalPixelSize / (decimal)ch.CameraSetting.Binning * magnification
				};
			}
			cameraParameterByIniFile.Clear();
			// When wells do not share one setting, the first enabled well is selected; First
			// throws if none is enabled.
			if (!Protocol.Wells.UsesSameSettingParWell)
			{
				Protocol.SelectedWell = Protocol.EnabledWells.First();
			}
		}

		private void InitializeImagingProtocol(MeasurementProtocol source, EquipmentConfiguration equip)
		{
			// Source is assigned before the null checks, so an early return still leaves the new
			// source in place.
			Source = source;
			if (equip == null || source == null || Protocol == null)
			{
				return;
			}
			foreach (Channel item in Protocol.ChannelList)
			{
				item.LightSource.Target = equip.LightSourceList.GetLightSource(item.LightSource.LightSourceIndex);
				item.Emission.Target = equip.EmissionFilters.GetFilter(item.Emission.Name);
				// A slice count above the protocol's Slices is reduced to Slices, but never below
				// 3. Example: Slices 5 and ZSliceNumber 7 give 5; Slices 2 and ZSliceNumber 4 give
				// 3.
				if (item.ZParameter.ZSliceNumber > Protocol.ZSetting.Slices)
				{
					item.ZParameter.ZSliceNumber = ((Protocol.ZSetting.Slices > 3) ? Protocol.ZSetting.Slices : 3);
				}
			}
			ObjectiveLens objectiveLens = source.ImagingProtocol.ObjectiveList.FirstOrDefault();
			// The water immersion index is filled from the revolver options only for a water lens
			// that has none yet, so a stored index is never overwritten.
			if (objectiveLens != null && objectiveLens.Immersion == ImmersionType.Water && !objectiveLens.WaterImmersionLensIndex.HasValue)
			{
				SetWaterImmersionLensIndex(objectiveLens, equip.ObjectiveLensRevolverOptionList);
			}
			// Passing null here runs the setter's recheck, which ends with null whenever the list
			// is empty.
			SelectedChannel = ((Protocol.ChannelList.Count > 0) ? Protocol.ChannelList.First() : null);
			// The environment table type is 2 only with an SS2000 handling machine, and CQV
			// machines get the extended well plate attachment type.
			switch (equip.MachineType)
			{
			default:
				return;
			case EMachineType.CV1000:
				EnvironmentProtocol.EnvironmentControlInfo = new EnvironmentControlInfo
				{
					CoverType = ECoverType.BlueWhite,
					AttachmentType = 0,
					EnvironmentControlTableType = 1
				};
				return;
			case EMachineType.ICM:
			case EMachineType.CQ:
			{
				int environmentControlTableType = equip.HandlingMachineType.IsSS2000() ? 2 : 1;
				EAttachmentType aType = ((!equip.MachineType.IsCQV()) ? EAttachmentType.WellPlate_MoveLens : EAttachmentType.WellPlateEx_MoveLens);
				EnvironmentProtocol.EnvironmentControlInfo = new EnvironmentControlInfo
				{
					CoverType = ECoverType.CQ,
					AttachmentType = (int)aType,
					EnvironmentControlTableType = environmentControlTableType
				};
				break;
			}
			}
		}

		/// <summary>
		/// The well list is cleared before either builder runs. wellsCount is used only by the
		/// branches that create one well per holder.
		/// </summary>
		public void InitializeWells(SampleContainer sampleContainer, AttachmentProvider attachment, EMachineType machineType)
		{
			int wellsCount = attachment.GetWellsCount(sampleContainer);
			Protocol.Wells.Clear();
			if (machineType == EMachineType.CV1000)
			{
				InitilaizeWellsCV1000(sampleContainer, attachment, wellsCount);
			}
			else
			{
				InitilaizeWellsICM(sampleContainer, attachment, wellsCount);
			}
		}

		/// <summary>
		/// The branch is chosen from the additional attachment and its first usable container type.
		/// Containers are cast with "as", so a container of the wrong type becomes null and fails
		/// on first use.
		/// </summary>
		private void InitilaizeWellsICM(SampleContainer sampleContainer, AttachmentProvider attachmentProvider, int wellCount)
		{
			if (attachmentProvider.AdditionalAttachment == null)
			{
				Microplate microplate = sampleContainer as Microplate;
				GetPlateLeftTopPoint(attachmentProvider, microplate, out var plateLeft, out var plateBottom);
				int wellNumber = 1;
				for (int i = 1; i <= microplate.RowCount; i++)
				{
					for (int j = 1; j <= microplate.ColumnCount; j++)
					{
						Well well = new Well
						{
							Number = wellNumber,
							Column = j,
							Row = i,
							Areas = new List<Area>()
						};
						// Wells are numbered row by row, so number = (row − 1) × ColumnCount +
						// column. Example: plateLeft 2, margin 14.38, pitch 9, column 3 give X =
						// 34.38; plateBottom 80, top margin 11.24, pitch 9, row 2 give Y = 59.76.
						decimal x = plateLeft + (microplate.LeftMargin_mm + microplate.LeftMarginOffset_mm) + (decimal)(j - 1) * microplate.ColumnPitch_mm;
						decimal y = plateBottom - (microplate.TopMargin_mm + microplate.TopMarginOffset_mm) - (decimal)(i - 1) * microplate.RowPitch_mm;
						well.CenterCoord = new Coord
						{
							X = x,
							Y = y
						};
						Protocol.Wells.Add(well);
						wellNumber++;
					}
				}
			}
			else if (attachmentProvider.AdditionalAttachment != null && attachmentProvider.AdditionalAttachment.UsableContainerTypeList[0] == HolderItemType.CoverGlassChamber)
			{
				CoverGlassChamber coverGlassChamber = sampleContainer as CoverGlassChamber;
				HolderInfo holderInfo = attachmentProvider.HolderInfoList.First();
				int wellNumber = 1;
				// Uses the origin of the first container site as the chamber's reference corner,
				// with its X reduced by the chamber width.
				decimal left = holderInfo.ContainerSites[0].Origine.X - coverGlassChamber.Width_mm;
				decimal top = holderInfo.ContainerSites[0].Origine.Y;
				for (int k = 1; k <= coverGlassChamber.RowCount; k++)
				{
					for (int l = 1; l <= coverGlassChamber.ColumnCount; l++)
					{
						Well well = new Well
						{
							Number = wellNumber,
							Column = l,
							Row = k,
							Areas = new List<Area>()
						};
						decimal x = left + (coverGlassChamber.LeftMargin_mm + coverGlassChamber.LeftMarginOffset_mm) + (decimal)(l - 1) * coverGlassChamber.ColumnPitch_mm;
						decimal y = top - (coverGlassChamber.TopMargin_mm + coverGlassChamber.TopMarginOffset_mm) - (decimal)(k - 1) * coverGlassChamber.RowPitch_mm;
						well.CenterCoord = new Coord
						{
							X = x,
							Y = y
						};
						Protocol.Wells.Add(well);
						wellNumber++;
					}
				}
			}
			else if (attachmentProvider.AdditionalAttachment.UsableContainerTypeList[0] == HolderItemType.Dish60mm || attachmentProvider.AdditionalAttachment.UsableContainerTypeList[0] == HolderItemType.Dish)
			{
				// One well per holder in a single row, centred on the holder; HolderInfoList must
				// hold at least wellCount entries.
				for (int m = 0; m < wellCount; m++)
				{
					Well well = new Well()
					{
						Number = m + 1,
						Column = m + 1,
						Row = 1,
						Areas = new List<Area>()
					};
					well.CenterCoord = attachmentProvider.HolderInfoList[m].Center;
					Protocol.Wells.Add(well);
				}
			}
			else if (attachmentProvider.AdditionalAttachment.UsableContainerTypeList.Contains(HolderItemType.PreparedSlide) && attachmentProvider.AdditionalAttachment.HolderInfoList[0].ContainerSites.Count != 0)
			{
				int wellNumber = 1;
				PreparedSlide presideSlide = sampleContainer as PreparedSlide;
				decimal width_mm = (sampleContainer as PreparedSlide).Width_mm;
				for (int n = 1; n <= presideSlide.RowCount; n++)
				{
					// Each row spans four slide sites side by side, so it holds ColumnCount × 4
					// wells. Example: ColumnCount 2 and slideColumn 5 give site index 2 and column
					// 1 on that site. The sites list must therefore hold at least four entries.
					for (int slideColumn = 1; slideColumn <= presideSlide.ColumnCount * 4; slideColumn++)
					{
						Well well = new Well
						{
							Number = wellNumber,
							Column = slideColumn,
							Row = n,
							Areas = new List<Area>()
						};
						int siteIndex = (slideColumn - 1) / presideSlide.ColumnCount;
						int column = (slideColumn - 1) % presideSlide.ColumnCount + 1;
						ContainerSite containerSite = attachmentProvider.AdditionalAttachment.HolderInfoList[0].ContainerSites[siteIndex];
						decimal left = containerSite.Origine.X - width_mm;
						decimal top = containerSite.Origine.Y;
						decimal x = left + (presideSlide.LeftMargin_mm + presideSlide.LeftMarginOffset_mm) + (decimal)(column - 1) * presideSlide.ColumnPitch_mm;
						decimal y = top - (presideSlide.TopMargin_mm + presideSlide.TopMarginOffset_mm) - (decimal)(n - 1) * presideSlide.RowPitch_mm;
						well.CenterCoord = new Coord
						{
							X = x,
							Y = y
						};
						Protocol.Wells.Add(well);
						wellNumber++;
					}
				}
			}
			else if (attachmentProvider.AdditionalAttachment.UsableContainerTypeList.Contains(HolderItemType.PreparedSlide))
			{
				// Without container sites, a slide holder gets one well per holder, the same as
				// dishes.
				for (int holderIndex = 0; holderIndex < wellCount; holderIndex++)
				{
					Well well = new Well
					{
						Number = holderIndex + 1,
						Column = holderIndex + 1,
						Row = 1,
						Areas = new List<Area>()
					};
					well.CenterCoord = attachmentProvider.HolderInfoList[holderIndex].Center;
					Protocol.Wells.Add(well);
				}
			}
			// The shared setting is created only when absent or lacking a centre. The new well is
			// handed to CopyCommonItem on the first non-ignored well; First throws if no such well
			// exists.
			if (Protocol.Wells.SameSetting == null || Protocol.Wells.SameSetting.CenterCoord == null)
			{
				Well sameSetting = new Well
				{
					Areas = new List<Area>()
				};
				Protocol.Wells.SameSetting = sameSetting;
				Protocol.Wells.Where((Well w) => !w.IsIgnore).First().CopyCommonItem(Protocol.Wells.SameSetting);
			}
		}

		/// <summary>
		/// Containers that implement IWellHandling get a row/column grid; any other container gets
		/// one well per holder.
		/// </summary>
		private void InitilaizeWellsCV1000(SampleContainer sampleContainer, AttachmentProvider attachment, int wellCount)
		{
			if (sampleContainer is IWellHandling)
			{
				IWellHandling wellHandling = sampleContainer as IWellHandling;
				HolderInfo holderInfo = attachment.HolderInfoList.First();
				int wellNumber = 1;
				for (int i = 1; i <= wellHandling.RowCount; i++)
				{
					for (int j = 1; j <= wellHandling.ColumnCount; j++)
					{
						Well well = new Well
						{
							Number = wellNumber,
							Column = j,
							Row = i,
							Areas = new List<Area>()
						};
						decimal originX = default(decimal);
						decimal originY = default(decimal);
						bool addLeftMargin = false;
						bool addTopMargin = false;
						// For lens-moving plate or area attachments the origin sits half a lens
						// window beyond the guide walls and both margins are added. Any other
						// attachment type leaves the origin at zero with both margins left out.
						if (attachment.AttachmentType == EAttachmentType.WellPlate_MoveLens || attachment.AttachmentType == EAttachmentType.WellArea_MoveLens)
						{
							originX = (0m - (holderInfo.GuideWallAll.Left + holderInfo.LensAccessWindowSize.X / 2m));
							originY = holderInfo.GuideWallAll.Top + holderInfo.LensAccessWindowSize.Y / 2m;
							addLeftMargin = true;
							addTopMargin = true;
						}
						else if (attachment.AttachmentType == EAttachmentType.CoverGlassChamber)
						{
							CoverGlassChamber coverGlassChamber = sampleContainer as CoverGlassChamber;
							originX = (0m - (holderInfo.GuideWallAll.Left + holderInfo.LensAccessWindowSize.X / 2m));
							// For a chamber the Y origin is the offset from the middle of the
							// rows, so the rows are centred on zero and the top margin is not
							// added.
							originY = GetCenterLineWellCoord(coverGlassChamber.RowPitch_mm, coverGlassChamber.RowCount);
							addLeftMargin = true;
							addTopMargin = false;
						}
						decimal x;
						if (addLeftMargin)
						{
							x = originX + (wellHandling.LeftMargin_mm + wellHandling.LeftMarginOffset_mm) + (decimal)(j - 1) * wellHandling.ColumnPitch_mm;
						}
						else
						{
							// Without addLeftMargin the left margin is left out, and only its offset
							// shifts the column.
							x = originX + wellHandling.LeftMarginOffset_mm + (decimal)(j - 1) * wellHandling.ColumnPitch_mm;
						}
						decimal y;
						if (addTopMargin)
						{
							y = originY - (wellHandling.TopMargin_mm + wellHandling.TopMarginOffset_mm) - (decimal)(i - 1) * wellHandling.RowPitch_mm;
						}
						else
						{
							// As with X, leaving out the margin still applies its offset.
							y = originY - wellHandling.TopMarginOffset_mm - (decimal)(i - 1) * wellHandling.RowPitch_mm;
						}
						well.CenterCoord = new Coord
						{
							X = x,
							Y = y
						};
						Protocol.Wells.Add(well);
						wellNumber++;
					}
				}
				// Unlike the ICM builder, a list with no non-ignored well leaves the new shared
				// setting uncopied rather than throwing.
				if (Protocol.Wells.SameSetting == null || Protocol.Wells.SameSetting.CenterCoord == null)
				{
					Well sameSetting = new Well
					{
						Areas = new List<Area>()
					};
					Protocol.Wells.SameSetting = sameSetting;
					foreach (Well well in Protocol.Wells)
					{
						if (!well.IsIgnore)
						{
							well.CopyCommonItem(Protocol.Wells.SameSetting);
							break;
						}
					}
				}
				return;
			}
			// Non-grid containers get one well per holder in a single row; HolderInfoList must
			// hold at least wellCount entries.
			for (int k = 0; k < wellCount; k++)
			{
				Well well = new Well
				{
					Number = k + 1,
					Column = k + 1,
					Row = 1,
					Areas = new List<Area>()
				};
				well.CenterCoord = attachment.HolderInfoList[k].Center;
				Protocol.Wells.Add(well);
			}
			// Here the first well is used even if it is ignored, and First throws when wellCount
			// is 0.
			if (Protocol.Wells.SameSetting == null || Protocol.Wells.SameSetting.CenterCoord == null)
			{
				Well sameSetting = new Well
				{
					Areas = new List<Area>()
				};
				Protocol.Wells.SameSetting = sameSetting;
				Protocol.Wells.First().CopyCommonItem(Protocol.Wells.SameSetting);
			}
		}

		/// <summary>
		/// Distance from the middle of the rows to the first row's centre. Even count: pitch × (n /
		/// 2 − 0.5), e.g. 4 rows at pitch 9 give 13.5 (rows at 13.5, 4.5, −4.5, −13.5). Odd count:
		/// pitch × floor(n / 2), e.g. 3 rows give 9 (rows at 9, 0, −9).
		/// </summary>
		private decimal GetCenterLineWellCoord(decimal wellPitch, int rowOrColWellCount)
		{
			if (rowOrColWellCount % 2 == 0)
			{
				return wellPitch * ((decimal)rowOrColWellCount / 2m - 0.5m);
			}
			return wellPitch * (decimal)(int)((decimal)rowOrColWellCount / 2m);
		}

		/// <summary>
		/// 指定されたウェル番号/フィールド番号に該当するチャンネルでの測定時に使用するZスライスのインデックスを取得する
		/// </summary>
		public Welbetor.LS.ICM.ImageLib.Images.ChannelInfo GetChannelsZIndexes(int wellIx, int fieldIx, int chIdx)
		{
			// chIdx is 1-based into the enabled channels for this well and field; a value outside
			// the list throws.
			Channel channel = GetEnabledChannelFromWellFieldIndex(wellIx, fieldIx)[chIdx - 1];
			return new Welbetor.LS.ICM.ImageLib.Images.ChannelInfo
			{
				IsAll = channel.ZParameter.ZStackMode == EChannelZStackMode.All,
				ZPosNoCollection = GetChannelsZIndexes(wellIx, fieldIx, channel)
			};
		}

		/// <summary>
		/// The count equals the largest chIdx that GetChannelsZIndexes accepts for this well and
		/// field. The result is never null.
		/// </summary>
		public int? GetChannelIndexMaxFromSubItem(int wellIx, int fieldIx)
		{
			return GetEnabledChannelFromWellFieldIndex(wellIx, fieldIx).Where((Channel si) => si.IsEnabled)
				.Count();
		}

		/// <summary>
		/// 測定予定のチャンネル情報を取得する.
		/// </summary>
		/// <param name="wellIx">ウェル番号（1始まりで連番）</param>
		/// <param name="fieldIx">フィールド番号（1始まりで連番）</param>
		/// <returns>チャンネル情報</returns>
		public List<Channel> GetEnabledChannelFromWellFieldIndex(int wellIx, int fieldIx)
		{
			Well well = Protocol.GetWellFromWellIndex(wellIx);
			Area areaFromFieldIndexOnWell = well.GetAreaFromFieldIndexOnWell(fieldIx);
			MeasurementSettingSubItem measurementSettingSubItem = null;
			// A sub-item is looked up only in Area or Well key mode; any other mode, or a missing
			// sub-item, falls back to the protocol's enabled channels.
			if (Protocol.SubItemKeyMode == ESubItemKeyMode.Area)
			{
				measurementSettingSubItem = Protocol.GetSubItemByArea(areaFromFieldIndexOnWell);
			}
			else if (Protocol.SubItemKeyMode == ESubItemKeyMode.Well)
			{
				measurementSettingSubItem = Protocol.GetSubItemByWell(well);
			}
			if (measurementSettingSubItem != null)
			{
				return measurementSettingSubItem.Channels.Where((Channel ch) => ch.IsEnabled).ToList();
			}
			return Protocol.EnabledChannels;
		}

		/// <summary>
		/// 指定されたウェル/フィールド番号でのチャンネル測定時のZインデックスを取得する.
		/// </summary>
		/// <param name="wellIx">ウェル番号（１始まりの連番）</param>
		/// <param name="fieldIx">フィールド番号（１始まりの連番）</param>
		/// <returns>Zインデックス情報</returns>
		/// <remarks>各チャンネルのZスタックモードを解釈して生成される</remarks>
		public int[] GetChannelsZIndexes(int wellIx, int fieldIx, Channel ch)
		{
			if (GetChannelZIndexesDic.ContainsKey(ch.ZParameter.ZStackMode))
			{
				// The sub-item's Z setting wins when there is one; otherwise the protocol-wide Z
				// setting is used.
				MeasurementSettingSubItem subItemWellFieldIndex = Protocol.GetSubItemWellFieldIndex(wellIx, fieldIx);
				return GetChannelZIndexesDic[ch.ZParameter.ZStackMode](ch, subItemWellFieldIndex?.ZSetting ?? Protocol.ZSetting);
			}
			throw new NotSupportedException(Resources.EXEC_ImageProtocol_GetChannelsZ);
		}

		public int[] GetChannelsZIndexesByPreview(Channel ch, StackMode stackMode)
		{
			if (GetChannelZIndexesDic.ContainsKey(ch.ZParameter.ZStackMode))
			{
				MeasurementSettingSubItem currentSubItem = Protocol.GetCurrentSubItem();
				int[] result;
				if (stackMode == StackMode.Snap)
				{
					// A snap preview takes only the focus slice, and a Z-stack preview every
					// slice. The channel's own Z stack mode is only checked for support and is not
					// used.
					result = GetChannelZIndexesDic[EChannelZStackMode.Center1](ch, currentSubItem?.ZSetting ?? Protocol.ZSetting);
				}
				else
				{
					result = GetChannelZIndexesDic[EChannelZStackMode.All](ch, currentSubItem?.ZSetting ?? Protocol.ZSetting);
				}
				return result;
			}
			throw new NotSupportedException(Resources.EXEC_ImageProtocol_GetChannelsZ);
		}

		/// <summary>
		/// Unlike the plain preview, this applies the channel's own stack mode, but takes the
		/// current sub-item rather than one located by well and field.
		/// </summary>
		public int[] GetChannelsZIndexesByColorPreview(Channel ch)
		{
			if (GetChannelZIndexesDic.ContainsKey(ch.ZParameter.ZStackMode))
			{
				MeasurementSettingSubItem currentSubItem = Protocol.GetCurrentSubItem();
				return GetChannelZIndexesDic[ch.ZParameter.ZStackMode](ch, currentSubItem?.ZSetting ?? Protocol.ZSetting);
			}
			throw new NotSupportedException(Resources.EXEC_ImageProtocol_GetChannelsZ);
		}

		/// <summary>
		/// The list is refilled in place, so the existing list object stays attached to the
		/// protocol. SelectedChannel is not updated; setting it to null afterwards runs its
		/// recheck.
		/// </summary>
		public void SetNewChannels(List<Channel> newChannelList)
		{
			Protocol.ChannelList.Clear();
			foreach (Channel newChannel in newChannelList)
			{
				Protocol.ChannelList.Add(newChannel);
			}
		}

		/// <summary>
		/// wellIx is a 1-based position among enabled wells; e.g. with enabled wells numbered 3 and
		/// 7, wellIx 2 returns 7.
		/// </summary>
		public int GetWellNumber(int wellIx)
		{
			return Protocol.EnabledWells[wellIx - 1].Number;
		}

		/// <summary>
		/// wellIx is ignored; the current well's number is returned whatever index is passed.
		/// </summary>
		public int GetWellNumberSingleMap(int wellIx)
		{
			return Protocol.CurrentWell.Number;
		}

		/// <summary>
		/// Copies the index from the first option whose Position equals the lens's revolver
		/// position. A lens with no revolver position never matches, and with no match the index
		/// stays unset.
		/// </summary>
		private void SetWaterImmersionLensIndex(ObjectiveLens lens, ObjectiveLensRevolverOptionList lensRevolverOptionList)
		{
			foreach (ObjectiveLensRevolverOption lensRevolverOption in lensRevolverOptionList)
			{
				int? revolverPosition = lens.RevolverPosition;
				int position = lensRevolverOption.Position;
				if (revolverPosition.GetValueOrDefault() == position && revolverPosition.HasValue)
				{
					lens.WaterImmersionLensIndex = lensRevolverOption.WaterImmersionLensIndex;
					break;
				}
			}
		}

		/// <summary>
		/// ウェル識別番号とサブアイテムを識別するためのUIDを記録するクラス
		/// </summary>
		[Serializable]
		public class WellIdxSubItemIx
		{
			public int WellIndex { get; set; }

			public int SubItemUID { get; set; }

			public int ListID { get; set; }
		}

		/// <summary>
		/// 処理画像用途のサブアイテムを識別するためのIndex、UID、リストIndexを記録するクラス
		/// </summary>
		[Serializable]
		public class AreaIDSubItemIx
		{
			public int AreaUID { get; set; }

			public int SubItemUID { get; set; }

			public int ListID { get; set; }
		}
	}
}
