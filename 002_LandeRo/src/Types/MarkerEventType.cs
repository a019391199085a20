namespace LandeRo.Types
{
    public enum MarkerEventType : short
    {
    }
}
