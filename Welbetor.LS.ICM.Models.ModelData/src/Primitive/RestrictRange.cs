/*
 * Holds the lens movement limits: two Z limits that decide which obstacles matter, and four edge
 * values. UpdateValue and CheckObstacle only ever raise the edges, never lower them. CheckObstacle
 * reads the Z limits, so they must be set before it is called. IsAllBelowValue checks every edge
 * strictly, so an edge equal to the value makes it return false.
 */
using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
    /// <summary>
    /// レンズ駆動範囲制限
    /// </summary>
    public class RestrictRange : ICloneable
    {
        //レンズ駆動範囲限界Z値
        private decimal lensObservationZLimit;
        public decimal LensObservationZLimit
        {
            get { return this.lensObservationZLimit; }
            set { this.lensObservationZLimit = value; }
        }
        //観察範囲限界Z値
        private decimal observationZLimit;
        public decimal ObservationZLimit
        {
            get { return this.observationZLimit; }
            set { this.observationZLimit = value; }
        }
        //キーエンスレーザー左限界座標位置
        private decimal left;
        public decimal Left
        {
            get { return this.left; }
            set { this.left = value; }
        }
        //キーエンスレーザー上限界座標位置
        private decimal top;
        public decimal Top
        {
            get { return this.top; }
            set { this.top = value; }
        }
        //キーエンスレーザー右限界座標位置
        private decimal right;
        public decimal Right
        {
            get { return this.right; }
            set { this.right = value; }
        }
        //キーエンスレーザー下限界座標位置
        private decimal bottom;
        public decimal Bottom
        {
            get { return this.bottom; }
            set { this.bottom = value; }
        }

        /// <summary>　
        /// すべての値の初期化
        /// </summary>
        /// <param name="value">値</param>
        public void SetAll(decimal value)
        {
            // Sets only the four edges; both Z limits keep their values.
            Left = value;
            Right = value;
            Top = value;
            Bottom = value;
        }

        /// <summary>
        /// 更新チェックと更新処理
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="isExcludeZero">値が0は更新前の値が0以下は除外するか?</param>
        public void UpdateValue(decimal value, bool isExcludeZero)
        {
            // Each edge is raised to the value only when the value is larger, so with a value of 3
            // an edge of 5 stays 5 and an edge of 1 becomes 3.
            if (IsUpdateValue(Left, value, isExcludeZero))
                Left = value;
            if (IsUpdateValue(Right, value, isExcludeZero))
                Right = value;
            if (IsUpdateValue(Top, value, isExcludeZero))
                Top = value;
            if (IsUpdateValue(Bottom, value, isExcludeZero))
                Bottom = value;
        }

        /// <summary>
        /// 値の大小比較とisExcludeZeroによる値が0の比較可否(値が0の場合は比較した値が使用したい値?)
        /// </summary>
        /// <param name="checkValue">チェック対象値</param>
        /// <param name="value">値</param>
        /// <param name="isExcludeZero">値が0は更新前の値が0以下は除外するか?</param>
        /// <returns></returns>
        private bool IsUpdateValue(decimal checkValue, decimal value, bool isExcludeZero)
        {
            // With isExcludeZero true, an edge at 0 or below is never raised: Left 0 with a value
            // of 3 stays 0, while with false it becomes 3.
            return (!isExcludeZero || checkValue > (decimal)0) && value > checkValue;
        }

        /// <summary>
        /// ステージに衝突するか確認し、更新する。
        /// </summary>
        /// <param name="list"></param>
        public void CheckObstacle(IEnumerable<Schema.Obstacle> list)
        {
            // An empty list changes nothing. Each colliding obstacle lifts every edge to the
            // larger of the edge and the obstacle's edge, so each edge ends at the maximum over
            // the colliding obstacles and its starting value.
            foreach (Schema.Obstacle obstacle in list)
            {
                if (IsCollision(obstacle))
                {
                    if (obstacle.Left > this.Left)
                        this.Left = obstacle.Left;
                    if (obstacle.Right > this.Right)
                        this.Right = obstacle.Right;
                    if (obstacle.Top > this.Top)
                        this.Top = obstacle.Top;
                    if (obstacle.Bottom > this.Bottom)
                        this.Bottom = obstacle.Bottom;
                }
            }
        }

        /// <summary>
        /// レンズ移動Z高さが障害物検知Z位置よりも高い 
        /// レーザーで障害物がないか検知する場合
        /// </summary>
        /// <param name="target">判定するステージ</param>
        /// <returns>判定する必要があるか</returns>
        private bool IsCollision(Schema.Obstacle target)
        {
            // Any obstacle counts when its Z is below LensObservationZLimit, and a StageObstacle
            // also counts when its Z is below ObservationZLimit. A Z equal to a limit does not
            // count.
            return target.Z < this.LensObservationZLimit || 
                (target is Schema.StageObstacle && target.Z < this.ObservationZLimit);
        }
        /// <summary>
        /// 指定した値がすべての値より小さいか
        /// </summary>
        /// <param name="checkValue"></param>
        /// <returns></returns>
        public bool IsAllBelowValue(decimal checkValue)
        { return (this.Left < checkValue && this.Right < checkValue && this.Top < checkValue && this.Bottom < checkValue); }

        #region ICloneable メンバ

        public object Clone()
        {
            // All six fields are decimals, so the copy is fully independent.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
