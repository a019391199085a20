/*
 * Adds an asset name to the inherited market-type and time-range filter fields.
 */
using System;

namespace LandeRo.Structs
{
    [Serializable]
    public class FilterInfo : FilterMarketType
    {
        public string asset;
    }
}
