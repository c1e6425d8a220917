/*
 * Builds a list of gate update jobs by comparing the gate settings of two analysis protocols, one
 * treated as old and one as new. Initialize makes two passes: the first walks the old settings and
 * records Delete jobs for gates left without a counterpart, and the second walks the new settings
 * and records New or Change jobs. Settings are paired by target node and node type, and gates
 * within a pair are matched through the GateInfo comparisons in the private helpers. The second
 * pass reads jobs already in the list so that a Change on a parent gate carries over to its
 * unchanged children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welbetor.LS.PFAnalysis.Model;
using Welbetor.LS.PFAnalysis.Utility;

namespace Welbetor.LS.PFAnalysis.DBManager
{
    /// <summary>
    /// ゲート情報操作
    /// </summary>
    class GateManager
    {
        /// <summary>
        /// ゲート情報操作オブジェクトの初期化
        /// </summary>
        /// <param name="oldProtocol">プロトコル情報1</param>
        /// <param name="newProtocol">プロトコル情報2</param>
        /// <returns>ゲート情報操作オブジェクトリスト</returns>
        public static List<GateJobInfo> Initialize
            (AnalysisProtocol oldProtocol, AnalysisProtocol newProtocol)
        {
            // Both passes share this list, and the second pass's parent check searches it, so it
            // can see Delete jobs from the first pass and jobs added earlier in the second.
            List<GateJobInfo> list = new List<GateJobInfo>();

            foreach (GateSetting oldGateSetting in oldProtocol.ImagingAnalysisProtocol.GateSettingList)
            {
                // SingleOrDefault gives null when the new protocol has no setting for this node
                // and type, and throws InvalidOperationException when it has more than one.
                var newGateSetting = newProtocol.ImagingAnalysisProtocol.GateSettingList.Where(
                    (gateSetting) => gateSetting.TargetNode == oldGateSetting.TargetNode
                        && gateSetting.TargetNodeType == oldGateSetting.TargetNodeType).SingleOrDefault();

                foreach (Model.GateInfo oldGateInfo in oldGateSetting.GateInfoList)
                {
                    GateJobInfo gateJobInfo = new GateJobInfo() {
                        GateInfo = oldGateInfo,
                        GateSetting = oldGateSetting,
                        GateName = oldGateInfo.Name,
                        GateCaption = oldGateInfo.Caption,
                        TargetNodeName = oldGateSetting.TargetNode,
                    };

                    // With no matching setting, every gate under this node is recorded as Delete.
                    if (newGateSetting == null) // 新規設定が存在しない場合
                    {
                        gateJobInfo.UpdateGateType = UpdateGateType.Delete;
                        list.Add(gateJobInfo);
                    }
                    else
                    {
                        // An unchanged gate needs no job. A gate matched only by
                        // EqualsWithoutParameter is skipped here because the second pass records
                        // it as Change from the new side, so that job carries the new GateInfo.
                        if (EqualGageInfo(oldGateInfo, newGateSetting)) // 既存のゲートと同じ場合
                            continue;

                        if (ChangeGageInfo(oldGateInfo, newGateSetting)) // 既存のゲートを移送した場合
                            continue;

                        // Only gates that pass neither comparison against the new setting reach
                        // this point.
                        gateJobInfo.UpdateGateType = UpdateGateType.Delete;
                        list.Add(gateJobInfo);
                    }
                }
            }

            // Mirrors the first pass with the roles swapped, pairing each new setting with an old
            // one by node and node type.
            foreach (GateSetting newGageSetting in newProtocol.ImagingAnalysisProtocol.GateSettingList)
            {
                var oldGateSetting = oldProtocol.ImagingAnalysisProtocol.GateSettingList.Where(
                    (gateSetting) => gateSetting.TargetNode == newGageSetting.TargetNode
                        && gateSetting.TargetNodeType == newGageSetting.TargetNodeType).SingleOrDefault();

                foreach (Model.GateInfo newGateInfo in newGageSetting.GateInfoList)
                {
                    GateJobInfo gateJobInfo = new GateJobInfo()
                    {
                        GateInfo = newGateInfo,
                        GateSetting = newGageSetting,
                        GateName = newGateInfo.Name,
                        GateCaption = newGateInfo.Caption,
                        TargetNodeName = newGageSetting.TargetNode,
                    };

                    // With no old setting, every gate of this node is New.
                    if (oldGateSetting == null) // 旧設定が存在しない場合
                    {
                        gateJobInfo.UpdateGateType = UpdateGateType.New;
                        list.Add(gateJobInfo);
                    }
                    else
                    {
                        // An unchanged gate still gets a Change job when its parent changed. For
                        // example, old node A has G1 and its child G2, and new A has G1 matching
                        // only by EqualsWithoutParameter while G2 is unchanged. Then G1 is added
                        // as Change, and G2 finds that job and is added as Change too.
                        if (EqualGageInfo(newGateInfo, oldGateSetting)) // 既存のゲートと同じ場合
                        {
                            // The parent's job is visible only if the parent comes before the
                            // child in this GateInfoList, because jobs are appended as the loop
                            // runs.
                            if (ChangeGageInfoByParent(newGateInfo, oldGateSetting, list)) // 親nodeが移送された場合
                            {
                                gateJobInfo.UpdateGateType = UpdateGateType.Change;
                                list.Add(gateJobInfo);
                            }
                        }
                        else if (ChangeGageInfo(newGateInfo, oldGateSetting)) // 既存のゲートを移送場合(パラメータ差異)
                        {
                            gateJobInfo.UpdateGateType = UpdateGateType.Change;
                            list.Add(gateJobInfo);
                        }
                        else // 新規のゲートを移送場合
                        {
                            // A gate that matches neither test is treated as New, even though its
                            // node already existed.
                            gateJobInfo.UpdateGateType = UpdateGateType.New;
                            list.Add(gateJobInfo);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// ゲートが同じかチェックする
        /// </summary>
        /// <param name="info">個ゲート情報</param>
        /// <param name="gateSetting">ゲート設定情報</param>
        /// <returns>true:ゲートがすべて同じの場合、false:よりない場合</returns>
        private static bool EqualGageInfo(Model.GateInfo info, GateSetting gateSetting)
        {
            // Returns on the first gate for which GateInfo.Equals holds; an empty list gives
            // false.
            foreach (Model.GateInfo gageInfo in gateSetting.GateInfoList)
            {
                if (info.Equals(gageInfo))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ゲートが異なるかチェックする
        /// </summary>
        /// <param name="info">個ゲート情報</param>
        /// <param name="gateSetting">ゲート設定情報</param>
        /// <returns>true:パラメータだけ異なる場合、false:よりない場合</returns>
        private static bool ChangeGageInfo(Model.GateInfo info, GateSetting gateSetting)
        {
            foreach (Model.GateInfo gateInfo in gateSetting.GateInfoList)
            {
                // Same scan as EqualGageInfo but using EqualsWithoutParameter. Initialize calls it
                // only after EqualGageInfo has returned false, so true there means the gate
                // matched by EqualsWithoutParameter but not by Equals.
                if (info.EqualsWithoutParameter(gateInfo))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ゲートのパラメータが同じになく親nodeと異なるかチェックする
        /// </summary>
        /// <param name="info">個ゲート情報</param>
        /// <param name="gateSetting">ゲート設定情報</param>
        /// <param name="jobList">ゲート情報操作オブジェクトのリスト</param>
        /// <returns>true:親nodeが移送される場合、false:ならない場合</returns>
        private static bool ChangeGageInfoByParent
            (Model.GateInfo info, GateSetting gateSetting, List<GateJobInfo> jobList)
        {
            // The parent is looked up by name among the old setting's gates. If ParentNode names
            // no gate there, the result is false; a duplicated name throws
            // InvalidOperationException.
            var parentGateInfo = gateSetting.GateInfoList.Where(
                (item) => item.Name == info.ParentNode).SingleOrDefault();
            if (parentGateInfo == null)
                return false;

            // The parent's job is matched on node name and gate name only, not node type. If the
            // parent has no job yet, the child is left without one.
            var parent = jobList.Where(
                (item) => item.TargetNodeName == gateSetting.TargetNode
                    && item.GateName == parentGateInfo.Name).SingleOrDefault();
            if (parent == null)
                return false;
            
            // Only a Change propagates; a parent with a Delete or New job does not mark the child.
            if (parent.UpdateGateType == UpdateGateType.Change)
                return true;
            else
                return false;
        }

        /// <summary>
        /// ゲート情報操作用DTO
        /// </summary>
        internal class GateJobInfo
        {
            /// <summary>
            /// Backing fields for the properties below; the class only carries data and checks
            /// nothing on assignment.
            /// </summary>
            private UpdateGateType updateGateType;
            private string targetNodeName;
            private string gateName;
            private string gateCaption;
            /// <summary>
            /// For Delete jobs GateInfo and GateSetting come from the old protocol; for New and
            /// Change jobs they come from the new one.
            /// </summary>
            private Model.GateInfo gateInfo;
            private GateSetting gateSetting;

            /// <summary>
            /// 更新種別
            /// </summary>
            public UpdateGateType UpdateGateType
            {
                set { this.updateGateType = value; }
                get { return this.updateGateType; }
            }

            /// <summary>
            /// ターゲットノード名
            /// </summary>
            public string TargetNodeName
            {
                set { this.targetNodeName = value; }
                get { return this.targetNodeName; }
            }

            /// <summary>
            /// ゲート名
            /// </summary>
            public string GateName
            {
                set { this.gateName = value; }
                get { return this.gateName; }
            }

            /// <summary>
            /// ゲートのキャプション
            /// </summary>
            public string GateCaption
            {
                set { this.gateCaption = value; }
                get { return this.gateCaption; }
            }

            /// <summary>
            /// ゲート情報
            /// </summary>
            public Model.GateInfo GateInfo
            {
                set { this.gateInfo = value; }
                get { return this.gateInfo; }
            }

            /// <summary>
            /// ゲート設定情報
            /// </summary>
            public GateSetting GateSetting
            {
                set { this.gateSetting = value; }
                get { return this.gateSetting; }
            }

            /// <summary>
            /// Lists the update type, node name and gate name, but not the caption or the gate
            /// objects.
            /// </summary>
            public override string ToString()
            {
                return "UpdateGateType=" + UpdateGateType.ToString() + ",TargetNodeName =" + TargetNodeName + ",GateName=" + GateName;
            }
        }
    }
}
