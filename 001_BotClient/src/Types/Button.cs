/*
 * Describes a chat keyboard button as the text the user sees, a data string and an action kind,
 * and builds ready-made keyboard layouts from such buttons. Each button property is serialized to
 * JSON under a short lowercase key. BaseButtons exposes every layout as a list of rows, where each
 * inner list holds the buttons of one row. Every layout and button property is expression-bodied,
 * so each read builds new lists and new Button objects, and a caller can change what it gets
 * without affecting later reads. Most buttons carry a CommandType or page-event value turned into
 * a string by the Description extension, and a few carry literal strings.
 */
using System;
using Newtonsoft.Json;
using TorviNex.Utils;
using System.Collections.Generic;
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Types.Enums;

namespace TorviNex.Types
{
    [Serializable]
    public sealed class Button
    {
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }

        [JsonProperty(PropertyName = "data")]
        public string Data { get; set; }

        [JsonProperty(PropertyName = "action")]
        public ActionType Action { get; set; }

        /// <summary>
        /// Stores the arguments as given, with no checks, and defaults the action to CALLBACK.
        /// </summary>
        public Button(string text, string data, ActionType actionType = ActionType.CALLBACK)
        {
            Text = text;
            Data = data;
            Action = actionType;
        }

        /// <summary>
        /// Converts the enum through Description() before delegating, so Data holds that string
        /// rather than the member name or number.
        /// </summary>
        public Button(string text, Enum data, ActionType actionType = ActionType.CALLBACK) : this(text, data.Description(), actionType) { }

