namespace LandeRo.Utils
{
    public interface IExchangeTimestamp
    {
        long EventTimestampMillies { get; }
    }
}
