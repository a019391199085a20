namespace LandeRo.Utils
{
    // An action waiting in Executor; Cancel() keeps it from running.
    public interface IScheduledAction : ICancellable
    {
    }
}
