/*
 * Names the network step in progress: none, creating, joining or finding a session.
 */
namespace Core.Types
{
    public enum NetworkActionState
    {
        Idle,
        Create,
        Join,
        Find
    }
}
