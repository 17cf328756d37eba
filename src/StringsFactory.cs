/*
 * Loads key/value text from the CSV resource InputFiles/Strings into one dictionary when the
 * component wakes, and serves lookups by key with optional {0}, {1} placeholder substitution.
 * Every lookup reads that single dictionary whatever the system language; the language is kept
 * only for log messages. A missing key is logged and answered with an empty string instead of
 * throwing.
 */
using UnityEngine;
using System.Collections.Generic;

public class StringsFactory : Singleton<StringsFactory> 
{
    public const string RESOURCE_EXP = "Exp";
    public const string RESOURCE_BOOST = "Boost";
    public const string RESOURCE_GOLD = "Gold";
    public const string RESOURCE_ENERGY = "Energy";
    public const string TREASURE_STAMINA = "Regain Stamina";

    public const string SKILL_EXCALIBUR = "SKILL_EXCALIBUR";
    public const string SKILL_TORMENTOR = "SKILL_TORMENTOR";
    public const string SKILL_RAVEN = "SKILL_RAVEN";
    public const string SKILL_FIREBALL = "SKILL_FIREBALL";
    public const string SKILL_STRIKE = "SKILL_STRIKE";
    public const string SKILL_AX = "SKILL_AX";
    public const string SKILL_THOUSANDARROW = "SKILL_THOUSANDARROW";
    public const string SKILL_MULTIPLY_DAMAGE = "SKILL_MULTIPLY_DAMAGE";
    public const string SKILL_MULTIPLY_TAP = "SKILL_MULTIPLY_TAP";
    public const string SKILL_AUTOTAP = "SKILL_AUTOTAP";
    public const string SKILL_LASTING_BURN = "SKILL_LASTING_BURN";
    public const string SKILL_MULTIPLY_REWARD = "SKILL_MULTIPLY_REWARD";
    public const string SKILL_REGEN = "SKILL_REGEN";
    public const string SKILL_EMPOWER = "SKILL_EMPOWER";
    public const string SKILL_HEAL = "SKILL_HEAL";
    public const string SKILL_REDUCE_COOLDOWN = "SKILL_REDUCE_COOLDOWN";

    public const string IAP_SKILL_3XEXP = "IAP_SKILL_3XEXP";
    public const string IAP_SKILL_3XBOOST = "IAP_SKILL_3XBOOST";
    public const string IAP_SKILL_3XGOLD = "IAP_SKILL_3XGOLD";
    public const string IAP_SKILL_MONSTER_DEDUCT = "IAP_SKILL_MONSTER_DEDUCT";
    
    SystemLanguage language;

    Dictionary<string, string> en;

    CsvHandler.CsvAssetReader csvReader;

    /// <summary>
    /// Lookups need this Awake to have run; a missing or non-text resource leaves asset null and
    /// throws here.
    /// </summary>
    void Awake()
    {
        language = Application.systemLanguage;

        en = new Dictionary<string, string>();
        
        TextAsset asset = Resources.Load("InputFiles/Strings") as TextAsset;
        csvReader = new CsvHandler.CsvAssetReader(asset.text);

        ReadFile();
    }

    public void ReadFile()
    {
        CsvHandler.CsvRow row = new CsvHandler.CsvRow();

        bool firstRow = true;
        bool rowRead = false;
        int rowCount = 0;
        while (csvReader.ReadRow(row))
        {
            // Numbered before the increment, so the header is row 0.
            string descSpecifier = "InputFiles/Strings: Row " + rowCount;

			rowCount++;

            // Rows without cells are skipped before the header check, so a leading empty row is
            // not taken as the header.
            if (row.Count == 0)
            {
                continue;
            }

            string id = (string) row[0];

            if (firstRow)
            {
                firstRow = false;

                continue;
            }

            // Skip empty rows
            if (string.IsNullOrEmpty(id.Trim()))
            {
                continue;
            }

            // Column 0 is the key and column 1 the text.
            string name = csvReader.ReadColWithCheck((string) row[0], "key", descSpecifier);
            string value = csvReader.ReadColWithCheck((string) row[1], "value", descSpecifier);

            // A key repeated in the file makes Add throw ArgumentException, ending the load.
            en.Add(name, value);
            
            rowRead = true;
        }
        
        if (!rowRead)
        {
            Debug.LogError("No data read for StringsFactory.ReadFile! Please check the file 'InputFiles/Strings'.");
        }
    }

    /// <summary>
    /// Returns the text as stored, with any {0}-style placeholders left in place.
    /// </summary>
    public string GetString(string key)
    {
        if (en.ContainsKey(key))
        {
            return en[key];
        }

        Debug.Log("No string found: " + language.ToString()  + " " + key);
        
        return string.Empty;
    }

    /// <summary>
    /// Replaces "{i}" with modifiers[i] for each index: "Heals {0} every {1}s" with ["1.5", "15"]
    /// becomes "Heals 1.5 every 15s". Placeholders past the end of the array stay as written, extra
    /// modifiers are unused, and a null modifiers array throws.
    /// </summary>
    public string GetString(string key, string[] modifiers)
    {
        if (en.ContainsKey(key))
        {
            string result = en[key];
            
            for (int i = 0; i < modifiers.Length; i++)
            {
                string target = "{" + i + "}";
                result = result.Replace(target, modifiers[i]);
            }
            return result;
        }
        Debug.Log("No string found: " + language.ToString()  + " " + key);

        return string.Empty;
    }
}
