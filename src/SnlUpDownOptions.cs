namespace Intel.DAL.Common.IState.Snl
{
    /// <summary>
    /// Container for optional upwards iteration of IStateNav.
    /// </summary>
    [System.Serializable()]
    public class SnlUpOptions : Snl.ISnlUpOptions
    {
        internal bool limit;    // is a limit set on the number of levels up to iterate?
        internal int levels;    // number of levels up to iterate
        internal int start;     // is the first node iterated the 0th parent or the 1st parent?

        /// <summary>
        /// Property that represents whether or not a limit is set on the number of levels up to iterate.
        /// </summary>
        public bool Limit { get { return limit; } }
        /// <summary>
        /// Property that represents the number of levels up to iterate.
        /// </summary>
        public int Levels { get { return levels; } }
        /// <summary>
        /// Property that represents whether or not the 0th parent or the 1st parent is the first node iterated.
        /// If 0, then 0th parent is first node. If 1, then 1st parent is the first node.
        /// </summary>
        public int Start { get { return start; } }

        /// <summary>
        /// Constructor sets default values: no limit on the number of levels up, number of levels = int.MaxValue, start is the 1st parent.
        /// </summary>
        public SnlUpOptions()
        {
            limit = false;
            // Levels is int.MaxValue whenever limit is false, so counting code never needs to
            // treat "no limit" specially.
            levels = System.Int32.MaxValue;
            start = 1;
        }
    }

    /// <summary>
    /// Container for optional downwards iteration of IStateNav.
    /// </summary>
    [System.Serializable()]
    public class SnlDownOptions : ISnlDownOptions
    {
        internal bool limit;        // is a limit set on the number of levels down to iterate?
        internal int levels;        // number of levels down to iterate
        internal int start;         // is the first node iterated the 0th child or the 1st child?
        internal bool shallow;      // are you using the child(props) snl function?

        /// <summary>
        /// Property that represents whether or not a limit is set on the number of levels down to iterate.
        /// </summary>
        public bool Limit { get { return limit; } }
        /// <summary>
        /// Property that represents the number of levels down to iterate.
        /// </summary>
        public int Levels { get { return levels; } }
        /// <summary>
        /// Property that represents whether or not the 0th child or the 1st child is the first node iterated.
        /// If 0, then 0th child is first node. If 1, then 1st child is the first node.
        /// </summary>
        public int Start { get { return start; } }
        /// <summary>
        /// Property that represents whether or not shallow is set.
        /// </summary>
        public bool Shallow { get { return shallow; } }

        /// <summary>
        /// Constructor sets default values:
        /// no limit on the number of levels down;
        /// number of levels = int.MaxValue;
        /// start is the 1st child;
        /// shallow is false.
        /// </summary>
        public SnlDownOptions()
        {
            limit = false;
            // As with upward walks, int.MaxValue stands for "unbounded" while limit is false.
            levels = System.Int32.MaxValue;
            start = 1;
            shallow = false;
        }
    }
}
