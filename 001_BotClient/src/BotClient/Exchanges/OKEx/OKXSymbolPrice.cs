using System.Collections.Generic;

namespace TorviNex.Exchanges.OKX;

public class OKXSymbolPrice
{
    public List<Datum> data { get; set; }
}
