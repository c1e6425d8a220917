/*
 * Converts a field position into stage X and Y pulse counts from process-wide static settings:
 * stage centre, field and well offsets in millimetres, lens and stage adjustments in micrometres,
 * a per-axis direction sign and the micrometres per pulse. Because all of this state is static and
 * shared, callers must set it, above all a nonzero MicronParPulse, before calling either pulse
 * method.
 */
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public static class FieldStageWrap
    {
        /// <summary>
        /// Sign multipliers: the reverse flags store one of these two values, and the pulse
        /// formulas multiply by it.
        /// </summary>
        private const int FORWARD = 1;
        private const int REVERSE = -1;

        private static Coord fieldCenter_mm = new Coord();
        private static Coord wellCenter_mm = new Coord();
        private static Coord stageCenter_mm = new Coord();
        private static Coord currentLensXYAdjustment_um = new Coord();
        private static Coord stageCenterOffset_um = new Coord();

        private static int xOffsetDirection = FORWARD;
        private static int yOffsetDirection = FORWARD;

        public static ZSetting ZSetting { get; set; }

        public static decimal MicronParPulse { get; set; }

        public static Coord FieldCenterOffset_mm
        {
            get => fieldCenter_mm;
            set { fieldCenter_mm = value; }
        }

        public static Coord WellCenterOffset_mm
        {
            get => wellCenter_mm;
            set { wellCenter_mm = value; }
        }

        public static Coord StageCenter_mm
        {
            get => stageCenter_mm;
            set { stageCenter_mm = value; }
        }

        public static Coord CurrentLensXYAdjustment_um
        {
            get => currentLensXYAdjustment_um;
            set { currentLensXYAdjustment_um = value; }
        }

        public static Coord StageCenterOffset_um
        {
            get => stageCenterOffset_um;
            set => stageCenterOffset_um = value;
        }

        public static bool IsReverseXOffset
        {
            get => xOffsetDirection == REVERSE;
            set => xOffsetDirection = value ? REVERSE : FORWARD;
        }
        public static int XOffsetDirection => xOffsetDirection;

        public static bool IsReverseYOffset
        {
            get => yOffsetDirection == REVERSE;
            set => yOffsetDirection = value ? REVERSE : FORWARD;
        }
        public static int YOffsetDirection => yOffsetDirection;


        /// <summary>
        /// Field の中心位置を、1パルス分の値で割り算して、X座標を計算する
        /// </summary>
        public static int GetStageX_pulse(this Field source) => GetStageX_pulse(source, WellCenterOffset_mm.X);

        /// <summary>
        /// Millimetre offsets are scaled by 1000 to micrometres. The direction sign flips only the
        /// field position and the field and well offsets, not the stage centre, lens adjustment or
        /// stage offset. Adding 0.5 before the int cast rounds a positive quotient to the nearest
        /// pulse. Example: X 100, forward, stage centre 10 mm (10000), well offset 1 mm (1000),
        /// adjustments 0, MicronParPulse 0.5 gives 11100 / 0.5 + 0.5 = 22200.5, which casts to
        /// 22200. A zero MicronParPulse makes decimal division throw DivideByZeroException.
        /// </summary>
        public static int GetStageX_pulse(this Field source, decimal wellCenterOffset)
        {
            return (int)((source.X
                * XOffsetDirection
                + StageCenter_mm.X * 1000
                + (FieldCenterOffset_mm.X * 1000 + wellCenterOffset * 1000) * XOffsetDirection
                + CurrentLensXYAdjustment_um.X
                + StageCenterOffset_um.X) / MicronParPulse + 0.5M);
        }

        /// <summary>
        /// Field の中心位置を、1パルス分の値で割り算して、Y座標を計算する
        /// </summary>
        public static int GetStageY_pulse(this Field source) => GetStageY_pulse(source, WellCenterOffset_mm.Y);

        /// <summary>
        /// Same formula as the X overload but on the Y components and the Y direction sign, for
        /// example Y 101, all offsets 0 and MicronParPulse 2 gives 50.5 + 0.5 = 51 pulses.
        /// </summary>
        public static int GetStageY_pulse(this Field source, decimal wellCenterOffset)
        {
            return (int)((source.Y
                * YOffsetDirection
                + StageCenter_mm.Y * 1000
                + (FieldCenterOffset_mm.Y * 1000 + wellCenterOffset * 1000) * YOffsetDirection
                + CurrentLensXYAdjustment_um.Y
                + StageCenterOffset_um.Y) / MicronParPulse + 0.5M);
        }
    }
}
