namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// Creates an empty manager; each program adds its own options to ArgumentInfoList.
    /// </summary>
    public static class ArgumentsManagerCreator<T> where T : ArgumentModel, new()
    {
        public static ArgumentsManager<T> Create()
        {
            return new ArgumentsManager<T>();
        }
    }
}
