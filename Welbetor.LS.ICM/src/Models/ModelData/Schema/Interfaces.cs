/*
 * Contracts for instrument settings objects: light sources, camera gain parameters, well plate
 * geometry and analysis target nodes. Light sources and gain parameters clone themselves, and
 * light sources also compare by equality, serialize to XElement and convert to a
 * LightSourceParameter for the camera layer.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.ImageLib.ICaptureDevice.CameraParameter;
using Welbetor.LS.ICM.Models.ModelData.Schema;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
	#region Light source
	/// <summary>
	/// Being IEquatable&lt;ILightSource&gt;, default equality comparers in collections call its
	/// Equals(ILightSource).
	/// </summary>
	public interface ILightSource : ICloneable, IEquatable<ILightSource>
	{
		int									LightSourceIndex	{ get;set;}
		string								Name				{ get;}
		Models.ModelData.Primitive.NumericSettingItemBase<decimal>					Power				{ get;}
		Shutter								Shutter				{ get;}
		XElement							GetElement();
		LightSourceParameter				ToLightSourceParameter();
		
	}
	#endregion Light source

	#region Gain
	public interface IGainParameter : ICloneable
	{
		/// <summary>
		/// Gain is untyped, and Type says which gain kind it holds; Index, Text and Value are
		/// settable beside it.
		/// </summary>
		object											Gain		{get;}
		ImageLib.ICaptureDevice.CameraParameter.ECameraGainType	Type		{get;}
		string											Unit		{get;}
		string											Caption		{get;}
		int?											Index		{get;set;}
		string											Text		{get;set;}
		int												Value		{get;set;}
		string											ToString();
	}
	#endregion Gain

	#region Well Handleing
	public interface IWellHandling
	{
		int							WellCount				{ get;}
		int							RowCount				{ get;set;}
		int							ColumnCount				{ get;set;}
		/// <summary>
		/// Pitches, margins, margin offsets and well bottom sizes are all decimal millimetres.
		/// </summary>
		decimal						ColumnPitch_mm			{ get;set;}
		decimal						RowPitch_mm				{ get;set;}
		decimal						LeftMargin_mm			{ get;set;}
		decimal						LeftMarginOffset_mm		{ get;set;}
		decimal						TopMargin_mm			{ get;set;}
		decimal						TopMarginOffset_mm		{ get;set;}
		decimal						WellBottomWidth_mm		{ get;set;}
		decimal						WellBottomHeight_mm		{ get;set;}
		ShapeType					WellShape				{ get;set;}
	}
	#endregion Well Handleing

	#region Target Node
	public interface ITargetNode : ICloneable
	{
		string						Name					{ get;}
		string						Caption					{ get;set;}
		string						TrgetNode				{ get;set;}
		/// <summary>
		/// Relationship has no setter, unlike Caption and TrgetNode, so the one-to-one or
		/// one-to-many kind is fixed by the implementation.
		/// </summary>
		RelationshipType			Relationship			{ get;}
	}
	#endregion Target Node
}
