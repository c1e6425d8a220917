/*
 * Guide wall contract: a cloneable object that serializes itself to an XElement.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Models.ModelData.Primitive;
using Welbetor.LS.ICM.Models.ModelData.Schema.R104;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	public interface IGuideWall : ICloneable
	{
		XElement	GetElement();
	}
}
