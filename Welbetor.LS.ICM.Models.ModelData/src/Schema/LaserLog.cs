/*
 * Holds the emission log of one light source: total emission time, a timestamp, index, name,
 * mounted flag and reset history. It converts this log to and from XML in the ICMSchemaUtil.NS
 * namespace. GetInstance reads an element, optionally including its ResetHistory child, while
 * GetElement writes the full form and GetElementForResetHistory writes it without that child. Logs
 * are identified by LightSourceIndex alone, and GenDefault creates a zeroed, mounted log stamped
 * with the current time.
 */
using System;
using System.Xml.Linq;

using Welbetor.LS.ICM.Util;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	/// <summary>
	/// レーザーの情報
	/// </summary>
	[System.Serializable]
	public class LaserLog : System.IEquatable<LaserLog>, System.ICloneable
	{

		/// <summary>
		/// This is the local name of the element that both GetElement and GetElementForResetHistory
		/// create.
		/// </summary>
		public const string Element_Name = "LaserLog";

		#region メンバ変数
		/// <summary>
		/// 総点灯時間
		/// </summary>
		private long totalEmissionTime = 0;

		/// <summary>
		/// 時間
		/// </summary>
		private DateTime? time;

		/// <summary>
		/// 光源インデックス
		/// </summary>
		private int lightSourceIndex = 0;

		/// <summary>
		/// レーザーの名前
		/// </summary>
		private string name;

		/// <summary>
		/// 製品の有無
		/// </summary>
		private bool isMounted = false;

		/// <summary>
		/// リセットヒストリ
		/// </summary>
		private ResetHistory resetHistory;
		#endregion

		#region プロパティ
		/// <summary>
		/// 総点灯時間
		/// </summary>
		public long TotalEmissionTime
		{
			get { return this.totalEmissionTime; }
			set { this.totalEmissionTime = value; }
		}

		/// <summary>
		/// 時間
		/// </summary>
		public DateTime? Time
		{
			get { return this.time; }
			set { this.time = value; }
		}

		/// <summary>
		/// 光源インデックス
		/// </summary>
		public int LightSourceIndex
		{
			get { return this.lightSourceIndex; }
			set { this.lightSourceIndex = value; }
		}

		/// <summary>
		/// レーザーの名前
		/// </summary>
		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		/// <summary>
		/// 製品の有無
		/// </summary>
		public bool IsMounted
		{
			get { return this.isMounted; }
			set { this.isMounted = value; }
		}

		/// <summary>
		/// リセットヒストリ
		/// </summary>
		public ResetHistory ResetHistory
		{
			get { return this.resetHistory; }
			set { this.resetHistory = value; }
		}
		#endregion



		/// <summary>
		/// LaserLog のインスタンスを取得
		/// </summary>
		/// <param name="element">XElement</param>
		/// <returns>LaserLog</returns>
		public static LaserLog GetInstance(XElement element, bool isResetHistory = true)
		{
			// XMLNamespaces取得
			XNamespace ns = ICMSchemaUtil.NS;

			// LaserLog取得
			LaserLog l = new LaserLog();
			// isResetHistory is passed straight through. When it is false, the returned log has a
			// null ResetHistory even if the element contains one.
			l.SetValuesFromXElement(element, ns, isResetHistory);

			return l;
		}
		
		/// <summary>
		/// LaserLog のXElementを取得
		/// </summary>
		/// <returns>XElement LaserLog</returns>
		public XElement GetElement()
		{
			//XMLNamespaces取得
			XNamespace ns = ICMSchemaUtil.NS;

			//要素生成
			XElement elmLaserLog = new XElement(ns + LaserLog.Element_Name);

			//属性設定
			elmLaserLog.SetAttributeValue(ns + "TotalEmissionTime", this.TotalEmissionTime);

			// Time is written only when it is set. SetValuesFromXElement leaves Time null when the
			// attribute is absent, so a null Time survives a round trip.
			if (this.Time != null)
				elmLaserLog.SetAttributeValue(ns + "Time", this.Time);

			elmLaserLog.SetAttributeValue(ns + "LightSourceIndex", this.LightSourceIndex);
			// A null Name produces no Name attribute. The other attributes are always written.
			elmLaserLog.SetAttributeValue(ns + "Name", this.Name);
			elmLaserLog.SetAttributeValue(ns + "IsMounted", this.IsMounted);

			//子要素設定
			if (this.ResetHistory != null)
				elmLaserLog.Add(this.ResetHistory.GetElement());

			return elmLaserLog;
		}
		
		/// <summary>
		/// ResetHistory情報の設定保存用にLaserLog のXElementを取得(ResetHistory取得無）
		/// </summary>
		/// <returns>XElement LaserLog</returns>
		public XElement GetElementForResetHistory()
		{
			//XMLNamespaces取得
			XNamespace ns = ICMSchemaUtil.NS;

			//要素生成
			XElement elmLaserLog = new XElement(ns + LaserLog.Element_Name);

			//属性設定
			elmLaserLog.SetAttributeValue(ns + "TotalEmissionTime", this.TotalEmissionTime);

			// This matches GetElement except that the ResetHistory child is never added. Read it
			// back with isResetHistory set to false so that the missing child is not looked up.
			if (this.Time != null)
				elmLaserLog.SetAttributeValue(ns + "Time", this.Time);

			elmLaserLog.SetAttributeValue(ns + "LightSourceIndex", this.LightSourceIndex);
			elmLaserLog.SetAttributeValue(ns + "Name", this.Name);
			elmLaserLog.SetAttributeValue(ns + "IsMounted", this.IsMounted);

			return elmLaserLog;
		}

		/// <summary>
		/// XElementから値をセットする
		/// </summary>
		/// <param name="element">LaserLog要素</param>
		/// <param name="ns">名前空間</param>
		private void SetValuesFromXElement(XElement element, XNamespace ns, bool isResetHistory = true)
		{
			// Casting a missing attribute to long, int or bool throws, so TotalEmissionTime,
			// LightSourceIndex and IsMounted are required. Time and Name are optional.
			this.TotalEmissionTime = (long)element.Attribute(ns + "TotalEmissionTime");
			XAttribute attTime = element.Attribute(ns + "Time");
			if (attTime != null)
				this.Time = (DateTime)attTime;
			this.LightSourceIndex = (int)element.Attribute(ns + "LightSourceIndex");
			this.Name = (string)element.Attribute(ns + "Name");
			this.IsMounted = (bool)element.Attribute(ns + "IsMounted");

			// When this is false, ResetHistory keeps its null default.
			if (isResetHistory)
			{
				this.ResetHistory = ResetHistory.GetInstance(element.Element(ns + "ResetHistory"));
			}

		}

		#region IEquatable<LaserLog> メンバ

		public override int GetHashCode()
		{
			// Identity rests on LightSourceIndex only. For example, GenDefault(1, "a") and
			// GenDefault(1, "b") hash the same and compare equal despite their different names and
			// times.
			return this.LightSourceIndex.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			return ((obj is LaserLog) && this.Equals(obj as LaserLog));
		}

		public bool Equals(LaserLog other)
		{
			return this.LightSourceIndex == other.LightSourceIndex;
		}

		#endregion

		#region IClonable メンバ
		/// <summary>
		/// System.ObjectのMemberwiseClone()メソッドを呼び出す
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// This copy is shallow. The clone and the original share the same ResetHistory object,
			// unlike Laser.Clone, which clones its nested objects.
			LaserLog l = (LaserLog)this.MemberwiseClone();


			return l;
		}
		#endregion

		/// <summary>
		/// ロガー情報を生成
		/// </summary>
		/// <param name="index">光源インデックス</param>
		/// <param name="name">レーザ名</param>
		/// <returns></returns>
		public static LaserLog GenDefault(int index, string name)
		{
			// Time is the local current time, and ResetHistory is a newly constructed object, so
			// GetElement writes a ResetHistory child for a newly created log.
			LaserLog p = new LaserLog()
			{
				TotalEmissionTime = 0,
				Time = DateTime.Now,
				LightSourceIndex = index,
				Name = name,
				IsMounted = true,
				ResetHistory = new ResetHistory()
			};

			return p;
		}
	}
}
