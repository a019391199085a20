/*
 * Holds a keyboard to serialize: a layout kind plus two optional grids of button rows, with a copy
 * constructor for cloning one.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using TorviNex.Types.Enums;

namespace TorviNex.Types
{
    [Serializable]
    public sealed class ButtonsData
    {
        [JsonProperty(PropertyName = "type")]
        public ButtonsType ButtonsType { get; set; }

        [JsonProperty(PropertyName = "advansedButtons")]
        public List<List<Button>>? AdvancedButtons { get; set; }

        [JsonProperty(PropertyName = "baseButtons")]
        public List<List<Button>>? BaseButtons { get; set; }

        /// <summary>
        /// Both grids are left null here.
        /// </summary>
        public ButtonsData()
        {
            ButtonsType = ButtonsType.NONE;
        }

        /// <summary>
        /// The copy is shallow. Only the outer lists are new, so rows and Button objects are shared
        /// with the source. Adding a row to the copy leaves the source alone, but editing a row or
        /// a button changes both.
        /// </summary>
        public ButtonsData(ButtonsData buttonsData)
        {
            ButtonsType = buttonsData.ButtonsType;
            if (buttonsData.AdvancedButtons != null)
                AdvancedButtons = new List<List<Button>>(buttonsData.AdvancedButtons);
            if (buttonsData.BaseButtons != null)
                BaseButtons = new List<List<Button>>(buttonsData.BaseButtons);
        }
    }
}
