/*
 * Stand-in for Amib.Threading's SmartThreadPool, an outside thread-pool library. The engine only
 * declares static slots of this type for a host to fill; nothing calls a member, so it has none.
 */
namespace Amib.Threading
{
    public class SmartThreadPool
    {
    }
}
