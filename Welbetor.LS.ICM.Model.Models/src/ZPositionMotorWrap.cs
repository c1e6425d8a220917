/*
 * Turns logical Z positions into motor pulses using process-wide static calibration state.
 * GetValueCurrentField_pulse picks an origin through GetMotorOrgValue and adds the field bottom
 * offset and the channel offset in microns. It then converts with MicronParPulse and caps the
 * result at MotorLimit_pulse when suppression is on, and GetOffset_pulse caps a relative move the
 * same way. All inputs are static properties, so they must be set before any conversion runs, and
 * every caller shares them.
 */
using System;
using Welbetor.LS.ICM.ImageLib.Images;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;
using Welbetor.LS.ICM.Model.Models.ECParam;
using Welbetor.LS.ICM.Model.Models;
using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.FrameWorkService;

namespace Welbetor.LS.ICM.Model.Models {
    public static class ZPositionMotorWrap {
        /// <summary>
        /// Backing field for AttachmentBottomDifferenceFrom1Dish_mm; it starts at zero.
        /// </summary>
        private static decimal chamberBottomDifferenceFrom1Dish_mm = decimal.Zero;

        //1.300.41No.498 Z幅補正
        public static Decimal MicronParPulse { get; set; }
        public static int MotorLimit_pulse { get; set; }
        //1.300.41No.498 Z幅補正
        public static Boolean MotorLimitControlSuppression { get; set; }
        /// <summary>
        /// ピント合わせに使われた対物レンズ
        /// </summary>
        public static ObjectiveLens CurrentObjectiveLensDevice { get; set; }
        //機械原点からのオフセット距離。プレパラートの深さなど。
        public static decimal SampleContainerOffsetFromGeneral_mm { get; set; }

        //補正値。観察原点からのオフセット距離になるので、ばらつくとAFの最適点がスライド毎に異なる。
        public static decimal CurrentFieldsZBottomOffset_um { get; set; }
        //AFゼロ時Z座標値(解析値)
        public static decimal? CurrentFieldsAFZeroPosition_mm { get; set; }
        //Channel毎の設定Zオフセット値
        public static decimal CurrentChannelZOffset_um { get; set; }

        public static decimal AttachmentBottomDifferenceFrom1Dish_mm {
            get {
                return chamberBottomDifferenceFrom1Dish_mm;
            }
            set {
                chamberBottomDifferenceFrom1Dish_mm = value;
            }
        }

        public static int GetValueCurrentField_pulse(this ZPosition source) {
            Position origin = source.GetMotorOrgValue();
            // Example: an origin of 2510 um, a bottom offset of 5 and a channel offset of 3 give
            // 2518 um before the pulse conversion.
            origin.Micron += CurrentFieldsZBottomOffset_um; //これを入れることで焦点マージンが表現出来るようになった
            origin.Micron += CurrentChannelZOffset_um;//Channel毎の設定Zオフセット

            //1.300.41No.498 Z幅補正
            var curr = origin.GetPulse(MicronParPulse);
            
            return GetSuppressedPulse(curr);
        }
        /// <summary>
        /// A known AF zero position takes precedence; without one, the origin is built from the
        /// objective lens and the container offsets.
        /// </summary>
        public static Position GetMotorOrgValue(this ZPosition source) {
            //2.100.3 Z位置補正攻め
            if (CurrentFieldsAFZeroPosition_mm != null) {
                return GetMotorOrgValue_AFMounted(source);
            }
            return GetMotorOrgValue_AFUnMounted(source);
        }
        public static int GetOffset_pulse(this ZPosition source, int offset) {
            // Only an upward overrun is limited, and the returned offset lands exactly on the
            // limit. Example: current 9900, offset 200 and limit 10000 give 100. A current already
            // at the limit gives 0, and negative offsets pass unchanged.
            var current = GetValueCurrentField_pulse(source);
            //1.300.41No.498 Z幅補正
            if (MotorLimitControlSuppression && (current + offset) > MotorLimit_pulse) {
                Provider.Current.WriteLog(
                  new TraceLog() {
                      Information = string.Format(
                          "[ZMotorLimitControlSuppression]A given parameter overs motor's limit. (current: {0}, offset:{1}, limit: {2})",
                          current, offset, MotorLimit_pulse
                      )
                  }
                );
                return MotorLimit_pulse - current;
            }
            return offset;
        }

        private static int GetSuppressedPulse(int current) {
            // With suppression off, or at or below the limit, the value is returned unchanged; no
            // lower bound is applied.
            if (MotorLimitControlSuppression && current > MotorLimit_pulse) {
                Provider.Current.WriteLog(
                  new TraceLog() {
                      Information = string.Format(
                          "[ZMotorLimitControlSuppression]A given parameter overs motor's limit. (current: {0}, limit: {1})",
                          current, MotorLimit_pulse
                      )
                  }
                );
                return MotorLimit_pulse;
            }
            return current;
        } 

        private static Position GetMotorOrgValue_AFMounted(this ZPosition source) {
            //2.100.3 Z位置補正攻め
            var afZeroPos = CurrentFieldsAFZeroPosition_mm.Value;
            // Converts millimetres to microns: 2.5 mm becomes 2500, so a Value_um of 10 gives an
            // origin of 2510 um.
            decimal observAF = afZeroPos * 1000;
            return new Position() {
                Micron = source.Value_um + observAF
            };
        }
        private static Position GetMotorOrgValue_AFUnMounted(this ZPosition source) {
            // Needs CurrentObjectiveLensDevice to be set whenever no AF zero position is known.
            return GetMotorOrgValue_AFUnMounted(source, CurrentObjectiveLensDevice);
        }
        //2.100.3 Z位置補正攻め
        private static Position GetMotorOrgValue_AFUnMounted(this ZPosition source, ObjectiveLens lens) {
            // Each millimetre term is multiplied by 1000. Example: 10 um + 1.5 mm + (0.8 + 0.2) mm
            // gives 10 + 1500 + 1000 = 2510 um.
            return new Position() {
                Micron =
                source.Value_um +
                (lens.ObserveOrignAbs_mm * 1000) +
                ((SampleContainerOffsetFromGeneral_mm + AttachmentBottomDifferenceFrom1Dish_mm) * 1000) //サンプル容器が違うと格段に変わってくる
            };
        }
        public static int GetStepHeight_pulse(this ZSetting source) {

            ZSetting param3d = source;
            int slices = param3d.Slices;
            decimal range = param3d.Range;
            // decimal.Round rounds halves to even. With MicronParPulse 0.1, a pitch of 5 gives 50
            // pulses, and a MicronParPulse left at zero makes the division throw
            // DivideByZeroException.
            decimal pitch_um;

            // Range is spread over the gaps between slices: 11 slices over 50 give 5, and one
            // slice or fewer gives 0.
            if (slices > 1)
                pitch_um = range / (slices - 1);
            else
                pitch_um = decimal.Zero;

            //1.300.41No.498 Z幅補正
            return (int)decimal.Round(pitch_um / MicronParPulse);
        }

    }
}
