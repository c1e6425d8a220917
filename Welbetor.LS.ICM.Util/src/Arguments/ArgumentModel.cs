using System;
using System.Collections.Generic;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Base of the command-line models; ExceptionList collects every problem so all of them can be
    /// reported together instead of stopping at the first.
    /// </summary>
    public class ArgumentModel
    {
        private List<Exception> exceptionList = new List<Exception>();
        public List<Exception> ExceptionList
        {
            get { return this.exceptionList; }
            set { this.exceptionList = value; }
        }
    }
}
