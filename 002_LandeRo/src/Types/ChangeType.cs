namespace LandeRo.Types
{
    public enum ChangeType
    {
        TAKE_PROFIT,
        STOP_LOSS,
    }
}
