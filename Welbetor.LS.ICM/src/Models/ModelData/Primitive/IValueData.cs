/*
 * Contracts for values that clone and serialize to XElement; IValueData adds a settable name, the
 * runtime type, an untyped value and a parameterless GetElement.
 */
using System;
using System.Xml.Linq;

namespace Welbetor.LS.ICM.Models.ModelData.Primitive
{
	public interface IValueObject : ICloneable
	{
		XElement		GetElement( string elementName );
	}
	public interface IValueData : IValueObject
	{
		string Name
		{
			get;
			set;
		}
		Type ValueType
		{
			get;
		}
		object ValueObj
		{
			get;
		}
		XElement GetElement();
	}
}
