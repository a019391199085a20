/*
 * Describes one algorithm instance: identity and version, grouping, naming, its argument set,
 * run-state flags and created and updated stamps. The copy constructor duplicates every field.
 * Update refreshes an existing instance from another but leaves id and isProcessing unchanged.
 * Both copy args by reference, so the two configs then share one AlgorithmArguments object.
 */
using Newtonsoft.Json;

namespace LandeRo.Algorithms
{
    public class AlgorithmConfig
    {
        #region Fields

        public long id;
        [System.Obsolete]
        public long appVersion;
        public long version;

        public bool isClone;

        public long groupID;
        public bool isTradingAlgo;

        public string name;
        public string signature;
        public string description;

        public AlgorithmArguments args;

        [JsonIgnore]
        public string argsJson; 

        public bool isRunning;
        public bool isProcessing;
        public bool isProfilingOn;

        public long created;
        public long updated;
        #endregion

        #region Properties

        /// <summary>
        /// False when args is null, or when the autoStart entry is missing or unparsable, because
        /// GetBool then returns its default.
        /// </summary>
        public bool AutoStart => args?.GetBool("autoStart") ?? false;

        /// <summary>
        /// Falls back to an empty string when args is null or when the info entry is missing or
        /// null.
        /// </summary>
        public string Info => (string)(args?["info"] ?? string.Empty);

        #endregion

        #region ctor

        public AlgorithmConfig()
        {
        }

        public AlgorithmConfig(AlgorithmConfig source)
        {
            id = source.id;
            version = source.version;
            appVersion = source.appVersion;
            isClone = source.isClone;

            groupID = source.groupID;
            isTradingAlgo = source.isTradingAlgo;

            name = source.name;
            signature = source.signature;
            description = source.description;

            args = source.args;
            argsJson = source.argsJson;

            isRunning = source.isRunning;
            isProcessing = source.isProcessing;
            isProfilingOn = source.isProfilingOn;

            created = source.created;
            updated = source.updated;
        }

        #endregion

        #region method

        /// <summary>
        /// id and isProcessing are not assigned here, so the target keeps its own identity and
        /// processing state.
        /// </summary>
        public void Update(AlgorithmConfig source)
        {
            version = source.version;
            appVersion = source.appVersion;
            isClone = source.isClone;

            groupID = source.groupID;
            isTradingAlgo = source.isTradingAlgo;

            name = source.name;
            signature = source.signature;
            description = source.description;

            args = source.args;
            argsJson = source.argsJson;

            isRunning = source.isRunning;
            isProfilingOn = source.isProfilingOn;

            created = source.created;
            updated = source.updated;
        }

        #endregion
    }
}
