namespace Alsaren.Models.Base
{
    /// <summary>
    /// A named state of a module; states are shared instances, so two states are the same when
    /// they are the same object. <see cref="Value"/> orders them.
    /// </summary>
    public class BaseState
    {
        /// <summary>Makes a state.</summary>
        public BaseState(string name, int value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>The state's name.</summary>
        public string Name { get; private set; }

        /// <summary>The state's rank.</summary>
        public int Value { get; private set; }

        /// <summary>The name.</summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
