/*
 * Describes one configurable algorithm argument: its name and value, UI placement and labels,
 * input clean-up switches, the exchange types it applies to and type-specific extra parameters.
 * The copy constructor creates a new Argument with its own copy of the validExchangeTypes list.
 * However, value, mixedValues and parameters still point at the source's objects, so changes made
 * to those objects through either Argument are visible in both.
 */
using LandeRo.Types;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LandeRo.Algorithms
{
    public sealed class Argument
    {
        // serializable properties
        public string name;
        public object value;
        public ArgumentType argumentType;
        public int group;
        public int subGroup;
        public int order;
        public string label;
        public string inputLabel;
        public string inputPlaceHolder;
        public string tooltip;
        public string onOffByArguments;
        public string callbackInfo;

        /// <summary>
        /// The four JsonIgnore fields hold multi-edit state and are left out of JSON, so after
        /// deserialization they keep their initial values.
        /// </summary>
        [JsonIgnore] public bool isMultiEdit = false;
        [JsonIgnore] public bool isMixed = false; //for multiEdit only
        [JsonIgnore] public object mixedValues = null; //for multiEdit only
        [JsonIgnore] public bool isUpdated = false; //for multiEdit only
        public bool removeDuplicateSpaces = false; //default false
        public bool useOnlyPositiveValue = false; //default false
        public bool removeNewLine = false; //default false

        public List<ExchangeType> validExchangeTypes;

        /// <summary>
        /// extended parameters
        /// different parameters are stored depending on ArgumentType
        /// for example: if ArgumentType.combobox --> parameters keep a "InstanceComboboxValues" type object 
        /// </summary>
        public object parameters;

        public Argument()
        {
        }
 
        public Argument(Argument source)
        {
            name = source.name;
            value = source.value;                    // reference type
            argumentType = source.argumentType;
            group = source.group;
            subGroup = source.subGroup;
            order = source.order;
            label = source.label;
            inputLabel = source.inputLabel;
            inputPlaceHolder = source.inputPlaceHolder;
            tooltip = source.tooltip;
            onOffByArguments = source.onOffByArguments;
            callbackInfo = source.callbackInfo;
            isMultiEdit = source.isMultiEdit;
            isMixed = source.isMixed;
            mixedValues = source.mixedValues;        // reference type
            isUpdated = source.isUpdated;
            removeDuplicateSpaces = source.removeDuplicateSpaces;
            useOnlyPositiveValue = source.useOnlyPositiveValue;
            removeNewLine = source.removeNewLine;

            // A null list stays null. Otherwise a new list is built, so adding or removing
            // exchange types on the copy leaves the source untouched.
            validExchangeTypes = source.validExchangeTypes == null
                ? null
                : new List<ExchangeType>(source.validExchangeTypes);

            parameters = source.parameters;         // reference type
        }
    }
}
