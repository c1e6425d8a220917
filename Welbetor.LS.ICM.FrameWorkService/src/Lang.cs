/*
 * One entry of the definition file's language list: a ShortName key and a display Name.
 */
namespace Welbetor.LS.ICM.FrameWorkService
{
    public class Lang
    {
        public string ShortName { get; set; }
        public string Name { get; set; }
    }
}
