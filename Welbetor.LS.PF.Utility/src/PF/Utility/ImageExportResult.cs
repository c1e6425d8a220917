using System;
using System.Xml.Serialization;




namespace Welbetor.LS.PF.Utility
{
	public class ImageExportResult
	{

        /// <summary>
        /// 出力結果
        /// </summary>
		private bool result=false;
        /// <summary>
        /// 出力結果
        /// </summary>
		public bool Result
		{
			// This stays false until the caller sets it, so a result that was never filled in
			// reads as a failure.
			get{return this.result;}
			set{this.result=value;}
		}
        /// <summary>
        /// 例外情報
        /// </summary>
		private Exception exception=null;
        /// <summary>
        /// 例外情報
        /// </summary>
		public Exception Exception
		{
			// This is null unless a failure was recorded.
			get{return this.exception;}
			set{this.exception=value;}
		}
	}


}
