using System.Windows;

namespace sldPartReviewerDisplay
{
	/// <summary>
	/// The merged icon dictionary; ChangeIconSize finds the one to replace by this type.
	/// </summary>
	public class ResourceDictionaryImages : ResourceDictionary
	{
	}
}
