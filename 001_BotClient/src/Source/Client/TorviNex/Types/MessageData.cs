/*
 * Holds the texts and buttons for a user-facing message, mapped to JSON names through Newtonsoft
 * attributes.
 */
using Newtonsoft.Json;

namespace TorviNex.Types;

[Serializable]
public sealed class MessageData {
  [JsonProperty(PropertyName = "messageText")]
  public string BaseText {
    get; set;
  }
  [JsonProperty(PropertyName = "errorText")]
  public string ErrorText {
    get; set;
  }
  [JsonProperty(PropertyName = "advancedText")]
  public List<string> AdvancedText {
    get; set;
  }
  [JsonProperty(PropertyName = "buttonsError")]
  public ButtonsData Buttons {
    get; set;
  }

  /// <summary>
  /// AdvancedText is left null here, while the other properties start empty, so readers must handle
  /// a missing list.
  /// </summary>
  public MessageData() {
    Buttons = new ButtonsData();
    BaseText = string.Empty;
    ErrorText = string.Empty;
  }

  /// <summary>
  /// Copies the list and passes Buttons through ButtonsData's copy constructor, so editing the
  /// clone's list does not touch this instance's list.
  /// </summary>
  public MessageData Clone() => new() { BaseText = BaseText, ErrorText = ErrorText, AdvancedText = AdvancedText == null ? null : new List<string>(AdvancedText), Buttons = new ButtonsData(Buttons) };
  /// <summary>
  /// Mutates this instance and returns it, which lets a caller chain it, for example after Clone.
  /// </summary>
  public MessageData Replace(ButtonsData buttons) {
    Buttons = buttons;
    return this;
  }
}
