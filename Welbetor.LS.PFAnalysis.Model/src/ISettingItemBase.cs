/*
 * Contract for a setting item. It holds an ItemAttr, lists parameter triples (attribute, value,
 * string converter) for an IValueData, and formats a value.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    using System;
    using System.Collections.Generic;

    public interface ISettingItemBase
    {
        ItemAttr Attribute { get; set; }
        List<Tuple<ItemAttr, object, Func<object, string>>> GetParameterList(IValueData data);
        string ToString(object val);
    }
}
