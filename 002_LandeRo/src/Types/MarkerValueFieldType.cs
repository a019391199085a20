namespace LandeRo.Types
{
    public enum MarkerValueFieldType
    {
        UNKNOWN,
        DOUBLE,
        FLOAT,
        INT,
        LONG,
    }
}
