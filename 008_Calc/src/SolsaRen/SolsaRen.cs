/*
 * Declares the hosts the tool can run under and a statement's place in a group, with start, other
 * and end fixed at 0, 1 and 2.
 */
namespace SolsaRen
{
    public enum CRHostType
    {
        CrazyRobot,
        CrazyRobotServer,
        CrazyRobotConsole,
        TelteRiaWCFService,
        Html,
        CR_Shell
    }
    /// <summary>
    /// 插件类型
    /// </summary>
    public enum XCRPluginType
    {
        Code,
        Compilator,
        VM,
        BGenerators
    }
    public enum SyntaxGroupPostionTagType
    {
        /// <summary>
        /// 为每个分组的开始标记
        /// </summary>
        StartSyntax = 0,
        /// <summary>
        /// 其他语法类型（不是开始，也不是结束语法类型）
        /// </summary>
        OtherSyntax = 1,
        /// <summary>
        /// 为每个分组的结束标记
        /// </summary>
        EndSyntax = 2
    }
}
