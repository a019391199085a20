namespace LandeRo.Types
{
    public enum LaunchMode
    {
        RUN_BOTH_HIDDEN_CONSOLE,
        RUN_BOTH_VISIBLE_CONSOLE,
        RUN_CLIENT_ONLY,
    }
}
