/*
 * Holds the settings and running figures for one auto-stop rule. The settings are market and
 * symbol filters with negation flags, comment filters, a time frame and a margin threshold. The
 * running figures are counters such as balance, report total and order count. CopyFrom copies
 * every field from another instance, and the copy constructor relies on it.
 */
using System.Collections.Generic;
using LandeRo.Types;

namespace LandeRo.Algorithms
{
    public class AutoStopAlgorithmData
    {
        public long id;
        public string info;
        public MarketType marketType;
        public double minMargin;


        public AutoStopsTimeFrame timeFrame = AutoStopsTimeFrame.H1;

        public string symbolFilter = "";
        public string algorithmComment;
        public string reportComment = "";

        public bool notAlgorithmComment;
        public List<MarketType> marketTypes = new List<MarketType>();
        public bool isRunning;
        public string asset;

        public bool panicIfTriggered;
        public bool notSymbolFilter;

        public bool notReportComment;

        public int algorithmCount;
        public double baseLine;
        public double currentBalance;
        public double reportTotal;
        public int orderCount;

        public AutoStopAlgorithmData()
        {
        }

        /// <summary>
        /// Starts from the field defaults, which CopyFrom then overwrites entirely.
        /// </summary>
        public AutoStopAlgorithmData(AutoStopAlgorithmData source)
        {
            CopyFrom(source);
        }

        public void CopyFrom(AutoStopAlgorithmData source)
        {
            id = source.id;
            info = source.info;
            marketType = source.marketType;
            minMargin = source.minMargin;
            algorithmComment = source.algorithmComment;
            notAlgorithmComment = source.notAlgorithmComment;
            isRunning = source.isRunning;
            asset = source.asset;
            panicIfTriggered = source.panicIfTriggered;

            timeFrame = source.timeFrame;
            symbolFilter = source.symbolFilter;
            notSymbolFilter = source.notSymbolFilter;
            reportComment = source.reportComment;
            notReportComment = source.notReportComment;
            // A new list is built so the two instances don't share market types. A null source
            // list makes the List constructor throw ArgumentNullException.
            marketTypes = new List<MarketType>(source.marketTypes);
            algorithmCount = source.algorithmCount;
            baseLine = source.baseLine;
            currentBalance = source.currentBalance;
            reportTotal = source.reportTotal;
            orderCount = source.orderCount;
        }
    }
}
