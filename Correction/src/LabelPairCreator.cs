/*
 * Matches objects in one list of area centres to objects in a second list. Each first-list centre
 * is paired with its nearest second-list centre within a maximum distance, and cases where several
 * first-list centres claim the same second-list centre are then settled. Initialize builds three
 * pieces of shared state: one LabelModel per first-list centre holding its current choice, a list
 * of in-range candidates per first-list centre, and useCenter2, which counts how many models claim
 * each second-list centre. A collision step changes models and counts together, either pushing
 * losers to their next-nearest candidate or unpairing every claimant. CreateLabelPairList then
 * turns the result into 1-based label pairs in which 0 marks a missing partner.
 */
using System.Collections.Generic;
using System.Linq;

namespace Correction
{
    public class LabelPairCreator
    {

        /// <summary>
        /// Marks a model with no second-list partner; adding 1 in CreateLabelPairList turns it into
        /// label 0.
        /// </summary>
        private const int NoPairIndex = -1;

        /// <summary>
        /// 本物と偽物のペアを作る
        /// </summary>
        /// <param name="center1"></param>
        /// <param name="center2"></param>
        /// <param name="maxDistance"></param>
        /// <returns></returns>
        public static List<LabelPair> GetPairFromCenterCollisionPush(List<AreaCenter> center1, List<AreaCenter> center2, double maxDistance)
        {

            List<DistanceInfo>[] targetMapInfo;

            int[] useCenter2;

            // Initialize must run first, because both collision steps rely on its candidate lists
            // and on claim counts that agree with every model's label2Index.
            var modelList = Initialize(center1, center2, maxDistance, out targetMapInfo, out useCenter2);

            // Keeps the closest claimant of each shared centre and moves the others on, so a
            // first-list centre can end up paired with its second- or third-nearest candidate.
            CalcCollisionPush(ref modelList, ref targetMapInfo, ref useCenter2);

            var pairList = CreateLabelPairList(modelList, useCenter2);

            return pairList;
        }

        /// <summary>
        /// 本物と偽物のペアを作る
        /// </summary>
        /// <param name="center1"></param>
        /// <param name="center2"></param>
        /// <param name="maxDistance"></param>
        /// <returns></returns>
        public static List<LabelPair> GetPairFromCenterCollisionRemove(List<AreaCenter> center1, List<AreaCenter> center2, double maxDistance, double pairAreaMinRatio,
            double pairAreaMaxRatio)
        {

            List<DistanceInfo>[] targetMapInfo;

            int[] useCenter2;

            var modelList = Initialize(center1, center2, maxDistance, out targetMapInfo, out useCenter2);

            // Here a contested second-list centre is left unpaired along with all of its
            // claimants, and only afterwards are area ratios checked, so the area filter never
            // sees a contested pair.
            CalcCollisionRemove(ref modelList, ref targetMapInfo, ref useCenter2);
            AreaFilter(ref modelList, ref useCenter2, pairAreaMinRatio, pairAreaMaxRatio);

            var pairList = CreateLabelPairList(modelList, useCenter2);

            return pairList;
        }


