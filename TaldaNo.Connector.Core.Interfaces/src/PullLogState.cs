/*
 * Three log-pull states; InProgress is 0, so an unset value reads as in progress.
 */
namespace TaldaNo.Connector.Core.Interfaces
{
    public enum PullLogState
    {
        InProgress = 0,
        Complete = 1,
        Canceled = 2
    }
}
