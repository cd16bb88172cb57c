/*
 * Picks a UI language from a registry switch and the current culture, and sets the thread's
 * culture to match. It then merges that language's XAML dictionary into the given control's
 * resources and caches the strings keyed by ResourceStrings. The constructor does all this once.
 * GetResourceString then answers from the cache, and looks up and caches any key it still lacks. A
 * load failure leaves the cache empty or partial rather than throwing.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Threading;
using System.Linq;


namespace sldPartReviewerDisplay
{
	/// <summary>
	/// Each member's name, through ToString, is the resource key looked up, so names must match the
	/// keys in the language dictionaries.
	/// </summary>
	public enum ResourceStrings
	{
		buttonOk,
		NoComment,
		StartComment,
		AuthoredBy,
		Start,
		End,
		Pause,
		Play,
		StepForward,
		StepBack,
		NotPartFile,
		FrozenComment,
		ShowParent,
		ShowSketch,
		ShowComments,
		EditCommentCancel,
		EditCommentSave,
		EditCommentDate,
		EditCommentDelete,
		EditCommentToolTip,
		HideToolTip,
		ShowToolTip	
	};

	public class ResourceStringsHelper 
	{
		/// <summary>
		/// Holds only strings that were found; a missing key is never stored, so it gets looked up
		/// again on each request.
		/// </summary>
		private Dictionary<ResourceStrings, string> _resource_strings;
		private UserControl _MainWindow;

		public ResourceStringsHelper(UserControl window)
		{
			_resource_strings = new Dictionary<ResourceStrings, string>();
			_MainWindow = window;

			InitLang();
		}

		/// <summary>
		/// Returns false when the dictionary fails to load; the constructor ignores the result.
		/// </summary>
		private bool InitLang()
		{
			// set the default
			string sTheCurrentCultureName = "en-US";
			string sTheLang = "english";

			TbReg aRegistry = new TbReg("General");
			int ForceEnglish = 0;
			aRegistry.GetIntValue("Use English language", ref ForceEnglish);
			// A registry value of 1 keeps English. Otherwise the culture's three-letter language
			// picks the folder and culture, and any language not listed also stays English.
			if (ForceEnglish != 1)
			{
				// get the correct culturname from ISO 639-2 threeletter iso name
				String sThreeLetterLanguage = CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;
				switch (sThreeLetterLanguage)
				{
					case "jpn":							// japanese
						sTheLang = "japanese";
						sTheCurrentCultureName = "ja-JP";
						break;
					case "fra":							// french
						sTheLang = "french";
						sTheCurrentCultureName = "fr-FR";
						break;
					case "pol":							// polish
						sTheLang = "polish";
						sTheCurrentCultureName = "pl-PL";
						break;
					case "ces":                         // czech
						sTheLang = "czech";
						sTheCurrentCultureName = "cs-CZ";
						break;
					case "deu":							// deutsch
						sTheLang = "german";
						sTheCurrentCultureName = "de-DE";
						break;
					case "spa":                         // spanish (spain)
						sTheLang = "spanish";
						sTheCurrentCultureName = "es-ES";
						break;
					case "ita":                         // italian
						sTheLang = "italian";
						sTheCurrentCultureName = "it-IT";
						break;
					case "rus":							// russian
						sTheLang = "russian";
						sTheCurrentCultureName = "ru-RU";
						break;
					case "zho":  
						// chinese / 639-2, three letter: T CHI/ B ZHO
						// in .net tree-letter lang name: CHT = traditional, CHS = simplified
						switch (CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName)  // in .NET
						{
							case "CHS":
								sTheLang = "chinese-simplified";
								sTheCurrentCultureName = "zh-CN";
								break;
							case "CHT":
								sTheLang = "chinese"; 
								sTheCurrentCultureName = "zh-TW";
								break;
						}
						break;
					case "kor":							// korean
						sTheLang = "korean";
						sTheCurrentCultureName = "ko-KR";
						break;
					case "por":							// portuguese (brazilian)
						sTheLang = "portuguese-brazilian"; 
						sTheCurrentCultureName = "pt-BR";
						break;

					case "tur":							// turkish
						sTheLang = "turkish";
						sTheCurrentCultureName = "tr-TR";
						break;
				}
			}
			
			// an info for the current culture we set next
			Thread.CurrentThread.CurrentCulture = new CultureInfo(sTheCurrentCultureName);

			// this sets the culture-sensitve formatting automatically
			Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;

			try
			{
				// load the right resource language with the first loading
				ResourceDictionary dict = new ResourceDictionary();
				// Built from the assembly's module name. For example, module "X.dll" with japanese
				// gives "X ;component/lang/japanese/sldPartReviewerDictionary.xaml".
				Uri uri = new Uri(Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.Name)
						        + " ;component/lang/" + sTheLang + "/sldPartReviewerDictionary.xaml", UriKind.Relative);
				dict.Source = uri;
				// Merging into the control's resources is what lets the FindResource calls below
				// resolve the keys.
				this._MainWindow.Resources.MergedDictionaries.Add(dict);

				PreloadResourceStrings();
			}
			catch (Exception)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Runs once, on the new dictionary, so Add cannot meet a duplicate. Keys the loaded
		/// dictionary lacks are skipped and left for GetResourceString to retry.
		/// </summary>
		void PreloadResourceStrings()
		{
			foreach (ResourceStrings str in Enum.GetValues(typeof(ResourceStrings)))
			{
				object resourceVal = null;
				try
				{
					resourceVal = _MainWindow.FindResource(str.ToString());
				}
				catch (System.Windows.ResourceReferenceKeyNotFoundException)
				{
				}

				if (resourceVal != null)
				{
					if (_resource_strings == null)
						_resource_strings = new Dictionary<ResourceStrings, string>();

					_resource_strings.Add(str, resourceVal.ToString());
				}
			}
		}

		public string GetResourceString(ResourceStrings eString)
		{
			// Stays empty when the key is in neither the cache nor the resources. This miss is not
			// cached.
			string val = "";

			try
			{
				if ((_resource_strings != null) && _resource_strings.ContainsKey(eString)) // If not, read the resource now
					return _resource_strings[eString];

				val = _MainWindow.FindResource(eString.ToString()).ToString();

				if (_resource_strings == null)
					_resource_strings = new Dictionary<ResourceStrings, string>();

				// Reached only on a cache miss followed by a successful lookup, so the key is not
				// already present.
				_resource_strings.Add(eString, val);
			}
			catch (System.Windows.ResourceReferenceKeyNotFoundException)
			{
			}

			return val;
		}
	}
}
