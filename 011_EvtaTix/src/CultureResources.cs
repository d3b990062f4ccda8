using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using EvtaTix.Properties;
namespace EvtaTix
{
	public class CultureResources
	{
		#region Current CultureInfo
		/// <summary>
		/// Static, so the supported list is filled once however many instances are created.
		/// </summary>
		private static bool bFoundInstalledCultures = false;
		static private ObjectDataProvider m_provider;

		/// <summary>
		/// Get the list of supported Culture info
		/// </summary>
		static private List<CultureInfo> pSupportedCultures = new List<CultureInfo>();
		public static List<CultureInfo> SupportedCultures
		{
			get { return pSupportedCultures; }
		}
		public CultureResources()
		{
			if (!bFoundInstalledCultures)
			{
				// Add Invariant Language
				new CultureInfo("");
				// Add Support Languages
				pSupportedCultures.Add(new CultureInfo("en"));
				// ChangeCulture accepts only these two cultures. CultureInfo equality is by name,
				// so a new "zh-TW" instance matches but "en-US" does not.
				pSupportedCultures.Add(new CultureInfo("zh-TW"));
				bFoundInstalledCultures = true;
			}
		}

		/// <summary>
		/// Get the CultureResource instance using default constructor.
		/// </summary>
		public Properties.Resources GetResourceInstance()
		{
			//Trick: designer mode
			if (Resources.Culture == null) return null;

			return new Properties.Resources();
		}

		/// <summary>
		/// Get the Language ObjectDataProvider
		/// </summary>
		public static ObjectDataProvider ResourceProvider
		{
			get
			{
				// Get ResourcesProvider from DataProvider
				if (m_provider == null)
				{
					// Looked up once and cached. FindResource throws if the application has no
					// "Languages" resource.
					m_provider = (ObjectDataProvider)Application.Current.FindResource("Languages");
				}
				return m_provider;
			}
		}

		/// <summary>
		/// Change UI to display with specified language
		/// </summary>
		/// <param name="culture">
		/// Culture/Language to be changed to display.
		/// </param>
		public static void ChangeCulture(CultureInfo culture)
		{
			// Unsupported cultures are ignored without error.
			if (pSupportedCultures.Contains(culture))
			{
				Resources.Culture = culture;
				// Refresh comes after the culture change so bindings through the provider pick up
				// strings in the new language.
				ResourceProvider.Refresh();
			}
		}
		#endregion
	}

}
