/*
 * Settings record that LoadServerData stores as JSON: JsonFx writes and reads its public fields,
 * whose initializers are the defaults of a new instance. Most fields also have a publicly
 * read-only property marked JsonIgnore, so the JSON holds each setting only once, under its field
 * name. versionNumber decides whether a downloaded copy replaces the stored one.
 */
using System.Reflection;
using JsonFx.Json;

public class ServerDataSave {
    /// <summary>
    /// Compared by LoadServerData: a downloaded copy with the same or a higher number replaces the
    /// saved one.
    /// </summary>
    public int versionNumber = 1;
    public bool useServerData = true;

    public bool enableAds = false;
    public bool enableAndroidAds = false;
    public bool showMigration = false;
    public bool forceMigration = false;

    public string migrationSkinReward = string.Empty;
    public int migrationHardReward = 10;

    public int batteryCellsCoinsMultiplier = 1;
    public int powerCoresCoinsMultiplier = 1;

    public float powerCoresProbabilityMultiplier = 1f;
    public float energyLossModifier = 1f;
    public float intersitialOpenTime = 3f;

    public float energyLossOnObstacleHitMin = 3f;
    public float energyLossOnObstacleHitMax = 8f;
    public float serverObstacleHitDifficultyMultiplier = 2f;
    public float serverExperienceMuliplier = 1f;

    public int v2AppId = 0;
    public bool tapJoyEnabled = false;
    public float chartBoostAdsWeight = 1f;
    
    // ************** PROPERTIES ************* //
    [JsonIgnore]
    public int VersionNumberProperty { get { return versionNumber; } private set { versionNumber = value; } }
    [JsonIgnore]
    public bool UseServerDataProperty { get { return useServerData; } private set { useServerData = value; } }

    [JsonIgnore]
    public bool EnableAdsProperty { get { return enableAds; } private set { enableAds = value; } }
    [JsonIgnore]
    public bool EnableAndroidAdsProperty { get { return enableAndroidAds; } private set { enableAndroidAds = value; } }
    [JsonIgnore]
    public int BatteryCellsCoinsMultiplierProperty { get { return batteryCellsCoinsMultiplier; } private set { batteryCellsCoinsMultiplier = value; } }
    [JsonIgnore]
    public int PowerCoresCoinsMultiplierProperty { get { return powerCoresCoinsMultiplier; } private set { powerCoresCoinsMultiplier = value; } }

    [JsonIgnore]
    public float PowerCoresProbabilityMultiplierProperty { get { return powerCoresProbabilityMultiplier; } private set { powerCoresProbabilityMultiplier = value; } }
    [JsonIgnore]
    public float EnergyLossModifierProperty { get { return energyLossModifier; } private set { energyLossModifier = value; } }
    [JsonIgnore]
    public float IntersitialOpenTimeProperty { get { return intersitialOpenTime; } private set { intersitialOpenTime = value; } }
    [JsonIgnore]
    public float EnergyLossOnObstacleHitMinProperty { get { return energyLossOnObstacleHitMin; } private set { energyLossOnObstacleHitMin = value; } }
    [JsonIgnore]
    public float EnergyLossOnObstacleHitMaxProperty { get { return energyLossOnObstacleHitMax; } private set { energyLossOnObstacleHitMax = value; } }
    [JsonIgnore]
    public float ServerObstacleHitDifficultyMultiplierProperty { get { return serverObstacleHitDifficultyMultiplier; } private set { serverObstacleHitDifficultyMultiplier = value; } }
    [JsonIgnore]
    public float ServerExperienceMuliplierProperty { get { return serverExperienceMuliplier; } private set { serverExperienceMuliplier = value; } }
    [JsonIgnore]
    public bool TapJoyEnabledProperty { get { return tapJoyEnabled; } private set { tapJoyEnabled = value; } }
    [JsonIgnore]
    public float ChartboostAdsWeightProperty { get { return chartBoostAdsWeight; } private set { chartBoostAdsWeight = value; } }
    // **************************************** //

    private string GetName<T>(T item) where T : class {
        // Reads the properties of type T rather than the item, and returns the name of the first
        // one. .NET does not guarantee the order of GetProperties, and a T with no public
        // properties throws IndexOutOfRangeException.
        return typeof(T).GetProperties()[0].Name;
    }

    private float StringToFloat(string _stringToConvert) {
        // float.Parse uses the current culture, so the decimal separator follows the device
        // locale; null throws ArgumentNullException and malformed text throws FormatException.
        return float.Parse(_stringToConvert);
    }

    private int StringToInt(string _stringToConvert) {
        return int.Parse(_stringToConvert);
    }

    private bool StringToBool(string _stringToConvert) {
        // Accepts only true or false, in any letter case and with surrounding whitespace; anything
        // else throws FormatException.
        return bool.Parse(_stringToConvert);
    }
}
