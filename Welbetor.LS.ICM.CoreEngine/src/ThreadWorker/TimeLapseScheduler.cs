/*
 * Declares an empty scheduler class whose constructor does nothing.
 */
namespace Welbetor.LS.ICM.CoreEngine.ThreadWorker
{
    public class TimeLapseScheduler
    {
        public TimeLapseScheduler()
        {
            
        }
    }
}
