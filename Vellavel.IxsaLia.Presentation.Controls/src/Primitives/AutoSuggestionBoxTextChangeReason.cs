namespace Vellavel.IxsaLia.Presentation.Controls.Primitives;

public enum AutoSuggestionBoxTextChangeReason
{
  /// <summary>
  /// Indicates the text changed due to an input from the user.
  /// </summary>
  UserInput = 0x0,

  /// <summary>
  /// Indicates the text changed due to a programmatic change.
  /// </summary>
  ProgrammaticChange = 0x1,

  /// <summary>
  /// Indicates the text changed due to a suggestion being chosen in the list portion.
  /// </summary>
  SuggestionChosen = 0x2
}
