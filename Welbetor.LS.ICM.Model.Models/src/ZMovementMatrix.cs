/*
 * Computes the Z stage positions for a multi-channel acquisition and indexes them for lookup.
 * UpdatePositions takes its channels and Z setting either from the matrix or from the cursor's
 * active measurement sub-item. It passes them, with the DPC flag derived from the cursor, to the
 * static GetPositions and stores the result in Positions. GetCurrentPosition and GetPosition only
 * read that stored list, so they reflect changes only after UpdatePositions runs again. Copy moves
 * the settings and the computed list onto another matrix, which keeps its own cursor.
 */
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.ICM.Models.ModelData;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Model.Models
{
    public class ZMovementMatrix
    {
        public IEnumerable<Channel> Channels
        {
            get;
            set;
        }

        /// <summary>
        /// Read from the cursor on each access, so it follows channel changes without the positions
        /// being recomputed.
        /// </summary>
        public int CurrentChannelNumber => FootPrintCursor.CurrentChannel.Number;

        public ZSetting ZSetting
        {
            get;
            set;
        } = null;

        // DPCが使用できるかどうか
        public bool DPCEnable => !FootPrintCursor.IsSoftFocus && !SampleSearch;

        public bool SampleSearch
        {
            get;
            set;
        }

        public EPriorityMode PriorityMode
        {
            get;
            set;
        }

        public IEnumerable<MovementPosition> Positions
        {
            get;
            private set;
        }

        private FootPrintCursor FootPrintCursor
        {
            get;
            set;
        } = null;

        public ZMovementMatrix(FootPrintCursor footPrintCursor)
        {
            FootPrintCursor = footPrintCursor;
        }

        /// <summary>
        /// Several channels at the same Z and slice can share one SubCursor, so the channel number
        /// narrows the match; when it is omitted, the cursor's current channel is used.
        /// </summary>
        public MovementPosition GetCurrentPosition(int index, int? channelNumber = null)
        {
            // Returns null when positions have not been computed yet or nothing matches.
            return Positions?.FirstOrDefault(x => (x.SubCursor == index) && (x.ChannelNumber == (channelNumber ?? CurrentChannelNumber)));
        }

        public decimal GetPosition(int index)
        {
            var result = Positions.FirstOrDefault(x => x.SubCursor == index);
            // Takes the first entry with this SubCursor from any channel, and throws if no entry
            // matches.
            return result.Position;
        }

        public void UpdatePositions()
        {
            // DPCEnable is evaluated from the cursor and SampleSearch at this moment, so a later
            // change to either needs another call.
            var command = this.FootPrintCursor.CurrentMeasurementSettingSubItem;

            if (command == null)
            {
                Positions = GetPositions(Channels, ZSetting, DPCEnable, PriorityMode);
                return;
            }

            // When a measurement sub-item is active, its enabled channels and its Z setting
            // override the matrix's own.
            Positions = ZMovementMatrix.GetPositions(command.Channels.Where(x => x.IsEnabled), command.ZSetting, DPCEnable, PriorityMode);
        }

        /// <summary>
        /// The destination keeps its own FootPrintCursor, so its DPCEnable and current channel
        /// still come from that cursor.
        /// </summary>
        public void Copy(ZMovementMatrix destination)
        {
            if (destination == null)
            {
                return;
            }
            destination.Channels         = Channels;
            destination.ZSetting         = ZSetting;
            destination.PriorityMode     = PriorityMode;
            // Positions and Channels are shared by reference, not copied.
            destination.Positions        = Positions;
            destination.SampleSearch     = SampleSearch;
        }

        /// <summary>Channelsからループソースを作って、
        /// 各チャネルのZ移動位置を算出する。</summary>
        /// <param name="channels">SequenceCommandが送ってくるチャネル。</param>
        /// <returns>Z移動位置の一覧を返す。</returns>
        public static List<MovementPosition> GetPositions(IEnumerable<Channel> channels, ZSetting zSetting, bool dpcEnable, EPriorityMode priorityMode)
        {
            // Each channel yields Slices × stepsInSlice entries. Entries from all channels are
            // grouped by equal Position and Cursor, the groups are ordered by Position and then
            // Cursor, and each group's index becomes the SubCursor of all its members. For
            // example, StepHeight 2, Slices 3 and one channel with offset 0.5 and no DPC give
            // positions 0.5, 2.5 and 4.5, with Cursor 1, 2, 3 and SubCursor 0, 1, 2. A Slices of
            // zero gives an empty list.
            var groupingResult =
                            channels.Select(ch => {
                                decimal stepHeight = zSetting.StepHeight_um;
                                decimal indexHeight = stepHeight;
                                // In channel priority the per-channel Z offsets are ignored, so
                                // channels on the same plane collapse into one group.
                                decimal offset = priorityMode == EPriorityMode.ChannelPriority ? decimal.Zero : ch.ZParameter.ZOffset;
                                int Slices  = zSetting.Slices;
                                // Without DPC each slice holds one plane, at slice × StepHeight +
                                // offset.
                                int stepsInSlice = 1;

                                if (dpcEnable
                                    && ch.Method == MethodType.CEBrightField)
                                {
                                    if (ch.DPCParameter.DPCMode == DPCModeType.Multi && ch.DPCParameter.DPCMultiParameter != null)
                                    {
                                        stepsInSlice = ch.DPCParameter.DPCMultiParameter.ZStep + 1;
                                    }
                                    else
                                    {
                                        stepsInSlice = 2;
                                    }
                                    // DPC planes within a slice span -DeltaZ to +DeltaZ, evenly
                                    // spaced, so the top plane less DeltaZ is the slice height.
                                    // With two steps and DeltaZ 1, the planes are -1 and +1.
                                    indexHeight = 2 * ch.DPCParameter.DeltaZ / System.Math.Max(1, stepsInSlice - 1);
                                    offset -= ch.DPCParameter.DeltaZ;
                                }

                                return Enumerable.Range(0, Slices).SelectMany(
                                    slice => Enumerable.Range(0, stepsInSlice),
                                    (slice, index) => new MovementPosition()
                                        {
                                            ChannelNumber = ch.Number,
                                            Cursor = slice + 1,
                                            Position = slice * stepHeight + index * indexHeight + offset,
                                        });
                            }).SelectMany(x => x).GroupBy(x => new { x.Position, x.Cursor })
                        .OrderBy(        x => x.Key.Position)
                        .ThenBy(         x => x.Key.Cursor)
                        .Select((g, gIndex) => g.Select(x => { x.SubCursor = gIndex; return x; }))
                        .SelectMany(     x => x).ToList();

                    return groupingResult;
        }
    }
}
