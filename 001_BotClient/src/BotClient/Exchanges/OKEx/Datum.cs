namespace TorviNex.Exchanges.OKX;

public class Datum
{
    public string instId { get; set; }
    public string baseCcy { get; set; }
    public string quoteCcy { get; set; }
    public string settleCcy { get; set; }
    public string ctValCcy { get; set; }
    public string ctType { get; set; }
    public decimal last { get; set; }
}
