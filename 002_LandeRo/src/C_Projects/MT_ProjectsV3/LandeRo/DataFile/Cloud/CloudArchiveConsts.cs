namespace LandeRo.DataFile.Cloud
{
    public static class CloudArchiveConsts
    {
        /// <summary>
        /// Название для данных последнего часа трансляции BookTicker
        /// </summary>
        public const string RAM_DATA_INTERVAL_NAME = "lastdata.gz";

        /// <summary>
        /// Milliseconds since the Unix epoch, not seconds.
        /// </summary>
        public const long MINIMAL_CLOUD_DATA_TIMESTAMP = 1686787200000; // NOTE: 15.06.2023, 3 часа ночи
    }
}
