using System;
using System.Windows.Data;
using System.Xml;

namespace Localization
{
	/// <summary>
	/// Does the translation.
	/// </summary>
	public partial class LocalizedValueConverter : IValueConverter
	{
		private string _name;
		private string _propName;
		private object _default;
		public LocalizedValueConverter(string name, string propName, object defaultValue) {
			this._name = name;
			this._propName = propName;
			this._default = defaultValue;
		}

		/// <summary>
		/// Lookup order: the current language file. If no default was given, the default language
		/// file; otherwise the given default. Finally DefaultValue. An attr element with no text counts
		/// as missing.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			object result = null;

			// Try the actual language data provider first.
			XmlDocument doc = LocalizationManager.Instance.LanguageDataProvider.Document;
			if (doc != null) {
				// Example: name "OkButton" and property "Content" give
				// languages/language/map[@name='OkButton']/attr[@name='Content'].
				XmlNode node = doc.SelectSingleNode(string.Format(@"languages/language/map[@name='{0}']/attr[@name='{1}']", _name, _propName));
				if (node != null && !string.IsNullOrEmpty(node.InnerText)) {
					result = node.InnerText;
				}
			}

			// Could not find a translation, try the fallback.
			if (result == null) {
				// _default must be a string or null, because any other type throws on this cast.
				if (string.IsNullOrEmpty((string)_default))
				{
					doc = LocalizationManager.Instance.LanguageDataProviderDefault.Document;
					if (doc != null)
					{
						XmlNode node = doc.SelectSingleNode(string.Format(@"languages/language/map[@name='{0}']/attr[@name='{1}']", _name, _propName));
						if (node != null && !string.IsNullOrEmpty(node.InnerText))
						{
							result = node.InnerText;
						}
					}
				}
				else
				{
					result = _default;
				}

				
				// Still nothing found, return the default value.
				if (result == null) {
					result = DefaultValue;
				}

			}
			return result;
		}

		public object ConvertBack(
			object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// One-way only. DoNothing leaves the source untouched.
			return Binding.DoNothing;
		}
	}

	/// <summary>
	/// Helper class to get images that depend on the language.
	/// </summary>
	public class LanguageFlag
	{
		private string _languageId;
		public LanguageFlag(string languageId) {
			this._languageId = languageId;
		}

		public string LanguageId
		{
			get
			{
				return _languageId;
			}
		}

		/// <summary>
		/// Returns the image file named after the language ID next to the program, e.g. "Deutsch.png",
		/// else the resource image of that language, else the English image.
		/// </summary>
		public System.Windows.Media.Imaging.BitmapImage BitmapSource
		{
			get
			{
				System.Windows.Media.Imaging.BitmapImage result = null;

				// First try the fiel with the name of the language.
				Uri uri = new Uri(System.IO.Path.Combine(LocalizationManager.GetAssemblyDirectory(), string.Format(@"e/{0}.png", _languageId)), UriKind.Absolute);
				// A file next to the program overrides the embedded image, e.g. e/Deutsch.png.
				if (System.IO.File.Exists(uri.OriginalString)) {
					try {
						using (System.IO.StreamReader sr = new System.IO.StreamReader( uri.OriginalString)) {
							result = new System.Windows.Media.Imaging.BitmapImage();
							result.BeginInit();
							result.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
							result.StreamSource = sr.BaseStream;
							result.EndInit();
						}
					} 
					catch
					{
						// A file that can't be read leaves result null, so the next step runs.
						result = null;
					}
				}
				// Exceptions are swallowed throughout. The next step runs only while result is
				// still null.
				if (result == null) {
					try
					{
						// Embedded resource names are lower case, e.g. "Deutsch" → /e/deutsch.png.
						uri = new Uri(string.Format(@"/e/{0}.png", _languageId.ToLower()), UriKind.Relative);
						System.Windows.Resources.StreamResourceInfo streamInfo = System.Windows.Application.GetResourceStream(uri);
						result = new System.Windows.Media.Imaging.BitmapImage();
						result.BeginInit();
						// Read whole in EndInit, before the stream is closed.
						result.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
						result.StreamSource = streamInfo.Stream;
						result.EndInit();
						streamInfo.Stream.Close();
					}
					catch
					{
					}
				}

				// Finally take "English.png" as fallback.
				if (result == null)
				{
					try
					{
						uri = new Uri(@"/e/English.png", UriKind.Relative);
						System.Windows.Resources.StreamResourceInfo streamInfo = System.Windows.Application.GetResourceStream(uri);
						result = new System.Windows.Media.Imaging.BitmapImage();
						result.BeginInit();
						// Read whole in EndInit, before the stream is closed.
						result.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
						result.StreamSource = streamInfo.Stream;
						result.EndInit();
						streamInfo.Stream.Close();
					}
					catch
					{
					}
				}
				return result;
			}
		}
	}
}
