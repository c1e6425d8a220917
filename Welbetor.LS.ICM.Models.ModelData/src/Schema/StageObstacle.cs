/*
 * An Obstacle subtype that differs only in its XML element name, StageObstacle. It writes and
 * reads the same five attributes through the inherited virtual methods.
 */
using System;
using System.Xml.Linq;
using Welbetor.LS.ICM.Util;

namespace Welbetor.LS.ICM.Models.ModelData.Schema
{
    /// <summary>
    /// ステージ上の障害物
    /// </summary>
    [Serializable()]
    public class StageObstacle : Obstacle
    {
        /// <summary>XMLエレメント名</summary>
        public new const string Element_Name = "StageObstacle";

        /// <summary>
        /// XMLエレメントからModelData.Schema.StageObstacleインスタンスを生成する
        /// </summary>
        /// <param name="element">XMLエレメント</param>
        /// <returns></returns>
        public new static StageObstacle GetInstance(XElement element)
        {
            // This hides the base static method. Calling Obstacle.GetInstance instead creates a
            // plain Obstacle even for a StageObstacle element.
            var instance = new StageObstacle();
            instance.SetValuesFromXElement(element, ICMSchemaUtil.NS);
            return instance;
        }

        /// <summary>
        /// ModelData.Schema.StageObstacleインスタンスからXMLエレメントを生成する
        /// </summary>
        /// <returns></returns>
        public override XElement GetElement()
        {
            var ns = ICMSchemaUtil.NS;
            var element = new XElement(ns + Element_Name);
            // Attribute writing is inherited from Obstacle.SetValuesToXElement. Only the element
            // name differs.
            SetValuesToXElement(element, ns);
            return element;
        }

        /// <summary>
        /// インスタンスのディープコピーを生成する
        /// </summary>
        /// <returns></returns>
        public override object Clone()
        {
            // There are no extra fields, so the memberwise copy is a full copy, as it is in
            // Obstacle.
            return (StageObstacle)MemberwiseClone();
        }
    }
}
