/*
 * Wraps a base Attachment and an optional AdditionalAttachment, and answers geometry, well-count,
 * stage-offset, autofocus, sampling-restriction and obstacle questions for whichever pair is
 * mounted. Most holder and geometry properties prefer the additional attachment's values and fall
 * back to the base. Type, ID, incubation mode, product name and description, and gasket data come
 * only from the base. SetAttachment replaces both references together and then raises the combined
 * event. Many getters dereference Attachment without a check, so a base attachment must be set
 * before they are read. Several methods read application-wide settings through
 * AppModel.CurrentInstance, and SetStageCenterOffset writes its result into FieldStageWrap.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;

using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    [Serializable]
    public class AttachmentProvider : IDisposable
    {
        #region Property
        /// <summary>
        /// Backing field, assigned directly by SetAttachment and cleared by Dispose without going
        /// through the property setter.
        /// </summary>
        Attachment attachment = null;
        public Attachment Attachment
        {
            get
            {
                return this.attachment;
            }

            set
            {
                this.attachment = value;
            }
        }

        AdditionalAttachment additionalAttachment = null;
        public AdditionalAttachment AdditionalAttachment
        {
            get
            {
                return this.additionalAttachment;
            }

            set
            {
                this.additionalAttachment = value;
            }

        }

        /// <summary>
        /// Read through the system settings on every access rather than stored, so it reflects
        /// whatever settings are current when a restriction getter runs.
        /// </summary>
        public SamplingRestrictionParameterList SamplingRestrictionParameterList
        {
            get
            {
                return AppModel.CurrentInstance.SettingProvider.System.SamplingRestrictionParameterList;
            }
        }

        [XmlIgnore]
        public EAttachmentType AttachmentType
        {
            get
            {
                return this.Attachment.AttachmentType;
            }
        }

        /// <summary>
        /// Sample Holder ID
        /// </summary>
        [XmlIgnore]
        public string ID
        {
            get
            {
                return this.Attachment.ID;
            }
        }

        /// <summary>
        /// Returns null when no base attachment is set, even if an additional attachment is
        /// present; otherwise the additional attachment's holders replace the base ones entirely.
        /// </summary>
        [XmlIgnore]
        public List<HolderInfo> HolderInfoList
        {
            get
            {
                if (this.Attachment == null)
                    return null;

                if (this.AdditionalAttachment != null)
                    return this.AdditionalAttachment.HolderInfoList;

                return this.Attachment.HolderInfoList;
            }
        }

        /// <summary>
        /// Teaching-plane offset of the additional attachment if one is set, otherwise of the base;
        /// with neither set this throws a NullReferenceException.
        /// </summary>
        [XmlIgnore]
        public decimal Depth_mm
        {
            get
            {
                if (this.AdditionalAttachment != null)
                    return this.AdditionalAttachment.TechingPlaneOffset;

                return this.Attachment.TechingPlaneOffset;
            }
        }

        [XmlIgnore]
        public decimal SampleHoldingSurfaceFromBottom_mm
        {
            get
            {
                if (this.AdditionalAttachment != null)
                    return this.AdditionalAttachment.HolderBottomThickness;

                return this.Attachment.HolderBottomThickness;
            }            
        }

        /// <summary>
        /// AttachmentのJig.ObsからのZ方向の座標
        /// </summary>
        [XmlIgnore]
        public decimal BottomFromJigObsOrg_mm
        {
            get
            {
                // Depth is measured downward, so the bottom lies at its negation: a depth of 5 mm
                // gives -5 mm.
                return -1 * this.Depth_mm;
            }
        }

        [XmlIgnore]
        public EIncubationMode IncubationMode
        {
            get
            {
                return this.Attachment.IncubationMode;
            }
        }

        [XmlIgnore]
        public string Name
        {
            get
            {
                return this.Attachment.ProductInformation.Name;
            }
        }

        [XmlIgnore]
        public string Description
        {
            get
            {
                return this.Attachment.ProductInformation.Description;
            }
        }

        /// <summary>
        /// The additional attachment's method wins when present; GetWellsCount and GetColRowCount
        /// both switch on this value.
        /// </summary>
        [XmlIgnore]
        public EWellCountMethod WellCountMethod
        {
            get
            {
                if (this.AdditionalAttachment != null)
                {
                    return this.AdditionalAttachment.WellCountMethod;
                }
                else
                {
                    return this.Attachment.WellCountMethod;
                }
            }
        }

        [XmlIgnore]
        public List<HolderItemType> UsableContainerTypeList
        {
            get
            {
                // Same precedence as HolderInfoList: null without a base, the additional list
                // replacing the base list when present.
                if (this.Attachment == null)
                    return null;

                if (this.AdditionalAttachment != null)
                    return this.AdditionalAttachment.UsableContainerTypeList;

                return this.Attachment.UsableContainerTypeList;
            }
        }

        [XmlIgnore]
        public CoverGlassChamberGasket[] CoverGlassChamberGasket
        {
            get
            {
                return this.Attachment.CoverGlassChamberGasket;
            }
        }

        /// <summary>
        /// Event invoked when Attachment and Addtional Attachment are attached.
        /// </summary>
        [field: NonSerialized]
        public event Action AttachedAttachmentAndAddtionalAttachment = () => { };

        /// <summary>
        /// Event invoked when Additional Attachment is attached.
        /// </summary>
        [field: NonSerialized]
        public event Action<AdditionalAttachment> AttachedAdditionalAttachment = (item) => { };

        #endregion

        #region Public Method

        /// <summary>
        /// With an additional attachment, its text alone is returned and the suffix is never
        /// applied. Without one, the base text is used, plus a type suffix when useSuffix is set. A
        /// WholeCellImaging base with useSuffix gives its text plus " Chambered Type". No base
        /// gives an empty string.
        /// </summary>
        public static string GetHolderName(Attachment loadedAttachment, AdditionalAttachment loadedAdditionalAttachment, bool useSuffix)
        {
            if (loadedAttachment != null)
            {
                if (loadedAdditionalAttachment == null)
                {
                    string suffix = useSuffix ? GetAttachmentSuffix(loadedAttachment.AttachmentType) : "";
                    return loadedAttachment.ToString() + suffix;
                }
                else
                {
                    return loadedAdditionalAttachment.ToString();
                }
            }
            return "";
        }

        private static string GetAttachmentSuffix(EAttachmentType type)
        {
            var suffix = "";
            // Only these two types get a suffix; every other type gets the empty string.
            if (type == EAttachmentType.WholeCellImaging)
            {
                suffix = " Chambered Type";
            }
            else if (type == EAttachmentType.AllWellsImaging)
            {
                suffix = " All Wells Imaging Type";
            }
            return suffix;
        }

        /// <summary>
        /// Both references are replaced together, so passing null for the additional attachment
        /// removes any previous one. The event fires only after both are assigned, so handlers see
        /// a consistent pair. The event field is nulled by Dispose, so this must not be called
        /// after Dispose.
        /// </summary>
        public void SetAttachment(Attachment parameterAttachment, AdditionalAttachment prameterAdditionalAttachment)
        {
            attachment = parameterAttachment;
            additionalAttachment = prameterAdditionalAttachment;

            AttachedAttachmentAndAddtionalAttachment();

        }

        /// <summary>
        /// Starts from the holding-surface height chosen by the attachment precedence rule. When
        /// the base defines gaskets, that height is replaced by the entry for the gasket type
        /// selected in the measurement context. SingleOrDefault throws if two entries share that
        /// type, and a missing entry makes the property access throw. The result is the sum of
        /// jig-bottom position, general dish bottom offset and surface height: with depth 5 and
        /// surface 1.2 it is -5 + offset + 1.2.
        /// </summary>
        public decimal GetSampleHoldingSurfaceDifferenceFromJig_mm(SampleContainer container)
        {
            decimal sampleHoldingSurfaceFromBottom_mm = this.SampleHoldingSurfaceFromBottom_mm;
            if (CoverGlassChamberGasket != null)
            {
                EGasketType gasketType = AppModel.CurrentInstance.MeasurementContextViewModel.CoverGlassChamberGasketType;
                sampleHoldingSurfaceFromBottom_mm = this.CoverGlassChamberGasket.SingleOrDefault(g => g.GasketType == gasketType).SampleHoldingSurfaceFromBottom_mm;
            }
            return this.BottomFromJigObsOrg_mm + Dish.GeneralDishesBottomOffset_mm + sampleHoldingSurfaceFromBottom_mm;
        }



        public int GetWellsCount(SampleContainer sampleContainer)
        {
            int wellCount = 1;

            // Any method other than the three handled cases throws instead of returning a guess.
            switch (WellCountMethod)
            {
                case EWellCountMethod.HolderCount:
                    wellCount = this.HolderInfoList.Count;
                    break;
                case EWellCountMethod.ContainerWellCount:
                    // Well count per container times the container sites on the first holder, e.g.
                    // 96 wells × 2 sites = 192. Containers without IWellHandling fall back to the
                    // holder count, and an empty holder list makes [0] throw.
                    wellCount = sampleContainer is IWellHandling ? (sampleContainer as IWellHandling).WellCount * this.HolderInfoList[0].ContainerSites.Count : this.HolderInfoList.Count;
                    break;
                case EWellCountMethod.Single:
                    wellCount = 1;
                    break;
                default:
                    throw new NotImplementedException(LocalizeResource.Properties.Resources.EXEC_Attachment_GetWellCount2);
            }

            return wellCount;
        }

        /// <summary>
        /// Returns (columns, rows). HolderCount lays the holders out as one row, Single gives (1,
        /// 1), and unhandled methods throw.
        /// </summary>
        public Tuple<int, int> GetColRowCount(SampleContainer sampleContainer)
        {
            int colCount = 1;
            int rowCount = 1;

            switch (WellCountMethod)
            {
                case EWellCountMethod.HolderCount:
                    colCount = this.HolderInfoList.Count;
                    break;
                case EWellCountMethod.ContainerWellCount:
                    // Columns multiply by the sites on the first holder while rows do not: 12 × 8
                    // wells with 2 sites gives (24, 8). Unlike GetWellsCount, a container without
                    // IWellHandling yields (1, 1) here rather than the holder count.
                    colCount = sampleContainer is IWellHandling ? (sampleContainer as IWellHandling).ColumnCount * this.HolderInfoList[0].ContainerSites.Count : 1;
                    rowCount = sampleContainer is IWellHandling ? (sampleContainer as IWellHandling).RowCount : 1;
                    break;
                case EWellCountMethod.Single:
                    colCount = 1;
                    break;
                default:
                    throw new NotImplementedException(LocalizeResource.Properties.Resources.EXEC_Attachment_GetColRowCownt);
            }

            return new Tuple<int, int>(colCount, rowCount);
        }

        /// <summary>
        /// Check whether Stage need to move down when Well is changing.
        /// </summary>
        public bool IsZposDownWhenWellMoving(bool isStagePositionUncertain, Coord oldCoord, Coord newCoord)
        {
            // For these three base types the answer depends only on which additional attachment is
            // mounted.
            if (AttachmentType == EAttachmentType.AllWellsImaging
                || AttachmentType == EAttachmentType.WholeCellImaging
                || AttachmentType == EAttachmentType.Slide)
            {
                // Without an additional attachment these types never lower the stage.
                if (this.AdditionalAttachment == null)
                    return false;

                if (AdditionalAttachment.Is3DishID(this.AdditionalAttachment.ID))
                {
                    return true;
                }
                else if (this.AdditionalAttachment.ID == AdditionalAttachment.ID_4Slide)
                {
                    // An uncertain stage position forces lowering; otherwise lowering happens only
                    // when the move crosses from one slide site to another.
                    bool result = isStagePositionUncertain;
                    if (!result)
                    {
                        var holderInfo = this.AdditionalAttachment.HolderInfoList.First();
                        // Each coordinate is assigned to the site with the smallest origin X that
                        // is still greater than it. With origins 0, 30, 60 and 90, old X 10 maps
                        // to 30 and new X 40 maps to 60, so the sites differ and the result is
                        // true.
                        var oldList = holderInfo.ContainerSites.Where(item => oldCoord.X < item.Origine.X).ToList();
                        var newList = holderInfo.ContainerSites.Where(item => newCoord.X < item.Origine.X).ToList();

                        // A coordinate at or beyond the last origin has no site, and then no
                        // lowering is requested. ToList never returns null, so only the count
                        // checks have effect.
                        if (oldList == null || newList == null || oldList.Count == 0 || newList.Count == 0)
                        {
                            return false;
                        }

                        // Single throws if two sites share the minimum origin X.
                        ContainerSite oldContainerSite = oldList.Single(item => item.Origine.X == oldList.Min(item2 => item2.Origine.X));
                        ContainerSite nextContainerSite = newList.Single(item => item.Origine.X == newList.Min(item2 => item2.Origine.X));

                        result = oldContainerSite != nextContainerSite;
                    }
                    return result;
                }
                else if (AdditionalAttachment.IsLeftDishJigID(this.AdditionalAttachment.ID) ||
                    AdditionalAttachment.IsCenterSlideJigID(this.AdditionalAttachment.ID) ||
                    AdditionalAttachment.IsRightSlideJigID(this.AdditionalAttachment.ID))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Outside the three special types, only DishJig, Others and the raw value -1,
                // which is not a named member, lower the stage; every other type returns false.
                return AttachmentType == EAttachmentType.DishJig ||
                    AttachmentType == EAttachmentType.Others ||
                    (int)AttachmentType == -1;
            }
        }

        /// <summary>
        /// A null setting gives null. When the flag is false, a zero offset is returned instead of
        /// the configured one, so callers can still add holder offsets to it.
        /// </summary>
        public static Coord GetStageCenterOffsetFromSystemSetting(bool isAddSystemSettingParameter, OtherSystemParameters setting)
        {
            if (setting == null)
                return null;

            var setOffsetX = isAddSystemSettingParameter ? setting.StageCenterOffsetX : 0;
            var setOffsetY = isAddSystemSettingParameter ? setting.StageCenterOffsetY : 0;

            return new Coord() { X = setOffsetX, Y = setOffsetY };
        }

        public Coord GetStageCenterOffset(SampleContainer container, OtherSystemParameters setting)
        {
            return GetStageCenterOffset(this, container, setting);
        }

        /// <summary>
        /// A null container gives null. Otherwise the container's DoStageCenterCorrection flag
        /// decides whether the configured system offset is included.
        /// </summary>
        public Coord GetStageCenterOffset(AttachmentProvider attachment, SampleContainer container, OtherSystemParameters setting)
        {
            if (container == null)
            {
                return null; 
            }
            return GetStageCenterOffset(attachment, container.DoStageCenterCorrection, setting);
        }

        /// <summary>
        /// The holder center is added only for a bare base attachment with exactly one holder. Its
        /// mm value is scaled to µm and signed by the stage direction. With system X 100, center X
        /// 2.5 and direction -1, the result is 100 - 2500 = -2400. Null attachment or setting gives
        /// null.
        /// </summary>
        public static Coord GetStageCenterOffset(AttachmentProvider attachment, bool isAddSystemSettingParameter, OtherSystemParameters setting)
        {
            if (attachment == null || setting == null)
                return null;

            var ofst = GetStageCenterOffsetFromSystemSetting(isAddSystemSettingParameter, setting);

            if (attachment.AdditionalAttachment == null && attachment.HolderInfoList.Count == 1)
            {
                var info = attachment.HolderInfoList.First();
                ofst.X += FieldStageWrap.XOffsetDirection * info.Center.X * 1000;
                ofst.Y += FieldStageWrap.YOffsetDirection * info.Center.Y * 1000;
            }
            return ofst;
        }

        public void SetStageCenterOffset(SampleContainer container, OtherSystemParameters setting)
        {
            SetStageCenterOffset(this, container, setting);
        }

        /// <summary>
        /// A null offset leaves the stage's existing center offset untouched.
        /// </summary>
        public void SetStageCenterOffset(AttachmentProvider attachment, SampleContainer container, OtherSystemParameters setting)
        {
            var ofst = GetStageCenterOffset(attachment, container, setting);
            if (ofst != null)
            {
                FieldStageWrap.StageCenterOffset_um.X = ofst.X;
                FieldStageWrap.StageCenterOffset_um.Y = ofst.Y;
            }
        }

        public List<PointInt> GetAFTestPoint()
        {
            var result = new List<PointInt>();

            // Without a base attachment an empty list is returned and no settings are read.
            if (this.Attachment == null)
            {
                return result;
            }

            decimal sampleHolderXOffset_mm = 0;
            decimal sampleHolderYOffset_mm = 0;
            ImagingProtocolProvider.GetAttachmentPoint(this, out sampleHolderXOffset_mm, out sampleHolderYOffset_mm);

            // The system stage offset is always included here, regardless of any container's
            // correction flag.
            Coord offset = GetStageCenterOffset(this, true, AppModel.CurrentInstance.SettingProvider.System.OtherSystemParameters);

            Coord currentOffset = FieldStageWrap.CurrentLensXYAdjustment_um;
            var xMoveDir = FieldStageWrap.IsReverseXOffset ? -1 : 1; //  X方向移動方向  1:負⇒正方向移動  -1:正⇒負方向移動
            var yMoveDir = FieldStageWrap.IsReverseYOffset ? -1 : 1; //  Y方向移動方向  1:負⇒正方向移動  -1:正⇒負方向移動

            var mxdpp = FieldStageWrap.MicronParPulse;

            // Each configured test point, in µm, is mirrored by the axis direction and shifted by
            // the holder offset, lens adjustment and stage center offset, then divided by µm per
            // pulse. For example, X 1000, direction 1, holder 10 mm and no other offsets at 0.5 µm
            // per pulse gives 11000 / 0.5 = 22000 pulses.
            foreach (Coord c in AppModel.CurrentInstance.SettingProvider.System.SampleContainerTestPointList)
            {
                decimal posXpulse = ((c.X * xMoveDir) + sampleHolderXOffset_mm * 1000 + currentOffset.X + offset.X) / mxdpp;
                decimal posYpulse = ((c.Y * yMoveDir) + sampleHolderYOffset_mm * 1000 + currentOffset.Y + offset.Y) / mxdpp;
                // Adding 0.5 and casting rounds to the nearest pulse for positive values; because
                // the cast truncates toward zero, -2.7 becomes -2 rather than -3.
                result.Add(new PointInt()
                {
                    X = (int)(posXpulse + (decimal)0.5),
                    Y = (int)(posYpulse + (decimal)0.5)
                });
            }

            return result;
        }

        /// <summary>
        /// Returns the first entry whose type is null, acting as a wildcard, or equal to the base
        /// type, and whose additional ID equals the mounted one. With no additional attachment,
        /// only entries whose ID is null match. List order therefore decides between overlapping
        /// entries.
        /// </summary>
        public SamplingRestrictionParameter GetSamplingRestriction()
        {
            if(SamplingRestrictionParameterList == null)
            {
                return null;
            }

            SamplingRestrictionParameter restrictionValue = null;

            //“Attachment”と“Atachment2”の組み合わせが一致した項目があれば採用
            foreach (var rp in SamplingRestrictionParameterList)
            {
                bool isAttachmentType =  (rp.AttachmentType == null || rp.AttachmentType.Value == attachment.AttachmentType);
                bool isAdditionalAttachmentID = rp.AdditionalAttachmentID == additionalAttachment?.ID;
                if (isAttachmentType && isAdditionalAttachmentID)
                {
                    restrictionValue = rp;
                    break;
                }
            }

            return restrictionValue;
        }

        /// <summary>
        /// Each restriction getter uses three levels: a hard-coded value when no list exists, the
        /// list default when no entry matches, and the matched entry's value otherwise.
        /// </summary>
        public decimal GetRestrictionDistanceWell()
        {
            if (SamplingRestrictionParameterList == null)
            {
                return 1.0M;
            }

            var restrictionResult = GetSamplingRestriction();

            if (restrictionResult == null)
            {
                return SamplingRestrictionParameterList.DefaultRestrictionDistanceWell;
            }
            else
            {
                return restrictionResult.RestrictionDistanceWell;
            }
        }

        public decimal GetRestrictionImageAreaScale()
        {
            if (SamplingRestrictionParameterList == null)
            {
                return 2.0M;
            }

            var restrictionResult = GetSamplingRestriction();

            if (restrictionResult == null)
            {
                return SamplingRestrictionParameterList.DefaulImageAreaScale;
            }
            else
            {
                return restrictionResult.ImageAreaScale;
            }
        }

        public decimal GetRestrictionMinimumZBottom()
        {
            if (SamplingRestrictionParameterList == null)
            {
                return 15;
            }

            var restrictionResult = GetSamplingRestriction();

            if (restrictionResult == null)
            {
                return SamplingRestrictionParameterList.DefaultMinimumZBottom;
            }
            else
            {
                return restrictionResult.MinimumZBottom;
            }
        }

        public decimal GetRestrictionMaximumZTop()
        {
            if (SamplingRestrictionParameterList == null)
            {
                return 50;
            }

            var restrictionResult = GetSamplingRestriction();

            if (restrictionResult == null)
            {
                // Unlike the other getters, there is no list default here, so 50 is used both
                // without a list and without a match.
                return 50;
            }
            else
            {
                return restrictionResult.MaximumZTop;
            }
        }

        /// <summary>
        /// For WellHandling the index is 1-based: well 1 is the first holder, and 0 or a value past
        /// the count throws. Other types always use the first holder, and First throws on an empty
        /// list.
        /// </summary>
        public HolderInfo GetCurrentSampleHolder(int wellIndex)
        {
            if (AttachmentType == EAttachmentType.WellHandling)
            {
                int index = wellIndex - 1;
                return this.HolderInfoList[index];
            }
            else
            {
                return this.HolderInfoList.First();
            }
        }

        /// <summary>
        /// IWellHandling is tested before Dish, so a container that is both reports well
        /// dimensions. A dish reports its observable circle as width and height. Any other
        /// container uses the first holder's lens access window, or zero with a round shape when
        /// there is no holder.
        /// </summary>
        public ShapeType GetWellSizeInfo(SampleContainer sampleContainer, out decimal width_mm, out decimal height_mm)
        {
            ShapeType wellShape = ShapeType.Round;
            if (sampleContainer is IWellHandling)
            {
                IWellHandling w = sampleContainer as IWellHandling;
                width_mm = w.WellBottomWidth_mm;
                height_mm = w.WellBottomHeight_mm;
                wellShape = w.WellShape;
            }
            else if (sampleContainer is Dish)
            {
                Dish w = sampleContainer as Dish;
                width_mm = w.ObservableCircleDiameter_mm;
                height_mm = w.ObservableCircleDiameter_mm;
                wellShape = ShapeType.Round;
            }
            else
            {
                var holder = this.HolderInfoList.FirstOrDefault();
                width_mm = holder != null ? holder.LensAccessWindowSize.X : 0M;
                height_mm = holder != null ? holder.LensAccessWindowSize.Y : 0M;
                wellShape = holder != null && holder.Shape == ShapeEnum.Rectangle ? ShapeType.Rectangle : ShapeType.Round;
            }

            return wellShape;
        }

        public List<Obstacle> GetObstacleList(HolderInfo holder)
        {
            // Other types return the given holder's obstacles unchanged, or null for a null
            // holder.
            if (AttachmentType == EAttachmentType.Slide)
            {
                HolderInfo slideHolder = Attachment?.HolderInfoList?.FirstOrDefault();
                if (additionalAttachment == null)
                {
                    // A slide without an additional attachment uses the base slide holder's
                    // obstacles and ignores the holder argument.
                    return slideHolder?.ObstacleList;
                }
                else
                {
                    // A new list is built so the added margins never change the holder's own
                    // obstacle list.
                    List<Obstacle> newObstaclelist = new List<Obstacle>(holder.ObstacleList);
                    foreach (Obstacle obstacle in slideHolder.ObstacleList)
                    {
                        // The slide window, shrunk by this obstacle, is expressed relative to the
                        // slide center, because its own center is passed as the offset.
                        RestrictRange float2Range = GetRestrictRange(slideHolder, slideHolder.Center, obstacle);
                        Coord centerOffset = Coord.Zero;
                        // For these IDs the holder window is shifted into the same slide-centered
                        // frame. For any other ID it stays in its own coordinates.
                        if (AdditionalAttachment.Is3DishID(additionalAttachment.ID) ||
                            additionalAttachment.ID == AdditionalAttachment.ID_Dish60mm ||
                            additionalAttachment.ID == AdditionalAttachment.ID_4Slide ||
                            additionalAttachment.ID == AdditionalAttachment.ID_CoverGlassChamber)
                        {
                            centerOffset = slideHolder.Center;
                        }
                        RestrictRange float1Range = GetRestrictRange(holder, centerOffset, null);
                        Obstacle obs = obstacle.Clone() as Obstacle;
                        // Each margin is how far the shrunk slide window's edge reaches into the
                        // holder window. A holder left edge at -10 and a slide range left edge at
                        // -8 gives a left margin of 2.
                        obs.Left = float2Range.Left - float1Range.Left;
                        obs.Right = float1Range.Right - float2Range.Right;
                        obs.Top = float1Range.Top - float2Range.Top;
                        obs.Bottom = float2Range.Bottom - float1Range.Bottom;
                        // A negative margin means the slide edge lies outside the holder window
                        // and blocks nothing, so it is clamped to zero.
                        if (obs.Left < 0)
                        {
                            obs.Left = 0;
                        }
                        if (obs.Right < 0)
                        {
                            obs.Right = 0;
                        }
                        if (obs.Top < 0)
                        {
                            obs.Top = 0;
                        }
                        if (obs.Bottom < 0)
                        {
                            obs.Bottom = 0;
                        }
                        // An obstacle is added only if it blocks at least one side.
                        if (obs.Left + obs.Right + obs.Top + obs.Bottom > 0)
                        {
                            newObstaclelist.Add(obs);
                        }
                    }
                    return newObstaclelist;
                }
            }
            else
            {
                return holder?.ObstacleList;
            }
        }

        /// <summary>
        /// Builds the window rectangle centered at the holder center minus the offset, with Y
        /// increasing toward Top, inset by the obstacle margins. A null obstacle means no inset. A
        /// 20 × 10 window at (5, 0) with left margin 1 gives Left -4, Right 15, Top 5, Bottom -5.
        /// </summary>
        private RestrictRange GetRestrictRange(HolderInfo info, Coord centerOffset, Obstacle obstacle)
        {
            if (obstacle == null)
            {
                obstacle = Obstacle.Zero;
            }
            decimal rangeX = (info.LensAccessWindowSize.X / 2);
            decimal rangeY = (info.LensAccessWindowSize.Y / 2);
            decimal centerX = info.Center.X - centerOffset.X;
            decimal centerY = info.Center.Y - centerOffset.Y;
            return new RestrictRange()
            {
                Left = centerX - rangeX + obstacle.Left,
                Right = centerX + rangeX - obstacle.Right,
                Top = centerY + rangeY - obstacle.Top,
                Bottom = centerY - rangeY + obstacle.Bottom,
            };
        }

        public override string ToString()
        {
            // Dereferences the base attachment, so it throws when none is set. A missing
            // additional attachment leaves its part empty.
            return "Base:" + this.Attachment.ToString() + " Additional:" + (this.AdditionalAttachment != null ? this.AdditionalAttachment.ToString() : "");
        }

        /// <summary>
        /// Clears the base, the additional reference and the combined event's handlers. The
        /// additional-attachment event is left as it is.
        /// </summary>
        public void Dispose()
        {
            this.AttachedAttachmentAndAddtionalAttachment = null;
            this.attachment = null;
            this.additionalAttachment = null;
        }

        #endregion
    }
}
