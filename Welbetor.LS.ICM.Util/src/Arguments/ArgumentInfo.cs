using System;

namespace Welbetor.LS.ICM.Util
{
    /// <summary>
    /// An option name, how many values must follow it, and the setter that applies it to the model.
    /// </summary>
    public class ArgumentInfo<T> where T : ArgumentModel
    {
        public string Name { get; private set; }
        public int ParameterCount { get; private set; }
        public Action<T, ArgumentValue<T>> Setter { get; private set; }

        public ArgumentInfo(string name, int count, Action<T, ArgumentValue<T>> setter)
        {
            this.Name = name;
            this.ParameterCount = count;
            this.Setter = setter;
        }
    }
}
