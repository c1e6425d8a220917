/*
 * Abstract base for sample containers handled by the handling machine, with Microplate and
 * PCRPlate registered as XmlInclude types. GetInstance picks the concrete class from the XML
 * element's local name and fills it. Load reads a file, optionally runs the instance's version
 * update, and records the path it came from. Hashing uses ID_Number, while Equals defers to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Welbetor.LS.ICM.Util;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	[Serializable()]
	[XmlInclude(typeof(Microplate))]
	[XmlInclude(typeof(PCRPlate))]
	public abstract class HandlingSampleContainer : SampleContainer, IEquatable<HandlingSampleContainer>
	{
		[XmlIgnore]
		public abstract EHandlingSampleContainerType HandlingContainerType { get; }

		/// <summary>
		/// ウェルの底から上部表面までの深さ
		/// </summary>
		public decimal WellDepth { get; set; }

		/// <summary>
		/// Returns the runtime class name, for example "Microplate" for a Microplate instance.
		/// </summary>
		public override string ContainerTypeName
		{
			get { return this.GetType().Name; }
		}

		/// <summary>
		/// A null ID_Number throws here. Instances with the same ID_Number hash alike even if other
		/// fields differ.
		/// </summary>
		public override int GetHashCode()
		{
			return this.ID_Number.GetHashCode();
		}

		public virtual bool Equals(HandlingSampleContainer other)
		{
			return base.Equals(other);
		}

		/// <summary>
		/// XMLファイルからModelData.Schema.HandlingSampleContainerインスタンスを生成する
		/// </summary>
		/// <param name="path">ファイルパス</param>
		/// <returns></returns>
		public static HandlingSampleContainer Load(string path)
		{
			// The single-argument overload always runs the version updater.
			return Load(path, true);
		}

		public static HandlingSampleContainer Load(string path, bool runUpdator)
		{
			var result = GetInstance(ICMSchemaUtil.Load(path));
			// The version update runs before ReadPath is assigned, and is skipped when GetInstance
			// returned null.
			if (runUpdator && result != null) UpdateVersionLoadFile(result);
			if (result != null)
			{
				result.ReadPath = path;
			}
			return result;
		}

		private static void UpdateVersionLoadFile(HandlingSampleContainer item)
		{
			item.UpdateVersionLoadFile();
		}

		/// <summary>
		/// XMLエレメントからModelData.Schema.HandlingSampleContainerインスタンスを生成する
		/// </summary>
		/// <param name="element">XMLエレメント</param>
		/// <returns></returns>
		public static HandlingSampleContainer GetInstance(XElement element)
		{
			HandlingSampleContainer instance = null;
			try
			{
				// The type name is this namespace plus the element's local name, for example
				// "Welbetor.LS.ICM.Models.ModelData.Schema.Microplate". A name that is not
				// assembly-qualified is resolved only in the calling assembly and mscorlib. An
				// unknown name makes Type.GetType return null, and CreateInstance then throws.
				instance = (HandlingSampleContainer)Activator.CreateInstance(Type.GetType(typeof(HandlingSampleContainer).Namespace + "." + element.Name.LocalName));
				instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
			}
			catch (System.Exception ex)
			{
				// Any failure ends here and yields null with a trace message. This covers an
				// unknown type, a type that is not a HandlingSampleContainer, and an error inside
				// SetValuesFromXElement.
				Trace.WriteLine("HandlingSampleContainer load error:" + ex.Message);
				instance = null;
			}
			return instance;
		}

		/// <summary>
		/// After MemberwiseClone the clone shares the original's LegacyHashList. This gives it its
		/// own list holding the same strings, so adding to or removing from either list leaves the
		/// other unchanged. A null list stays null.
		/// </summary>
		protected void SetValuesFromCloneObject(HandlingSampleContainer clone)
		{
			if (this.LegacyHashList != null)
			{
				clone.LegacyHashList = new List<string>();
				foreach (var item in this.LegacyHashList)
				{
					clone.LegacyHashList.Add(item);
				}
			}
		}

	}
}
