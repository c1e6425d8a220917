using System;
using System.Linq;
using System.Text;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// Column Value Data Class For Select Column
    /// </summary>
    internal class SelectColumnValue : IColumnValue, ICloneable
    {

        #region 変数
        /// <summary>
        /// Target Column Name
        /// </summary>
        private string column;
        /// <summary>
        /// Column Value
        /// </summary>
        private object value;
        /// <summary>
        /// Column Type
        /// </summary>
        private Type type;

        /// <summary>
        /// 式を表す場合はTRUE
        /// </summary>
        private bool isExpression;

        /// <summary>
        /// SQL condition statement
        /// </summary>
        private ConditionEnum condition;


        #endregion

        #region Constructor

        /// <summary>
        /// Create new SelectCommand For ColumnValue
        /// </summary>
        /// <param name="column">TargetColumnName</param>
        /// <param name="value">Condition Value</param>
        /// <param name="type">Condition Value Type</param>
        /// <param name="condition">Condition Expression</param>
        public SelectColumnValue(string column, object value, Type type, ConditionEnum condition)
        {
            this.column = column;
            this.type = type;
            this.value = value;
            // Only this form and the other three-argument form take an explicit comparison; the
            // rest default to ConditionEnum.Equal. No constructor sets isExpression, so it starts
            // false.
            this.Condition = condition;
        }
        /// <summary>
        /// Create new SelectCommand For ColumnValue
        /// </summary>
        /// <param name="column">TargetColumnName</param>
        /// <param name="value">Condition Value</param>
        /// <param name="type">Condition Value Type</param>
        public SelectColumnValue(string column, object value, Type type)
        {
            this.column = column;
            this.type = type;
            this.value = value;
            this.Condition = ConditionEnum.Equal;
        }
        /// <summary>
        ///  Create new SelectCommand For ColumnValue
        /// </summary>
        /// <param name="column">TargetColumnName</param>
        /// <param name="type">Condition Value Type</param>
        /// <param name="condition">Condition Expression</param>
        public SelectColumnValue(string column, Type type, ConditionEnum condition)
        {
            this.column = column;
            this.type = type;
            // Value starts null; set it through Value afterwards.
            this.value = null;
            this.Condition = condition;
        }
        /// <summary>
        /// Create new SelectCommand For ColumnValue
        /// </summary>
        /// <param name="column">TargetColumnName</param>
        /// <param name="type">Condition Value Type</param>
        internal SelectColumnValue(string column, Type type)
        {
            // Unlike the other constructors this one is internal, so only this assembly can create
            // a value-less Equal condition.
            this.column = column;
            this.type = type;
            this.value = null;
            this.Condition = ConditionEnum.Equal;
        }
        #endregion


        #region Property

        /// <summary>
        /// Target Column Name
        /// </summary>
        public string Column
        {
            get
            {
                return column;
            }

            set
            {
                column = value;
            }
        }

        /// <summary>
        /// Column Value
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }

        /// <summary>
        /// Column Type
        /// </summary>
        public Type Type
        {
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        /// <summary>
        /// 式を表す場合はTRUE
        /// </summary>
        public bool IsExpression
        {
            get
            {
                return isExpression;
            }

            set
            {
                isExpression = value;
            }
        }

        /// <summary>
        /// SQL condition statement
        /// </summary>
        public ConditionEnum Condition
        {
            get
            {
                return condition;
            }

            set
            {
                condition = value;
            }
        }


        #endregion
        /// <summary>
        /// Condition Expression
        /// </summary>
        [Serializable]
        public enum ConditionEnum
        {
            /// <summary>
            /// Equal
            /// </summary>
            Equal = 0,
            /// <summary>
            /// Over
            /// </summary>
            Over = 1,
            /// <summary>
            /// OverOrEqual
            /// </summary>
            OverOrEqual = 2,
            /// <summary>
            /// Less
            /// </summary>
            Less = 3,
            /// <summary>
            /// LessOrEqual
            /// </summary>
            LessOrEqual = 4,

            /// <summary>
            /// Like
            /// </summary>
            Like = 5,
            /// <summary>
            /// StartWith
            /// </summary>
            StartWith = 6,
            /// <summary>
            /// EndWith
            /// </summary>
            EndWith = 7,


            /// <summary>
            /// NotEqual
            /// </summary>
            NotEqual = 9,
            /// <summary>
            /// IN
            /// </summary>
            IN = 10,
                
            
        }

        /// <summary>
        /// クローンを作成する
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // SelectColumnValue is a class, so holders of the same instance see each other's
            // changes; Clone gives an independent copy. Column, type, condition and expression
            // flag are kept, and Value is cloned only when it implements ICloneable. An array
            // Value becomes a new array with the same elements, so replacing an element in the
            // copy leaves the original intact.
            return new SelectColumnValue(this.Column, this.Type, this.Condition)
            {
                IsExpression = this.IsExpression,
                Value = this.Value is ICloneable ? ((ICloneable)this.Value).Clone() : this.Value
            };

        }

        /// <summary>
        /// The class and its properties are public, so all five appear, e.g. "Column=Area, Value=3,
        /// Type=System.Int32, IsExpression=False, Condition=Over, " followed by the full type name.
        /// Reflection does not guarantee the property order.
        /// </summary>
        public override string ToString()
        {
            Type type = this.GetType();
            System.Reflection.PropertyInfo[] info = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            StringBuilder builder = new StringBuilder();
            foreach (var i in info)
            {
                if (i.CanRead)
                {
                    builder.Append(i.Name + "=" + i.GetValue(this)?.ToString() + ", ");

                }
            }
            builder.Append(type.FullName);
            return builder.ToString();
        }
    }
}
