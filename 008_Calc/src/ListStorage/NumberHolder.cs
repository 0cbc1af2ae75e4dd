/*
 * Holds a publicly settable list of whole numbers, null until assigned.
 */
using System.Collections.Generic;

namespace ListStorage
{
    class NumberHolder
    {
        public IList<int> Numbers;
    }
}
