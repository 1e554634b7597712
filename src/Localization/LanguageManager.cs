using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml.XPath;
using System.Reflection;
using System.ComponentModel;
using System.IO;
using System.Windows;


namespace Localization
{
	/// <summary>
	/// Markup extension that supplies the translation of a property in the current language.
	/// </summary>
	public class LocalizedText : System.Windows.Markup.MarkupExtension
	{
		public LocalizedText() { }
		/// <summary>
		/// A default given here is used before the fallback language file is consulted.
		/// </summary>
		public LocalizedText(object defaultValue) {
			this._default = defaultValue;
		}

		public static readonly DependencyProperty NameProperty =
			DependencyProperty.RegisterAttached("Name", typeof(string), typeof(LocalizedText), new UIPropertyMetadata(string.Empty));

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		private string _name = string.Empty;

		public object Default {
			get { return _default; }
			set { _default = value; }
		}
		private object _default;

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			object result = this;
			IProvideValueTarget service = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
			if (service != null)
			{
				System.Windows.DependencyProperty dependencyProperty = service.TargetProperty as System.Windows.DependencyProperty;
				DependencyObject dependencyObject = service.TargetObject as DependencyObject;
				if (dependencyProperty != null && dependencyObject != null)
				{
					// Key lookup order: the attached LocalizedText.Name first, then the element's
					// own Name.
					if (string.IsNullOrEmpty(_name)) {
						// We still have an empty key, by default WPF uses the Name property for binding.
						// In case this Extension is included as binding inside the properties section of a control,
						// our target object is the control itself and we can use the name of that control as key for our translation.
						_name = (string)dependencyObject.GetValue(LocalizedText.NameProperty);
						if (string.IsNullOrEmpty(_name)) {
							_name = (string)dependencyObject.GetValue(FrameworkElement.NameProperty);
						}
					}

					

					// Binding to LanguageDataProvider on the singleton means every
					// RaisePropertyChanged("LanguageDataProvider") reruns the converter, so texts
					// refresh after a language switch or a file reload. The converter ignores the
					// bound value itself.
					result = new Binding("LanguageDataProvider")
					{
						Converter = new LocalizedValueConverter(_name, dependencyProperty.Name, _default),
						Source = LocalizationManager.Instance
					}.ProvideValue(serviceProvider);
				}
			}
			// If the target is not a dependency property on a dependency object, the extension
			// object itself is returned.
			return result;
		}

		public override string ToString()
		{
			// Lets the extension stand in where a plain string is needed. It looks up the
			// LocalizedValueConverter.PropertyValue attribute.
			return (string) new LocalizedValueConverter(_name, LocalizedValueConverter.PropertyValue, _default).Convert(null, null, null, null);
		}

