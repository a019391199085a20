using System.Collections.Generic;
using Newtonsoft.Json;

namespace TorviNex.Exchanges.OKX;

public class OKExchangeInfo
{
    [JsonProperty(PropertyName = "data")] public List<Datum> Symbols { get; set; }
}
