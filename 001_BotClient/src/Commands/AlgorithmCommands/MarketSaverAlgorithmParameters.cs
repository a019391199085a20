/*
 * Edits only the common algorithm fields, with no extra parameter groups or setters; the exchange
 * type goes only to the item data.
 */
using LandeRo.Network;
using LandeRo.Types;

namespace TorviNex.Commands.AlgorithmCommands
{
    public class MarketSaverAlgorithmParameters : BaseAlgorithmParameters<AlgorithmItemData>
    {
        public MarketSaverAlgorithmParameters(ExchangeType exchangeType, AlgorithmData algorithmData) :
            base(algorithmData)
        {
            algorithmItemData = new AlgorithmItemData(algorithmData)
            {
                exchangeType = exchangeType,
            };
        }
    }
}