		/// <summary>
		/// Static helper method to get a particular translation.
		/// </summary>
		public static string GetValue(string name, string property)
		{
			// DefaultValue is passed as the default, so the fallback language file is read only
			// when that value is null or empty.
			return (string) new LocalizedValueConverter(name, property, LocalizedValueConverter.DefaultValue).Convert(null, null, null, null);
		}
	}




	/// <summary>
	/// Reloads the current language whenever the watched XML file is changed, created, deleted or
	/// renamed.
	/// </summary>
	public class LanguageXmlProvider : XmlDataProvider
	{
		public new System.Uri Source
		{
			get { return base.Source; }
			set
			{
				base.Source = value;
				// Events stay off while path and filter are being changed, so nothing fires for a
				// half-configured watcher.
				watcher.EnableRaisingEvents = false;
				// Only absolute file URIs are watched. Relative URIs leave the watcher disabled.
				if (value.IsAbsoluteUri && value.IsFile) {
					watcher.Path = System.IO.Path.GetDirectoryName(value.OriginalString);
					watcher.Filter = System.IO.Path.GetFileName(value.OriginalString);
					// Taken off first, so each watcher event reloads once, however often Source is set.
					watcher.Changed -= Watcher_OnChanged;
					watcher.Deleted -= Watcher_OnChanged;
					watcher.Created -= Watcher_OnChanged;
					watcher.Renamed -= Watcher_OnRenamed;
					watcher.Changed += Watcher_OnChanged;
					watcher.Deleted += Watcher_OnChanged;
					watcher.Created += Watcher_OnChanged;
					watcher.Renamed += Watcher_OnRenamed;
					watcher.EnableRaisingEvents = true;
				}
			}
		}
		private void Watcher_OnRenamed(object sender, RenamedEventArgs e) {
			// Null reloads whatever currentLanguageId holds.
			LocalizationManager.Instance.LoadLanguage(null);
			LocalizationManager.Instance.RaisePropertyChanged("LanguageDataProvider");
		}

		private void Watcher_OnChanged(object sender, FileSystemEventArgs e) {
			LocalizationManager.Instance.LoadLanguage(null);
			LocalizationManager.Instance.RaisePropertyChanged("LanguageDataProvider");
		}


		private FileSystemWatcher watcher = new FileSystemWatcher();
	}


	/// <summary>
	/// The LocalizationManager exposes an (INotifyPropertyChanged) XmlDataProvider.
	/// It notifies subscribers (e.g. through the binding object of the language extension)
	/// if the XmlDataProvider object changes, e.g. by changing the language by the user.
	/// </summary>
	public sealed class LocalizationManager : INotifyPropertyChanged
	{
		/// <summary>
		/// Null until a language has been loaded successfully.
		/// </summary>
		private static string currentLanguageId = null;

		public static readonly LocalizationManager Instance = new LocalizationManager();
		/// <summary>
		/// Static initializers run in textual order, so Instance is built while this is still null.
		/// Its construction must not read it.
		/// </summary>
		private readonly static string _DefaultLanguageId = LocalizationManager.GetLanguageIds()[0];

		#region Members
		/// <summary>
		/// Returns an array with available language identifiers.
		/// </summary>
		public static string[] GetLanguageIds()
		{
			// Index 0 is the default language. Each id is also the base name of its XML file and
			// its flag image, e.g. "English" → English.xml and English.png.
			return new string[] { "Deutsch", "English", "Francais" };
		}

		// Returns the current langauge id.
		public static string LanguageId
		{
			get
			{
				// The first read loads the default language as a side effect.
				if (currentLanguageId == null) {
					LanguageId = _DefaultLanguageId;
				}
				return currentLanguageId;
			}
			set
			{
				// currentLanguageId is updated inside LoadLanguage, not here.
				Instance.LoadLanguage(value);
				Instance.RaisePropertyChanged("LanguageDataProvider");
			}
		}

		static internal string GetAssemblyDirectory()
		{
			string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
			if (location.StartsWith("file:"))
			{
				// Remove the URI scheme at the beginning
				location = location.Substring(6);
			}
			return location;
		}

		/// <summary>
		/// Points the language data provider to the xml file of the given language id.
		/// </summary>
		/// <param name="languageId">Langauge id, e.g. first entry of the GetLanguageIds() array.</param>
		internal void LoadLanguage(string languageId)
		{
			// Reading LanguageDataProvider creates the provider on first use, with the default language.
			if (LanguageDataProvider != null)
			{
				// Determine if this code is executed in designer mode.
				bool inDesignMode = (bool)DependencyPropertyDescriptor.FromProperty(DesignerProperties.IsInDesignModeProperty, typeof(FrameworkElement)).Metadata.DefaultValue;

				// Null means reload the current language, as the file watcher handlers do.
				if (languageId == null) {
					languageId = currentLanguageId;
				}

				string xmlData = string.Format(@"{0}.xml", languageId);
				Uri xmlDataFilePath = new Uri(Path.Combine(GetAssemblyDirectory(), xmlData), UriKind.Absolute);
				if (inDesignMode) {
					// If we're in Visual Studio we need to specify the entire path.
					string projectName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
					using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(projectName + ".g.resources")) {
						using (System.IO.StreamReader r = new System.IO.StreamReader(s))
						{
							string pathPrefix = r.ReadToEnd().Trim();
							xmlDataFilePath = new Uri(Path.Combine(pathPrefix, string.Format(@"e/{0}.xml", languageId)), UriKind.Absolute);
						}
					}
				}
				// Source is assigned before the id is recorded, so a throwing assignment leaves
				// the previous id in place.
				_languageDataProvider.Source = xmlDataFilePath;
				currentLanguageId = languageId;
			}
		}

		/// <summary>
		/// Returns the current document that holds the maps for the current language.
		/// You could also access LanguageDataProvider.Document,
		/// but we want always valid values, even if we have set Source (Document is null in that case).
		/// </summary>
		public LanguageXmlProvider LanguageDataProvider
		{
			get
			{
				// The provider is created lazily, and the default language is loaded on first
				// access.
				if (currentLanguageId == null || _languageDataProvider == null) {
					// Sanity check to make sure we access the Document object after it has been loaded.
					// Also needed when the document was edited at runtime.
					if (currentLanguageId == null) {
						currentLanguageId = _DefaultLanguageId;
					}
					if (_languageDataProvider == null)
					{
						_languageDataProvider = new LanguageXmlProvider();
						_languageDataProvider.XPath = "languages/language";
						// Synchronous loading lets the converter read Document right after Source
						// is set.
						_languageDataProvider.IsAsynchronous = false;
					}

					LoadLanguage(currentLanguageId);
				}
				return _languageDataProvider;
			}
			set
			{
				_languageDataProvider = value;
				RaisePropertyChanged("LanguageDataProvider");
			}
		}

		/// <summary>
		/// LanguageDataProviderDefault is the provider used as fallback (e.g. if
		/// a specific translation is missing)
		/// </summary>
		public LanguageXmlProvider LanguageDataProviderDefault {
			get
			{
				if (_languageDataProviderDefault == null) {
					_languageDataProviderDefault = new LanguageXmlProvider();
					_languageDataProviderDefault.XPath = "languages/language";
					_languageDataProviderDefault.IsAsynchronous = false;
					// The fallback always uses the default language, whatever the current one is,
					// and is created only once.
					_languageDataProviderDefault.Source = new Uri(string.Format(@"{0}.xml", _DefaultLanguageId), UriKind.Relative);
				}
				return _languageDataProviderDefault;
			}
		}
		private LanguageXmlProvider _languageDataProvider = null;
		private LanguageXmlProvider _languageDataProviderDefault = null;
		#endregion Members




		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;
		internal void RaisePropertyChanged(string info)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(info));
			}
		}
		#endregion
	}
}
