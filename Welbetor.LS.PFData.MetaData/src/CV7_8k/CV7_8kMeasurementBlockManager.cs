/*
 * Builds the measurement-block descriptions for one CV7_8k data set, starting from the timelapse
 * timelines. Timelines that write images are grouped, each group's write actions are expanded into
 * one entry per channel, and those entries are split by magnification and live option. From each
 * split it forms 2D, 3D same-Z and 3D each-Z blocks, numbered consecutively. Once every block
 * exists, later passes fill in timepoint lookup, overlap pixels, the same-field flag, and the name
 * and description; these passes read Block.ID, ChannelList and GetRefTimelineList, so they run
 * last. The caller's lookup dictionaries are attached to every block by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.BTS.Measurement.Data;
using System.Text;

namespace Welbetor.LS.PFData.MetaData.CV7_8k
{
	internal class CV7_8kMeasurementBlockManager
	{
		/// <summary>
		/// Builds the blocks group by group and then runs the finishing passes over the complete
		/// list. Those passes come after the loop because they depend on final IDs and on every
		/// block's referenced timelines.
		/// </summary>
		public List<MeasurementBlockInfo> GetMeasurementBlock(CV7_8kDataFiles data,
			Dictionary<WellKey, Well> wellDic,			
			Dictionary<int, ObjectiveLens> objectiveLensDic,
			Dictionary<int, Camera> cameraDic,
			Dictionary<string, LightSource> lightSourceDic,
			Dictionary<string, int> lightSourcePowerDic,
			Dictionary<string, EmissionFilter> filterDic)
		{
			// Timelineの分割
			var timelineGroupList = SplitTimeline(data.MeasurementSetting, true);

			var allBlockList = new List<MeasurementBlockInfo>();
			foreach (var timelineGroup in timelineGroupList)
			{
				// The running count is passed as the ID offset, so IDs stay consecutive across
				// groups. For example, a first group that yields 3 blocks gets IDs 1 to 3, and the
				// next group starts at 4.
				var blocks = CreateMeasurementBlockInfo(data, timelineGroup, allBlockList.Count);
				foreach (var block in blocks)
				{
					// Each block receives the same dictionary instances, not copies.
					block.WellDic = wellDic;
					block.ObjectiveLensDic = objectiveLensDic;
					block.CameraDic = cameraDic;
					block.LightSourceDic = lightSourceDic;
					block.LightSourcePowerDic = lightSourcePowerDic;
					block.FilterDic = filterDic;

					allBlockList.Add(block);
				}
			}

			// タイムポイント閲覧情報設定
			SetTimepointConvertDic(data.MeasurementSetting, allBlockList);

			// オーバーラップピクセル情報設定（タイムパスでは情報が変わらない可能性があるため、最後に一回セット）
			SetOverlapPixel(data.MeasurementSetting, allBlockList);
			// タイルからIsSameField設Settting定（IsSameFieldはタイムパスでの変更が可能な項目）
			SetIsSameField(data.MeasurementSetting, allBlockList);
			// 名称、説明
			SetBlockNameAndDescription(allBlockList);

			return allBlockList;
		}

		/// <summary>
		/// Keeps only timelines that have a write action. With forceSplitMode true, as
		/// GetMeasurementBlock passes it, every such timeline becomes its own group. Otherwise a
		/// timeline joins the first group whose first timeline has equal wells and fields, and is
		/// compared only against that first member.
		/// </summary>
		private List<List<Timeline>> SplitTimeline(MeasurementSetting setting, bool forceSplitMode)
		{
			var timelineGroupList = new List<List<Timeline>>();
			foreach (var timeline in setting.Timelapse.Timeline)
			{
				if (HasAcquireAction(timeline))
				{
					bool added = false;

					if (!forceSplitMode)
					{
						//timelineをグルーピング。1回のプレートに対して行う計測
						foreach (var g in timelineGroupList)
						{
							var groupFirstTimeline = g.First();
							bool sameWell = CheckGroupingWell(groupFirstTimeline.WellSequence, timeline.WellSequence);
							bool sameFeild = CheckGroupingField(groupFirstTimeline.PointSequence, timeline.PointSequence);
							bool sameLive = true;
							if (sameWell && sameFeild && sameLive)
							{
								g.Add(timeline);
								added = true;
								break;
							}
						}
					}

					if (!added)
					{
						timelineGroupList.Add(new List<Timeline>() { timeline });
					}
				}
			}
			return timelineGroupList;
		}

		/// <summary>
		/// Returns true as soon as any action in the timeline writes data, and false when the
		/// action list is empty.
		/// </summary>
		private bool HasAcquireAction(Timeline line)
		{
			foreach (var action in line.ActionList.ActionItem)
			{
				if (action.IsWrite)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Two sequences with no wells selected count as equal. Selected wells are compared by
		/// position, so the same wells listed in a different order do not match.
		/// </summary>
		private bool CheckGroupingWell(WellSequence target1, WellSequence target2)
		{
			if (target1.IsSelected != target2.IsSelected)
			{
				return false;
			}

			if (!target1.IsSelected) // 両方とも未選択なら同じ
			{
				return true;
			}

			if (target1.TargetWell.Count != target2.TargetWell.Count)
			{
				return false;
			}

			bool same = true;
			for (int i = 0; i < target1.TargetWell.Count; i++)
			{
				var target1Well = target1.TargetWell[i];
				var target2Well = target2.TargetWell[i];

				if (target1Well.Value != target2Well.Value
					|| target1Well.Column != target2Well.Column
					|| target1Well.Row != target2Well.Row)
				{
					same = false;
					break;
				}
			}

			return same;
		}

		/// <summary>
		/// Point-sequence methods whose field lists can be compared; any other method makes
		/// CheckGroupingField return false.
		/// </summary>
		private HashSet<string> groupingCheckPointSequenceMethodList = new HashSet<string> { "FixedPosition", "TiledPosition", "PartialTiledPosition" };

		/// <summary>
		/// Compares the field layout only when both sequences use the same supported method, then
		/// hands off to the list comparer for that method.
		/// </summary>
		private bool CheckGroupingField(PointSequence target1, PointSequence target2)
		{
			// 異なるモードなら比較しない
			if (target1.Method != target2.Method
				|| !groupingCheckPointSequenceMethodList.Contains(target1.Method))
			{
				return false;// 全画面比較はサポート外
			}

			bool same = false;

			// 該当Methodリストを比較
			if (target1.Method == "FixedPosition")
			{
				same = EqualFixedPositionList(target1.FixedPosition, target2.FixedPosition);
			}
			else if (target1.Method == "TiledPosition")
			{
				same = EqualTiledPositionList(target1.TiledPosition, target2.TiledPosition);
			}
			else if (target1.Method == "PartialTiledPosition")
			{
				same = EqualPartialTiledPositionList(target1.PartialTiledPosition, target2.PartialTiledPosition);
			}
			return same;
		}

		/// <summary>
		/// Empty lists, or entries with no points, count as different. Otherwise it needs
		/// element-by-element equality of IsProportional and of every point's X and Y.
		/// </summary>
		private bool EqualFixedPositionList(List<FixedPosition> target1, List<FixedPosition> target2)
		{
			bool same = true;
			if (target1.Count != target2.Count
				|| target1.Count == 0)
			{
				return false;
			}

			for (int i = 0; i < target1.Count; i++)
			{
				if (target1[i].IsProportional != target2[i].IsProportional
					|| target1[i].Point.Count != target2[i].Point.Count
					|| target1[i].Point.Count == 0)
				{
					same = false;
					break;
				}

				for (int j = 0; j < target1[i].Point.Count; j++)
				{
					if (target1[i].Point[j].X != target2[i].Point[j].X
						|| target1[i].Point[j].Y != target2[i].Point[j].Y)
					{
						same = false;
						break;
					}
				}

				if (!same)
				{
					break;
				}
			}
			return same;
		}

		/// <summary>
		/// Compares overlap, scan method and the WholeWell flag element by element; it looks at no
		/// coordinates.
		/// </summary>
		private bool EqualTiledPositionList(List<TiledPosition> target1, List<TiledPosition> target2)
		{
			bool same = true;
			if (target1.Count != target2.Count
				|| target1.Count == 0)
			{
				return false;
			}

			//ｺｰﾄｴﾘｱ(WholeWell)の有無も判別
			for (int i = 0; i < target1.Count; i++)
			{
				if (target1[i].OverlappingPixels != target2[i].OverlappingPixels
					|| target1[i].ScanMethod != target2[i].ScanMethod
					|| target1[i].WholeWell != target2[i].WholeWell)
				{
					same = false;
					break;
				}
			}
			return same;
		}

		/// <summary>
		/// Besides overlap, scan method and Fill, every tiled area's start and end coordinates must
		/// match in order. An empty area list counts as different.
		/// </summary>
		private bool EqualPartialTiledPositionList(List<PartialTiledPosition> target1, List<PartialTiledPosition> target2)
		{
			bool same = true;
			if (target1.Count != target2.Count
				|| target1.Count == 0)
			{
				return false;
			}

			for (int i = 0; i < target1.Count; i++)
			{
				if (target1[i].OverlappingPixels != target2[i].OverlappingPixels
					|| target1[i].ScanMethod != target2[i].ScanMethod
					|| target1[i].Fill != target2[i].Fill
					|| target1[i].TiledArea.Count != target2[i].TiledArea.Count
					|| target1[i].TiledArea.Count == 0)
				{
					same = false;
					break;
				}

				for (int j = 0; j < target1[i].TiledArea.Count; j++)
				{
					if (target1[i].TiledArea[j].StartPointX != target2[i].TiledArea[j].StartPointX
						|| target1[i].TiledArea[j].StartPointY != target2[i].TiledArea[j].StartPointY
						|| target1[i].TiledArea[j].EndPointX != target2[i].TiledArea[j].EndPointX
						|| target1[i].TiledArea[j].EndPointY != target2[i].TiledArea[j].EndPointY)
					{
						same = false;
						break;
					}
				}

				if (!same)
				{
					break;
				}
			}
			return same;
		}

		// チャンネル群からMeasurementBlockInfoを作る。
		private List<MeasurementBlockInfo> CreateMeasurementBlockInfo(CV7_8kDataFiles data, List<Timeline> timelineGroup, int blockIDOffset)
		{
			// Splits first by magnification and then by live group. Each split gives at most one
			// 2D block, at most one each-Z block, and any number of same-Z blocks.
			var chList = CreateActionCh(data.MeasurementSetting, data.MeasurementDetail, timelineGroup);
			var splitMagDic = SplitMagnification(chList);

			var blockList = new List<MeasurementBlockInfo>();
			foreach (var magPair in splitMagDic)
			{
				foreach (var liveChList in SplitLiveChannel(magPair.Value))
				{
					// An each-Z block is built only when the channels span more than one distinct
					// Z range.
					var blockList3D_SameZ = CreateMeasurementBolock3DSameZ(liveChList);
					MeasurementBlockInfo blockInfo3D_EachZ = null;
					if (blockList3D_SameZ.Count > 1)
					{
						blockInfo3D_EachZ = CreateMeasurementBolock3DEachZ(liveChList);
					}
					MeasurementBlockInfo blockInfo2D = null;
					// A 2D block is needed only when some channel is not used by a same-Z block,
					// either as a base channel or as a projection source.
					if (DoCreateMeasurementBolock2D(blockList3D_SameZ, liveChList))
					{
						blockInfo2D = CreateMeasurementBolock2D(liveChList);
					}

					if (blockInfo2D != null)
					{
						blockInfo2D.Block.ID = blockList.Count + 1 + blockIDOffset;
						blockList.Add(blockInfo2D);
					}
					// The each-Z block is kept only when there is no 2D block. When both exist,
					// the 2D block wins and the each-Z block is discarded.
					if (blockInfo3D_EachZ != null && blockInfo2D == null)
					{
						blockInfo3D_EachZ.Block.ID = blockList.Count + 1 + blockIDOffset;
						blockList.Add(blockInfo3D_EachZ);
					}
					// Add order fixes the IDs: 2D or each-Z first, then the same-Z blocks. For
					// example, with offset 0 the blocks become 2D=1, same-Z=2, same-Z=3.
					foreach (var blockInfo in blockList3D_SameZ)
					{
						blockInfo.Block.ID = blockList.Count + 1 + blockIDOffset;
						blockList.Add(blockInfo);
					}
				}
			}

			return blockList;
		}

		// ActionChannelの作成
		private List<ActionChannel> CreateActionCh(MeasurementSetting mes, MeasurementDetail mrf, List<Timeline> timelineGroup)
		{
			//タイムラインをグルーピングしたらアクションとチャンネルごとに展開
			var chList = new List<ActionChannel>();
			// Only the first timeline's actions are expanded. The other grouped timelines are
			// reachable only through MargedTimeline.
			var masterTimeline = timelineGroup.First();
			// Timeline and action indexes here are 1-based positions in their lists.
			var masterIndex = mes.Timelapse.Timeline.IndexOf(masterTimeline) + 1;

			var margedTimelineDic = new Dictionary<int, Timeline>();
			foreach (var margedTimeline in timelineGroup)
			{
				margedTimelineDic.Add(mes.Timelapse.Timeline.IndexOf(margedTimeline) + 1, margedTimeline);
			}

			var actions = masterTimeline.ActionList.ActionItem;
			for (int i = 0; i < actions.Count; i++)
			{
				// Only write actions that carry a channel list produce entries, one per channel.
				if (actions[i].IsWrite && actions[i] is IHasChannelInAction)
				{
					foreach (var ch in (actions[i] as IHasChannelInAction).Ch)
					{
						var ac = new ActionChannel();
						ac.TimelineIndex = masterIndex;
						ac.Timeline = masterTimeline;
						ac.MargedTimeline = margedTimelineDic;
						ac.ActionIndex = i + 1;
						ac.Action = actions[i];
						// Single throws unless exactly one matching channel exists in both the
						// setting and the detail.
						ac.Ch_MES = mes.ChannelList.Channel.Single(item => item.Ch == ch);
						ac.Ch_MRF = mrf.MeasurementChannel.Single(item => item.Ch == ch);
						chList.Add(ac);
					}
				}
			}
			return chList;
		}

		// 倍率分割
		private Dictionary<int, List<ActionChannel>> SplitMagnification(List<ActionChannel> chList)
		{
			var splitDic = new Dictionary<int, List<ActionChannel>>();
			// Groups come out in ascending magnification, which fixes the block order and
			// therefore the IDs.
			var chGroupByMagList = chList.GroupBy(ac => ac.Ch_MES.Magnification).OrderBy(magGroup => magGroup.Key);
			foreach (var chGroupByMag in chGroupByMagList)
			{
				splitDic.Add(chGroupByMag.Key, chGroupByMag.ToList());
			}

			return splitDic;
		}

		// 計測中取得チャンネルを分割
		private List<List<ActionChannel>> SplitLiveChannel(List<ActionChannel> chList)
		{
			var splitDic = new Dictionary<int, List<ActionChannel>>();
			foreach (var ch in chList)
			{
				// -2 is the key for channels with no live option. Live actions are keyed by their
				// own ActionIndex, and connected actions by whatever GetConnectedAction returns.
				var key = -2;

				if (ch.Action.HasLiveOption)
				{
					key = ch.ActionIndex;
				}
				else if (ch.Action.IsConnectedLiveOption)
				{
					key = ch.Action.GetConnectedAction();
				}

				if (!splitDic.ContainsKey(key))
				{
					splitDic.Add(key, new List<ActionChannel>());
				}
				splitDic[key].Add(ch);
			}

			// Sorting by key puts the non-live group (-2) first, followed by live groups in
			// ascending key order.
			return splitDic.OrderBy(item => item.Key).Select(item => item.Value).ToList();
		}

		private bool DoCreateMeasurementBolock2D(List<MeasurementBlockInfo> blockList3D, List<ActionChannel> chList)
		{
			var useChList = new HashSet<ActionChannel>();

			foreach (var block in blockList3D)
			{
				foreach (var ch in block.ChannelList)
				{
					useChList.Add(ch.AC);
					foreach (var ac in ch.ProjectionDic.Values)
					{
						useChList.Add(ac);
					}
				}
			}
			// Counts distinct channels used by the 3D blocks. If that count equals the input
			// count, every channel is covered and no 2D block is made. With no 3D blocks the count
			// is 0, so a non-empty input yields true.
			return useChList.Count != chList.Count;
		}

		// 2次元計測ブロック作成用の情報を作る。もし作れないなら(計測対象になるchがないなら)nullを返す
		private MeasurementBlockInfo CreateMeasurementBolock2D(List<ActionChannel> chList)
		{
			var targetList = chList;
			if (targetList.Count() < 1)
			{	// 2Dブロックができないなら、null
				return null;
			}

			var block = new MeasurementBlockInfo();
			block.Block = GenDefaultBlock(MeasurementBlockType.TwoD);
			block.ChannelList = new List<MetaChannelInfo>();
			// Ordered by timeline, then channel number, then action. Within one timeline group
			// TimelineIndex is shared, so in effect the order is channel then action.
			foreach (var ac in targetList.OrderBy(ac => ac.TimelineIndex).ThenBy(ac => ac.Ch_MES.Ch).ThenBy(ac => ac.ActionIndex))
			{
				var ch = new MetaChannelInfo();
				ch.AC = ac;

				// 3Dのプロジェクション作る
				if (ac.Action.IsAction3D)
				{
					// A 3D action stores its own projection under the key GetProjection returns,
					// but only if that key is non-null.
					var pt = ac.GetProjection();
					if (pt != null)
					{
						ch.ProjectionDic.Add(pt.Value, ac);
					}
				}

				block.ChannelList.Add(ch);
			}
			return block;
		}

		private List<MeasurementBlockInfo> CreateMeasurementBolock3DSameZ(List<ActionChannel> chList)
		{
			// Anonymous-type keys compare by value, so channels share a block only when top,
			// bottom, slice length and immersion are all equal.
			var zRangeGroups = chList
				.Where(ac => ac.Is3DChannel && ac.Action is IActionAcquire3D)
				.GroupBy(ac => new
				{
					TopDistance = (ac.Action as IActionAcquire3D).TopDistance,
					BottomDistance = (ac.Action as IActionAcquire3D).BottomDistance,
					SliceLength = (ac.Action as IActionAcquire3D).SliceLength,
					Immersion = ac.Ch_MES.Immersion
				})
				.Select(zRangeGroup => zRangeGroup);

			var blockList = new List<MeasurementBlockInfo>();
			foreach (var zRangeGroup in zRangeGroups)
			{
				//Action3Dでプロジェクションでないch/Z幅/Z間隔が同じものだけ処理に含める。
				var blockInfo = new MeasurementBlockInfo();
				blockInfo.Block = GenDefaultBlock(MeasurementBlockType.ThreeD_Same_Z);
				blockInfo.ChannelList = new List<MetaChannelInfo>();
				foreach (var ch in zRangeGroup.OrderBy(ac => ac.TimelineIndex).ThenBy(ac => ac.Ch_MES.Ch).ThenBy(ac => ac.ActionIndex))
				{
					blockInfo.ChannelList.Add(CreateMetaChannelInfo3D(ch, chList));
				}
				blockList.Add(blockInfo);
			}
			return blockList;
		}

		/// <summary>
		/// Finds same-channel 3D actions that are not 3D writes and records them as projection
		/// sources for the base channel.
		/// </summary>
		private MetaChannelInfo CreateMetaChannelInfo3D(ActionChannel baseCh, List<ActionChannel> chList)
		{
			MetaChannelInfo ch = new MetaChannelInfo();
			ch.AC = baseCh;
			var ch_Action = ch.AC.Action as IActionAcquire3D;

			// A DPC action qualifies when twice its DeltaZ is smaller than the base Z span. With
			// top 10 and bottom -10 the span is 20, so DeltaZ 5 qualifies (10<20) and DeltaZ 10
			// does not (20<20 is false). Any other action must match the base's top, bottom and
			// slice length exactly.
			var biliageList = chList
				.Where(ac => ac.Ch_MES.Ch == ch.AC.Ch_MES.Ch
					&& !ac.Action.IsWirte3D
					&& ac.Action.IsAction3D
					&& ac.Action is IActionAcquire3D
					//ﾌｫｰｶｽⅡ次スタック(高速眼振)
					&& ((ac.Action is ActionAcquireDPC && (ac.Action as ActionAcquireDPC).DeltaZ * 2 < (ch_Action.TopDistance - ch_Action.BottomDistance))
					|| (!(ac.Action is ActionAcquireDPC)	//通常スタック
					&& (ac.Action as IActionAcquire3D).TopDistance == ch_Action.TopDistance
					&& (ac.Action as IActionAcquire3D).BottomDistance == ch_Action.BottomDistance
					&& (ac.Action as IActionAcquire3D).SliceLength == ch_Action.SliceLength))); //スタック

			foreach (var ac in biliageList.OrderBy(ac => ac.TimelineIndex).ThenBy(ac => ac.ActionIndex))
			{
				// 3Dのプロジェクション作る
				var pt = ac.GetProjection();
				// Because sources are sorted by timeline and then action, the earliest source wins
				// for each projection key and later duplicates are skipped.
				if (pt != null && !ch.ProjectionDic.ContainsKey(pt.Value))
				{
					ch.ProjectionDic.Add(pt.Value, ac);
				}
			}
			return ch;
		}

		/// <summary>
		/// Places every 3D channel in one block whatever its Z range, and returns null when there
		/// are no 3D channels.
		/// </summary>
		private MeasurementBlockInfo CreateMeasurementBolock3DEachZ(List<ActionChannel> chList)
		{
			// 3D計測チャンネルだけからなる情報
			var target = chList.Where(item => item.Is3DChannel);
			//3D計測ブロックが作れない場合はnullを返す。
			if (target.Count() < 1)
			{
				return null;
			}

			var block = new MeasurementBlockInfo();
			block.Block = GenDefaultBlock(MeasurementBlockType.ThreeD_Each_Z);
			block.ChannelList = new List<MetaChannelInfo>();
			foreach (var ac in target.OrderBy(ac => ac.TimelineIndex).ThenBy(ac => ac.Ch_MES.Ch).ThenBy(ac => ac.ActionIndex))
			{
				block.ChannelList.Add(CreateMetaChannelInfo3D(ac, chList));
			}
			return block;
		}

		// MeasurementBlockのインスタンス作成ｉごとにデフォルト値を設定。 
		// どこに設定するかはせっけいしだいだが、IDだけはここで必ず1以上の値をセットすること。0はIDがわからない状態を意味するのでふさわしくないため。
		private MeasurementBlock GenDefaultBlock(MeasurementBlockType type)
		{
			// The remaining fields get provisional values. IDs are overwritten in
			// CreateMeasurementBlockInfo, and IsSameField is recomputed later by SetIsSameField.
			var blk = new MeasurementBlock();
			blk.ID = 1;
			blk.Type = type;
			blk.WMin = 0;
			blk.AMin = 0;
			blk.FMin = 0;
			blk.TMin = 0;
			blk.TMax = 0;
			blk.ZMin = 0;
			blk.ZMax = 0;
			blk.CMin = 0;
			blk.CMax = 0;
			blk.IsHighSpeedLive = false;
			blk.IsVariableOverlapPixel = true;
			blk.IsSameField = true;
			return blk;
		}

		// 各タイムポイントで観察される対象ブロックを割出し 
		private void SetTimepointConvertDic(MeasurementSetting setting, List<MeasurementBlockInfo> blockList)
		{
			// Timelines are mapped to actions that register a timepoint key on each block
			// referencing that timeline. The timepoint list is then walked once to fire them.
			var tlSetActDic = CreateTimepointSetActDic(blockList);
			var timepoints = setting.Timelapse.GetTimePoints();

			var indexDic = new Dictionary<Timeline, int>();
			foreach (var tl in setting.Timelapse.Timeline)
			{
				indexDic.Add(tl, setting.Timelapse.Timeline.IndexOf(tl) + 1);
			}

			// Timepoints are numbered from 1. Each key pairs the 1-based timeline index with that
			// number; for example, the third timepoint on timeline 2 gives key (2, 3).
			for (int i = 0; i < timepoints.Count; i++)
			{
				var timepointIndex = i + 1;
				var tl = timepoints[i].Timeline;
				// 計測対象があればタイムポイントコンバート辞書にタイムポイントと視野を設定
				if (tlSetActDic.ContainsKey(tl))
				{
					foreach (var act in tlSetActDic[tl])
					{
						var key = new TimepointConvertKey(indexDic[tl], timepointIndex);
						act(key);
					}
				}
			}
			// Each block's timepoint conversion is updated only after all keys for all blocks have
			// been added.
			foreach (var block in blockList)
			{
				block.UpdateConvertTimepoint();
			}
		}

		// あるブロックが参照するタイムポイントに対し、追加の観察Well、視野を入れる処理を生成し、タイムポイント毎に分流し、それを返す。
		// 同じタイムポイントが参照するWell、視野があれば結合する。
		// 戻り値はタイムラインを中心とし 
		private Dictionary<Timeline, List<Action<TimepointConvertKey>>> CreateTimepointSetActDic(List<MeasurementBlockInfo> blockList)
		{
			var result = new Dictionary<Timeline, List<Action<TimepointConvertKey>>>();

			foreach (var block in blockList)
			{
				foreach (var refer in block.GetRefTimelineList())
				{
					if (!result.ContainsKey(refer.Item2))
					{
						result.Add(refer.Item2, new List<Action<TimepointConvertKey>>());
					}

					// The lambda captures the current block, so firing it adds the key, with value
					// 0, to that block's dictionary only.
					Action<TimepointConvertKey> act = key =>
					{
						block.TimepointConvertDic.Add(key, 0);
					};
					result[refer.Item2].Add(act);
				}
			}

			return result;
		}

		// Block、視野ごとにオーバーラップピクセル値を計算
		private void SetOverlapPixel(MeasurementSetting setting, List<MeasurementBlockInfo> blockList)
		{
			// Uses the first referenced timeline's overlap. Blocks whose overlap is null are left
			// as they are.
			foreach (var blockInfo in blockList)
			{
				var masterTimeline = blockInfo.GetRefTimelineList().First().Item2;
				var overlapPixel = masterTimeline.PointSequence.OverlappingPixels;
				if (overlapPixel != null)
				{
					var size = GetOverlapPixelOffset(blockInfo);

					// The binning-related reduction is subtracted and the result clamped at 0. For
					// example, overlap 100 with offset 48 gives 52, and with offset 120 gives 0.
					var calcPixelX = overlapPixel.Value - size[0];
					blockInfo.Block.OverlapPixelX = calcPixelX > 0 ? calcPixelX : 0;

					var calcPixelY = overlapPixel.Value - size[1];
					blockInfo.Block.OverlapPixelY = calcPixelY > 0 ? calcPixelY : 0;
				}
			}
		}

		/// <summary>
		/// ビニング前の画素数と比較して2Dブロック内でのオーバーラップ数の減少値を返す。
		/// </summary>
		/// <param name="block">2Dブロック</param>
		/// <returns>水平方向減少値、垂直方向減少値</returns>
		private int[] GetOverlapPixelOffset(MeasurementBlockInfo block)
		{
			// 対象画素数が小さい方を採用
			var minChannel = block.ChannelList
						.OrderBy(target => target.AC.Ch_MES.Binning)
						.ThenBy(target => target.AC.Ch_MRF.Ch)
						.FirstOrDefault();

			// Picks the channel with the smallest Binning, breaking ties by the lower channel
			// number. With no channels both offsets stay 0.
			var deltaSize = new int[2] { 0, 0 };
			if (minChannel != null)
			{
				var minmrfChSetting = minChannel.AC.Ch_MRF;
				var minmesChSetting = minChannel.AC.Ch_MES;

				var originalPixelSizeH = minmrfChSetting.GetOriginalHorizontalPixels(minmesChSetting.CameraType, minmesChSetting.Binning);
				var originalPixelSizeV = minmrfChSetting.GetOriginalVerticalPixels(minmesChSetting.CameraType, minmesChSetting.Binning);

				deltaSize[0] = GetOverlapPixelOffset(originalPixelSizeH, minmrfChSetting.HorizontalPixels, minmesChSetting.Binning);
				deltaSize[1] = GetOverlapPixelOffset(originalPixelSizeV, minmrfChSetting.VerticalPixels, minmesChSetting.Binning);
			}

			return deltaSize;
		}

		/// <summary>
		/// Scales the pixel difference by binning. For example, original 1024, current 1000 and
		/// binning 2 give (1024-1000)*2 = 48. If either count is null the result is 0.
		/// </summary>
		private int GetOverlapPixelOffset(int? original, int? current, int binning)
		{
			var sub = 0;
			if (original.HasValue && current.HasValue)
			{
				sub = (original.Value - current.Value) * binning;
			}
			return sub;
		}

		// 各Blockが同一視野かを設定
		private void SetIsSameField(MeasurementSetting setting, List<MeasurementBlockInfo> blockList)
		{
			// A block counts as same-field only if every timeline it references uses one of the
			// three comparable point methods. A block that references no timelines stays true.
			foreach (var block in blockList)
			{
				bool same = true;
				foreach (var refer in block.GetRefTimelineList())
				{
					string method = refer.Item2.PointSequence.Method;
					same = same && ((method == "FixedPosition") || (method == "TiledPosition") || (method == "PartialTiledPosition"));
				}
				block.Block.IsSameField = same;
			}
		}

		// Block名称および説明
		private void SetBlockNameAndDescription(List<MeasurementBlockInfo> blockList)
		{
			// Builds names shaped like "Group2_TL1-3_20x_3D". The magnification part is left out
			// when the block has no channels.
			foreach (var block in blockList)
			{
				var blockTypeStr = GetBlockTypeStr(block);
				var blockTypeStrDescription = GetBlockTypeStr(block);
				string timelineIndex = GetTimelineIndexStr(block);
				int? mag = GetMagnification(block);

				var name = new StringBuilder();
				var description = new StringBuilder();
				name.Append("Group" + block.Block.ID);
				name.Append("_TL" + timelineIndex);
				description.Append("[Timeline] " + timelineIndex);
				if (mag != null)
				{
					name.Append("_" + mag + "x");
					description.Append("  [Magnification] " + mag + "x");
				}
				name.Append("_" + blockTypeStr);
				description.Append("  [Type] " + blockTypeStrDescription);
				if (block.Block.Type == MeasurementBlockType.ThreeD_Same_Z)
				{
					var zTopBottom = GetZTopBottom(block);
					if (zTopBottom != null)
					{
						// The bottom value is printed before the top, with two decimals formatted
						// in the current culture.
						description.Append("  [ZBottom<->ZTop] " + zTopBottom[1].ToString("0.00")
							+ "<->" + zTopBottom[0].ToString("0.00") + " [um]");
					}
				}
				block.Block.Name = name.ToString();
				block.Block.Description = description.ToString();
			}
		}

		/// <summary>
		/// Joins each referenced timeline's Item1 with the separator and trims the final separator.
		/// For example, 1 and 3 give "1-3-", which becomes "1-3". With no references it returns an
		/// empty string.
		/// </summary>
		private string GetTimelineIndexStr(MeasurementBlockInfo block, string connect = "-")
		{
			if (connect == null)
			{
				connect = "";
			}

			var sb = new StringBuilder();
			foreach (var refer in block.GetRefTimelineList())
			{
				sb.Append(refer.Item1 + connect);
			}
			return sb.Length > 0 ? sb.ToString(0, sb.Length - connect.Length) : "";
		}

		/// <summary>
		/// The magnification is read from the first channel only, since blocks are formed within a
		/// single magnification group.
		/// </summary>
		private int? GetMagnification(MeasurementBlockInfo block)
		{
			var firstCh = block.ChannelList.FirstOrDefault();
			if (firstCh != null)
			{
				return firstCh.AC.Ch_MES.Magnification;
			}
			return null;
		}

		private double[] GetZTopBottom(MeasurementBlockInfo block)
		{
			var firstCh = block.ChannelList.FirstOrDefault();
			if (firstCh != null && firstCh.AC.Action is IActionAcquire3D)
			{
				var ch_Action = firstCh.AC.Action as IActionAcquire3D;
				// Returns top first, then bottom.
				return new double[2] { ch_Action.TopDistance, ch_Action.BottomDistance };
			}

			return null;
		}

		private string GetBlockTypeStr(MeasurementBlockInfo block)
		{
			// Each-Z blocks are labeled "2D" like TwoD blocks; all other types, including same-Z,
			// are labeled "3D".
			if (block.Block.Type == MeasurementBlockType.TwoD || block.Block.Type == MeasurementBlockType.ThreeD_Each_Z)
			{
				return "2D";
			}
			return "3D";
		}
	}
}
