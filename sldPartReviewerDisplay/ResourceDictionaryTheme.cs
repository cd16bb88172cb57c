using System.Windows;

namespace sldPartReviewerDisplay
{
	/// <summary>
	/// The merged theme dictionary; ChangeTheme finds the one to replace by this type.
	/// </summary>
	public class ResourceDictionaryTheme : ResourceDictionary
	{
	}
}
