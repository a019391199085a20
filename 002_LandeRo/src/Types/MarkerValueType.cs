namespace LandeRo.Types
{
    public enum MarkerValueType
    {
        ABSOLUTE_DELTA,
        RELATIVE_DELTA,
        AVERAGE_VALUE,
        HIGH_VALUE,
        VOLUME_VALUE,
    }
}
