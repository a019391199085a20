namespace TorviNex.Commands.AlgorithmCommands
{
    public enum GroupParametersType : byte
    {
        NAME,
        MARKET_AND_ASSETS,
        ORDER,
        TAKE_PROFIT,
        STOP_LOSS,
        ALGORITHM_PARAMETERS,

        // names the algorithm parameter classes use for the same groups
        Main = NAME,
        Base = NAME,
        MarketType = MARKET_AND_ASSETS,
        TP = TAKE_PROFIT,
        SL = STOP_LOSS,
        ALGORITHM = ALGORITHM_PARAMETERS,
        Average = ALGORITHM_PARAMETERS,
        OptimizationParameters = ALGORITHM_PARAMETERS
    }
}
