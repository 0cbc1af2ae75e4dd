/*
 * Settings the modules share for their web requests.
 */
namespace CrazyRobotTools
{
    public class CRSetting
    {
        /// <summary>
        /// The user agent that Internet Explorer 11 sends on Windows 10, used where a module asks for a
        /// browser's agent and gives none of its own.
        /// </summary>
        public static string GetIEUserAgent()
        {
            return "Mozilla/5.0 (Windows NT 10.0; WOW64; Trident/7.0; rv:11.0) like Gecko";
        }
    }
}
