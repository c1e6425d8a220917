/*
 * A named list whose values can be looked up either by position or by name.
 */
namespace Welbetor.LS.PFAnalysis.Model
{
    public interface IKeyDataList
    {
        string KeyName { get; set; }
        IValueData GetParameter(int index);
        IValueData GetParameter(string name);
    }
}
