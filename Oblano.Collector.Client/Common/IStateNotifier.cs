/*
 * Lets a controller report a loading status message during Init.
 */
namespace Oblano.Collector.Client.Common
{
    internal interface IStateNotifier
    {
        void UpdateStatus(string status);
    }
}