        /// <summary>
        /// The values are set explicitly from 1 to 4, so 0, which is default(ActionType), is not a
        /// named member.
        /// </summary>
        [Serializable]
        public enum ActionType : byte
        {
            CALLBACK = 1,
            URL = 2,
            WEB_APP = 3,
            BUTTON = 4
        }
    }
    public static class BaseButtons
    {
        /// <summary>
        /// These are the arrow labels used as the text of the paging buttons.
        /// </summary>
        private const string NEXT_PAGE = ">>";
        private const string BACK_PAGE = "<<";
        /// <summary>
        /// Returns null rather than an empty list, so code that receives None must handle a null
        /// keyboard.
        /// </summary>
        public static List<List<Button>> None { get => null; }

        public static List<List<Button>> Menu => new() {
            new() { ButtonMenu }
        };
        public static List<List<Button>> BackMenu => new() {
            new() { ButtonBack, ButtonMenu }
        };
        /// <summary>
        /// For example, this layout renders two rows: Back and Next on top, then Menu and Execute
        /// below.
        /// </summary>
        public static List<List<Button>> BackNext_MenuExecute => new() {
            new() { ButtonBack, ButtonNext },
            new() { ButtonMenu, ButtonExecute }
        };

        public static List<List<Button>> Clear_BackNext_MenuExecute => new() {
            new() { ButtonClear },
            new() { ButtonBack, ButtonNext },
            new() { ButtonMenu, ButtonExecute }
        };
        public static List<List<Button>> Back_MenuExecute => new() {
            new() { ButtonBack },
            new() { ButtonMenu, ButtonExecute }
        };

        public static List<List<Button>> BackEditNext_MenuExecute => new() {
            new() { ButtonBack, ButtonEdit, ButtonNext },
            new() { ButtonMenu, ButtonExecute }
        };

        public static List<List<Button>> Execute_BackEditMenu => new() {
            new() { ButtonExecute },
            new() { ButtonBack, ButtonEdit, ButtonNext }
        };

        public static List<List<Button>> Execute_BackMenu => new() {
            new() { ButtonExecute },
            new() { ButtonBack, ButtonMenu }
        };

        public static List<List<Button>> RemoveMenuRepeat => new() {
            new() { ButtonRemove, ButtonMenu, ButtonRepeat }
        };
        public static List<List<Button>> RemoveHelp => new() {
            new() { ButtonRemove, ButtonHelp }
        };

        public static List<List<Button>> All_Menu => new() {
            new() { ButtonAll },
            new() { ButtonMenu }
        };

        public static List<List<Button>> All_BackMenu => new() {
            new() { ButtonAll },
            new() { ButtonBack, ButtonMenu }
        };

        public static List<List<Button>> All_BackNext_MenuExecute => new() {
            new() { ButtonAll },
            new() { ButtonBack, ButtonNext },
            new() { ButtonMenu, ButtonExecute }
        };
        public static List<List<Button>> All_Back_MenuExecute => new() {
            new() { ButtonAll },
            new() { ButtonBack },
            new() { ButtonMenu, ButtonExecute }
        };

        public static List<List<Button>> All_BackEditNext_MenuExecute => new() {
            new() { ButtonAll },
            new() { ButtonBack, ButtonEdit, ButtonNext },
            new() { ButtonMenu, ButtonExecute }
        };
        public static List<List<Button>> AllOk => new() {
            new() { ButtonAll, ButtonAply }
       };
        public static List<List<Button>> Remove => new() {
            new() { ButtonRemove }
        };
        public static List<List<Button>> RemoveMenu => new() {
            new() { ButtonRemove, ButtonMenu }
        };
        public static List<List<Button>> BackNextPage => new() {
            new() { ButtonBackPage, ButtonNextPage }
        };
        public static List<List<Button>> BackPage => new() {
            new() { ButtonBackPage }
        };
        public static List<List<Button>> NextPage => new() {
            new() { ButtonNextPage }
        };

        /// <summary>
        /// The button is built inline here, with a CommandType as its data.
        /// </summary>
        public static List<List<Button>> Stop => new() {
            new() { new(ChatMessages.TextButtonStop, CommandType.STOP) }
        };

        public static List<List<Button>> OnOff_BackNext_MenuExecute => new() {
            new() { ButtonOn, ButtonOff },
            new() { ButtonBack, ButtonNext },
            new() { ButtonMenu, ButtonExecute }
        };

        /// <summary>
        /// bool.ToString() yields "True" and "False", so these buttons send those capitalized words
        /// as data.
        /// </summary>
        private static Button ButtonOn => new(ChatMessages.TextButtonOn, true.ToString());
        private static Button ButtonOff => new(ChatMessages.TextButtonOff, false.ToString());
        private static Button ButtonBack => new(ChatMessages.TextButtonBack, CommandType.BACK);
        private static Button ButtonNext => new(ChatMessages.TextButtonNext, CommandType.NEXT);
        private static Button ButtonEdit => new(ChatMessages.TextButtonEdit, CommandType.EDIT);
        private static Button ButtonHelp => new(ChatMessages.TextButtonHelp, CommandType.HELP);
        /// <summary>
        /// The Menu button carries the description of CommandType.START.
        /// </summary>
        private static Button ButtonMenu => new(ChatMessages.TextButtonMenu, CommandType.START);
        private static Button ButtonRemove => new("❌", CommandType.REMOVE);
        private static Button ButtonRepeat => new(ChatMessages.TextButtonRepeat, CommandType.REPEAT);
        private static Button ButtonExecute => new(ChatMessages.TextButtonExecute, CommandType.EXECUTE);

        /// <summary>
        /// These three carry literal data strings instead of a CommandType.
        /// </summary>
        private static Button ButtonAll => new(ChatMessages.TextButtonAll, "all");
        private static Button ButtonAply => new(ChatMessages.TextButtonAply, "OK");
        private static Button ButtonClear => new(ChatMessages.TextButtonClear, "CLEAR");
        /// <summary>
        /// The paging buttons take their data from MessageBooksManager.PageEvent and their text
        /// from the arrow constants.
        /// </summary>
        private static Button ButtonBackPage => new(BACK_PAGE, MessageBooksManager.PageEvent.BACK_PAGE);
        private static Button ButtonNextPage => new(NEXT_PAGE, MessageBooksManager.PageEvent.NEXT_PAGE);
    }
}
