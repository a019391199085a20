namespace LandeRo.Types
{
    public enum AlgorithmGroupType : byte
    {
        AVERAGES,
    }
}
