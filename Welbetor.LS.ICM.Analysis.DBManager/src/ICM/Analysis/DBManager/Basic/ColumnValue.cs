/*
 * Holds one column name, a value and its type, plus a flag marking the value as an expression, as
 * a value type that implements IColumnValue. The three constructors differ only in how value and
 * type are filled: given explicitly, left null, or taken from the runtime type of the value. Clone
 * copies the fields into a new instance and duplicates the value when it supports ICloneable.
 * ToString lists the public properties through reflection.
 */
using System;
using System.Linq;
using System.Text;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// Column Value Data Class
    /// </summary>
    internal struct ColumnValue : IColumnValue, ICloneable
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

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="column">COLUMN NAME</param>
        /// <param name="value">VALUE</param>
        /// <param name="type">TYPE</param>
        public ColumnValue(string column, object value, Type type)
        {
            this.column = column;
            this.type = type;
            this.value = value;
            this.isExpression = false;
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="column">COLUMN NAME</param>
        /// <param name="type">TYPE</param>
        public ColumnValue(string column, Type type)
        {
            this.column = column;
            this.type = type;
            this.value = null;
            this.isExpression = false;
        }

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="column">COLUMN NAME</param>
        /// <param name="value">VALUE</param>
        public ColumnValue(string column, object value)
        {
            this.column = column;
            this.value = value;
            // The type comes from the value's runtime type, so passing 5 gives System.Int32. A
            // null value throws NullReferenceException here, so use the (column, type) constructor
            // when the value is null.
            this.type = value.GetType();
            this.isExpression = false;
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



        #endregion



        public object Clone()
        {
            // Builds the copy through the (column, type) constructor, then sets the flag and the
            // value. A value implementing ICloneable, such as an array, is cloned. Any other
            // value, including a boxed number or null, is carried over as is.
            return new ColumnValue(this.Column, this.Type)
            {

                IsExpression = this.isExpression,
                Value = this.Value is ICloneable ? ((ICloneable)this.Value).Clone() : this.Value
            };

        }

        public override string ToString()
        {
            Type type = this.GetType();
            // Only public instance properties are read. The result lists Column, Value, Type and
            // IsExpression as Name=value pairs, in the order reflection returns them, followed by
            // the type's full name. A null value prints as nothing after the equals sign.
            System.Reflection.PropertyInfo[] info = type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
            StringBuilder builder = new StringBuilder();
            foreach (System.Reflection.PropertyInfo i in info)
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