        /// <summary>
        /// データ初期化
        /// </summary>
        /// <param name="center1"></param>
        /// <param name="center2"></param>
        /// <param name="maxDistance"></param>
        /// <param name="targetMapInfo"></param>
        /// <returns></returns>
        private static List<LabelModel> Initialize(List<AreaCenter> center1, List<AreaCenter> center2,
            double maxDistance, out List<DistanceInfo>[] targetMapInfo, out int[] useCenter2)
        {

            targetMapInfo = new List<DistanceInfo>[center1.Count];
            for (var i = 0; i < center1.Count; i++)
            {
                targetMapInfo[i] = new List<DistanceInfo>();
            }

            //useCenter2変数の初期化
            useCenter2 = new int[center2.Count];

            var modelList = new List<LabelModel>();


            // Distances are compared and stored squared to avoid square roots, so
            // LabelModel.distance and DistanceInfo.distance hold squared values.
            var maxDistance2 = maxDistance * maxDistance;

            for (var m = 0; m < center1.Count; m++)
            {

                var center1ObjectArea = center1[m];

                var label2 = NoPairIndex;
                var labelMinDistance = double.MaxValue;
                for (var i = 0; i < center2.Count; i++)
                {
                    var center2ObjectArea = center2[i];

                    var direcX = center1ObjectArea.X - center2ObjectArea.X;
                    var direcY = center1ObjectArea.Y - center2ObjectArea.Y;
                    // The range test below is inclusive: with maxDistance 3, a centre offset by
                    // (3, 0) gives 9 <= 9 and becomes a candidate.
                    var distanc2 = direcX * direcX + direcY * direcY;

                    //距離指定以下ならば
                    if (maxDistance2 >= distanc2)
                    {

                        //候補物体
                        targetMapInfo[m].Add(new DistanceInfo(i, distanc2, center2ObjectArea));


                        // The strict comparison keeps the lowest-index candidate when two are
                        // equally near.
                        if (labelMinDistance > distanc2)
                        {
                            label2 = i;
                            labelMinDistance = distanc2;
                        }
                    }
                }

                // A centre with no candidate in range gets label2Index -1, distance
                // double.MaxValue and a default AreaCenter.
                modelList.Add(new LabelModel
                {
                    label1Index = m,
                    label2Index = label2,
                    distance = labelMinDistance,
                    label1AreaCenter = center1[m],
                    label2AreaCenter = label2 > NoPairIndex ? center2[label2] : new AreaCenter()
                });

                //登録されているならば
                if (label2 > NoPairIndex)
                {
                    // A count of 2 or more is a collision for the later steps to resolve.
                    useCenter2[label2]++;
                }

            }


            return modelList;

        }

        /// <summary>
        /// 最終的なLabel取得
        /// </summary>
        /// <param name="modelList"></param>
        /// <param name="useCenter2"></param>
        /// <returns></returns>
        private static List<LabelPair> CreateLabelPairList(List<LabelModel> modelList, int[] useCenter2)
        {
            var pairList = new List<LabelPair>();
            foreach (var model in modelList)
            {
                // Indices become 1-based labels, so an unpaired first-list centre yields second
                // label 0; for example, unpaired index 2 gives the pair (3, 0).
                pairList.Add(new LabelPair(model.label1Index + 1, model.label2Index + 1));
            }

            for (var i = 0; i < useCenter2.Length; i++)
            {
                // Second-list centres that no model claims are added with first label 0, so every
                // centre of both lists appears in the result.
                if (useCenter2[i] == 0)
                {
                    pairList.Add(new LabelPair(0, i + 1));
                }
            }

            return pairList;
        }

        private static void CalcCollisionPush(ref List<LabelModel> modelList, ref List<DistanceInfo>[] targetMapInfo, ref int[] useCenter2)
        {

            // Max throws on an empty sequence, hence the length check. The loop ends because each
            // push permanently deletes one candidate, and the candidate lists are finite.
            while (useCenter2.Length > 0 && useCenter2.Max() > 1)
            {

                for (var useIndex = 0; useIndex < useCenter2.Length; useIndex++)
                {
                    if (useCenter2[useIndex] >= 2)
                    {

                        var filterList = modelList.Where(model => model.label2Index == useIndex);

                        var filterVal = filterList.ToList();

                        // filterVal has at least two entries, because the claim count always
                        // equals the number of models pointing at this centre.
                        var bestLabel = filterVal[0];

                        foreach (var label in filterVal)
                        {
                            // The strict comparison lets the earliest model in list order win a
                            // tie.
                            if (bestLabel.distance > label.distance)
                            {
                                bestLabel = label;
                            }
                        }

                        for (var i = 0; i < filterVal.Count; i++)
                        {
                            var label = filterVal[i];

                            if (bestLabel.label1Index != label.label1Index)
                            {
                                // Removing the contested centre from the loser's candidate list is
                                // permanent, so it cannot be chosen again in a later pass.
                                var distanceInfoList = targetMapInfo[label.label1Index];

                                //消す
                                for (var k = 0; k < distanceInfoList.Count; k++)
                                {
                                    if (distanceInfoList[k].index == label.label2Index)
                                    {
                                        distanceInfoList.RemoveAt(k);
                                        break;
                                    }
                                }

                                var minDistance = double.MaxValue;
                                var targetIndex = NoPairIndex;
                                var areaCenter = new AreaCenter();

                                for (int j = 0; j < distanceInfoList.Count; j++)
                                {
                                    if (minDistance > distanceInfoList[j].distance)
                                    {
                                        targetIndex = distanceInfoList[j].index;
                                        minDistance = distanceInfoList[j].distance;
                                        areaCenter = distanceInfoList[j].areaCenter;
                                    }
                                }

                                // The loser's new choice may create a fresh collision, which a
                                // later pass of the while loop resolves; with no candidates left,
                                // the loser becomes unpaired with distance double.MaxValue.
                                if (targetIndex > NoPairIndex)
                                {
                                    useCenter2[targetIndex]++;
                                }

                                label.label2Index = targetIndex;
                                label.distance = minDistance;
                                label.label2AreaCenter = areaCenter;
                            }

                        }


                        // Only the winner still claims this centre, so its count becomes exactly
                        // 1.
                        useCenter2[useIndex] = 1;

                    }
                }
            }

        }



