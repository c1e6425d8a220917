using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Analysis.DBManager.Basic
{
    /// <summary>
    /// Index Structure
    /// </summary>
    internal class IndexStructure
    {

        #region Field
        /// <summary>
        /// Index Name
        /// </summary>
        private string name;

        /// <summary>
        /// Target ColumnName
        /// </summary>
        private List<string> targetColumnName = new List<string>();
        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public IndexStructure()
        {

        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Index Name</param>
        /// <param name="column">Target Column Name</param>
        public IndexStructure(string name, string column)
        {
            // The column must be added before the name is set, because GetDefaultName builds the
            // name from the column list.
            this.targetColumnName.Add(column);
            // A null or empty name falls back to the default. The parameterless constructor skips
            // this and leaves Name null with no columns.
            this.Name = name == null || name == string.Empty ? GetDefaultName() : name;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">Index Name</param>
        /// <param name="column">Target Column Name</param>
        public IndexStructure(string name, params string[] column)
        {
            this.targetColumnName.AddRange(column);
            this.Name = name == null || name == string.Empty ? GetDefaultName() : name;
        }
        #endregion

        #region Property

        /// <summary>
        /// Index Name
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }


        /// <summary>
        /// Target ColumnName
        /// </summary>
        public List<string> TargetColumnName
        {
            get
            {
                return targetColumnName;
            }

            set
            {
                targetColumnName = value;
            }
        }

        #endregion

        #region Privare Method
        /// <summary>
        /// Called when the Index Name is null
        /// </summary>
        /// <returns>Default Name</returns>
        private string GetDefaultName()
        {
            string sender = "Index_";
            foreach(string s in this.targetColumnName)
            {
                // Column names are joined with no separator: columns "WellID" and "Field" give
                // "Index_WellIDField".
                sender += s;
            }

            return sender;
        }

        #endregion
    }
}
