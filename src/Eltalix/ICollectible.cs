/*
 * Lets an object report, as a boolean, whether it is complete.
 */
namespace Eltalix
{
    public interface ICollectible
    {
        bool GetCompletionStatus();
    }
}
