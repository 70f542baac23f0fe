/*
 * Abstract base whose subclasses implement a parameterless initializer and a notifier-taking one.
 */
namespace Oblano.Collector.Client.Common
{
    internal abstract class Controller
    {
        [System.Obsolete("User init(0) menthod")]
        public abstract void Init(IStateNotifier notifier);
        public abstract void Init();
    }
}
