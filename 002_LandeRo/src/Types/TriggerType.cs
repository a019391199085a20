namespace LandeRo.Types
{
    public enum TriggerType
    {
    }
}
