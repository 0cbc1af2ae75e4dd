/*
 * Describes one rule for mapping script syntax-tree nodes into a flow, and renders that rule as
 * one line of text. ToString picks a prefix from FlowType and appends the input offset in
 * brackets. It then lists the required nodes after a colon and puts the output node and its offset
 * after an arrow. Any excluded nodes come last, after ';!:'.
 */
using System.Collections.Generic;


namespace SolsaRen
{
    public class FlowSyntax
    {
        // 映射句子，需要的语法树结点名称
        // 有多个同名结点时，使用/name[号数]的方式定位
        public IList<string> RequireSyntax;
        public IList<string> NotRequireSyntax;
        // 映射句子，需要插入的语法树结点名称
        public string OutputSyntaxName;
        // 需要插入的偏移量
        public int OutputSyntaxOffset;
        // 流映射方法, 0:ExecCR 1:Normal 2:InitShared
        public int FlowType;
        // 映射源黑盒
        public string InputSyntaxName;
        // 流映射输出位置的偏离值
        // 其中0的坐标是被输出的结点(同OutputSyntaxName)
        public int InputSyntaxOffset;
        public override string ToString()
        {
            string result = "";
            // A FlowType outside 0–2 leaves the prefix empty. Example: type 0, input "A", input
            // offset 2, required x and y, output "B", output offset 0 and no excluded nodes gives
            // "A/execute_CR[2]: x, y->B".
            switch (FlowType)
            {
                case 0:
                    result = InputSyntaxName + "/execute_CR";
                    break;
                case 1:
                    result = "Normal";
                    break;
                case 2:
                    result = InputSyntaxName + "/make_shared_context";
                    break;
                default:
                    break;
            }
            if (InputSyntaxOffset != 0)
            {
                result = result + "[" + InputSyntaxOffset.ToString() + "]";
            }
            result = result + ":";
            if (RequireSyntax != null)
            {
                foreach (var item in RequireSyntax)
                {
                    result = result + " " + item + ",";
                }
            }
            // This removes the comma after the last required node; with no required nodes the text
            // ends at the colon, which TrimEnd leaves alone.
            result = result.TrimEnd(',');
            result = result + "->";
            result = result + OutputSyntaxName;
            if (OutputSyntaxOffset != 0)
            {
                result = result + "[" + OutputSyntaxOffset.ToString() + "]";
            }
            if (NotRequireSyntax != null && NotRequireSyntax.Count > 0)
            {
                result = result + ";!:";
                foreach (var item in NotRequireSyntax)
                {
                    result = result + " " + item + ",";
                }
                result = result.TrimEnd(',');
            }
            return result;
        }
    }
}
