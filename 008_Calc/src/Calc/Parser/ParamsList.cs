/*
 * Holds the input, output and object parameter lists of a parsed call and copies them together.
 */
using System.Collections;

namespace Calc.Parser
{
    public class ParamsList
    {
        public ArrayList InParamsList;

        public ArrayList OutParamsList;

        public ArrayList ObjParamsList;

        /// <summary>
        /// The clones are shallow: the copy gets new lists, but both copies share the same
        /// elements. All three lists must be non-null first.
        /// </summary>
        public ParamsList Clone()
        {
            ArrayList inList = (ArrayList)this.InParamsList.Clone();
            ArrayList outList = (ArrayList)this.OutParamsList.Clone();
            ArrayList objList = (ArrayList)this.ObjParamsList.Clone();

            ParamsList result = new ParamsList 
            { 
                InParamsList = inList,
                OutParamsList = outList,
                ObjParamsList = objList
            };

            return result;
        }

    }
}
