using Newtonsoft.Json;

using PartsDesignControl.Operation;

namespace DAP.Services;

/// <summary>
/// Service responsible for persisting rounded rectangle settings to disk.
/// Subscribes to SettingsChanged event and handles saving/loading settings.
/// Follows SRP - only responsible for persistence concern.
/// </summary>
public class RoundedRectangleSettingsPersistence
{
    private static readonly string CONFIG_FOLDER_NAME = Path.Combine("ZALRERIO", "DAP");
    private const string SETTINGS_FILE_NAME = "rounded-rectangle-settings.json";
	private readonly string _settingsFilePath;
	private bool _isInitialized;

	public RoundedRectangleSettingsPersistence()
	{
		// Get the user profile path for settings storage
		string userProfile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
		// Settings live under the user's local application data; the folder is created here so
		// saving can write the file.
		string configFolderPath = Path.Combine(userProfile, CONFIG_FOLDER_NAME);

		// Ensure the configuration folder exists
		Directory.CreateDirectory(configFolderPath);

		_settingsFilePath = Path.Combine(configFolderPath, SETTINGS_FILE_NAME);
	}

	/// <summary>
	/// Initialize the persistence service. Loads settings and subscribes to change events.
	/// </summary>
	public void Initialize()
	{
		// Repeat calls do nothing, so the handler is subscribed once. Loading before subscribing
		// keeps any change event raised by the load from writing the file back.
		if (_isInitialized)
			return;

		// Load settings on startup
		LoadSettings();

		// Subscribe to settings changed event
		RoundedRectangleSettings.SettingsChanged += OnSettingsChanged;

		_isInitialized = true;
	}

	/// <summary>
	/// Shutdown the persistence service. Should be called during application shutdown.
	/// </summary>
	public void Shutdown()
	{
		if (!_isInitialized)
			return;

		// Unsubscribe from settings changed event
		RoundedRectangleSettings.SettingsChanged -= OnSettingsChanged;
		// Cleared so a later Initialize loads and subscribes again.
		_isInitialized = false;
	}

	/// <summary>
	/// Handler for when settings are changed.
	/// </summary>
	private void OnSettingsChanged(object? sender, EventArgs e)
	{
		SaveSettings();
	}

	/// <summary>
	/// Load rounded rectangle settings from the JSON file.
	/// </summary>
	public void LoadSettings()
	{
		// A missing, unreadable or malformed file leaves the settings as they are, because every
		// failure is swallowed.
		try
		{
			if (File.Exists(_settingsFilePath))
			{
				string json = File.ReadAllText(_settingsFilePath);
				RoundedRectangleSettingsData? settingsData = JsonConvert.DeserializeObject<RoundedRectangleSettingsData>(json);

				if (settingsData != null)
				{
					RoundedRectangleSettings.LoadSettingsData(settingsData);
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Save rounded rectangle settings to the JSON file.
	/// </summary>
	public void SaveSettings()
	{
		// Each change rewrites the whole file; a failed write is swallowed and the change stays
		// only in memory.
		try
		{
			var settingsData = RoundedRectangleSettings.GetSettingsData();
			string json = JsonConvert.SerializeObject(settingsData, Formatting.Indented);
			File.WriteAllText(_settingsFilePath, json);
		}
		catch (Exception)
		{
		}
	}
}
