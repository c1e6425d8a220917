/*
 * Holds string constants for schema references: a response schema file name, the XML Schema
 * instance namespace and its attribute name.
 */
using System;
using System.ServiceModel;

namespace Welbetor.LS.ICM.IRobotService.ResponseType
{
    /// <summary>
    /// Definition of namespace etc
    /// </summary>
    static class NameSpaceDef
    {
        public const String ResponseTypeSchemaFileName = "ResponseType_1.2.xsd";
        public const String XMLSchemaInstanceNS = "http://www.w3.org/2001/XMLSchema-instance"; 
        /// <summary>
        /// The standard xsi attribute naming a schema for unqualified elements.
        /// </summary>
        public const String noNamespaceSchemaLocationDef = "noNamespaceSchemaLocation"; 
    }
}