        private static void CalcCollisionRemove(ref List<LabelModel> modelList, ref List<DistanceInfo>[] targetMapInfo, ref int[] useCenter2)
        {


            // A single pass is enough because nothing is reassigned, so no new collision can
            // appear.
            var existsCollision = useCenter2.Length>0 && useCenter2.Max() > 1;
            if (existsCollision)
            {
                //衝突している場合

                for (var useIndex = 0; useIndex < useCenter2.Length; useIndex++)
                {
                    if (useCenter2[useIndex] >= 2)
                    {

                        var filterList = modelList.Where(model => model.label2Index == useIndex);

                        var filterVal = filterList.ToList();

                        // Every claimant is unpaired, the nearest included, which leaves the
                        // contested centre with count 0 so that CreateLabelPairList reports it as
                        // unmatched.
                        foreach (var label in filterVal)
                        {
                            useCenter2[label.label2Index]--;
                            label.label2Index = NoPairIndex;
                        }

                    }
                }
            }
        }

        private static void AreaFilter(ref List<LabelModel> modelList, ref int[] useCenter2, double minRatio, double maxRatio)
        {
            foreach(var model in modelList)
            {
                if(model.label2Index >NoPairIndex)
                {
                    // A pair is kept only if the second area lies within minRatio to maxRatio
                    // times the first, bounds inclusive; with area 100, minRatio 0.5 and maxRatio
                    // 2, areas from 50 to 200 pass.
                    if(model.label1AreaCenter.Area* minRatio> model.label2AreaCenter.Area ||
                        model.label1AreaCenter.Area*maxRatio < model.label2AreaCenter.Area)
                    {
                        // Decrementing the count lets the released centre show up as unmatched;
                        // distance and label2AreaCenter keep their old values, which
                        // CreateLabelPairList does not read.
                        useCenter2[model.label2Index]--;
                        model.label2Index = -1;
                    }
                }
            }
        }



        /// <summary>
        /// LabelModel is a class, so models reached through the LINQ filters are the same objects
        /// held in modelList and are updated in place.
        /// </summary>
        private class LabelModel
        {
            public int label1Index;
            public int label2Index;
            public double distance;

            public AreaCenter label1AreaCenter;
            public AreaCenter label2AreaCenter;


        }

        /// <summary>
        /// Holds one in-range candidate of a first-list centre: its index in the second list, its
        /// squared distance and the centre itself.
        /// </summary>
        private struct DistanceInfo
        {
            public int index;
            public double distance;
            public AreaCenter areaCenter;

            public DistanceInfo(int index, double distance, AreaCenter areaCenter)
            {
                this.index = index;
                this.distance = distance;
                this.areaCenter = areaCenter;
            }
        }

    }

    /// <summary>
    /// Holds a result pair of 1-based labels, where 0 on either side means that side has no
    /// partner.
    /// </summary>
    public struct LabelPair
    {
        int label1;
        int label2;

        public LabelPair(int label1, int label2)
        {
            this.label1 = label1;
            this.label2 = label2;
        }


        /// <summary>
        /// ラベル1
        /// </summary>
        public int Label1
        {
            get { return label1; }
            set { label1 = value; }
        }

        /// <summary>
        /// ラベル2
        /// </summary>
        public int Label2
        {
            get { return label2; }
            set { label2 = value; }
        }

        /// <summary>
        /// ペアが存在する
        /// </summary>
        public bool IsPair
        {
            // True only when both sides have a partner, since pairs built from unmatched centres
            // carry a 0.
            get { return label1 > 0 && label2 > 0; }
        }

    }
}
