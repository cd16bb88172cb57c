using System.Windows.Controls;

namespace sldPartReviewerDisplay
{
	/// <summary>
	/// The text box of the pane's comment and feature name editors.
	/// </summary>
	public class WPFTextBox : TextBox
	{
	}
}
