namespace Localization
{
	public partial class LocalizedValueConverter
	{
		/// <summary>
		/// What Convert returns when no translation is found. It is empty, so the helpers that pass
		/// it as the default still consult the fallback language file.
		/// </summary>
		public const string DefaultValue = "";

		/// <summary>
		/// The attr name that LocalizedText.ToString() looks up.
		/// </summary>
		public const string PropertyValue = "Value";
	}
}
