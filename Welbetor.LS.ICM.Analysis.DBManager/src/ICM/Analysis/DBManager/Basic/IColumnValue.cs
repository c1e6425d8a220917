using System;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// SQL 수행을 할 때 컬럼값에 대한 정보를 가지고 있는 Interface
    /// </summary>
    internal interface IColumnValue : ICloneable
    {
        /// <summary>
        /// 컬럼명
        /// </summary>
        string Column { get ; set ;}

        /// <summary>
        /// 식 여부
        /// <para>만약 식일 경우 성능을 위해 확인하지 않음.</para>
        /// </summary>
        bool IsExpression { get; }

        /// <summary>
        /// 타입
        /// </summary>
        Type Type { get; set; }
        
        /// <summary>
        /// 값
        /// </summary>
        object Value { get; set; }
    }
}
