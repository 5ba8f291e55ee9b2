/*
 * Behaves as List<T>, adding only a parameterless constructor.
 */
using System.Collections.Generic;

namespace BasicData
{
    public class BDCollection<T> : List<T>
    {
        public BDCollection()
            : base()
        {
        }
    }
}
