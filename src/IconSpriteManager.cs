/*
 * Builds a lookup from the Resources CSV "InputFiles/Sprites" once, in the constructor. The
 * trimmed first column is the key and the trimmed second column is the sprite name. Empty rows are
 * skipped, and a repeated key makes Dictionary.Add throw. GetSprite returns null for empty or
 * unknown names.
 */
using UnityEngine;
using CsvHandler;
using System.Collections.Generic;

public class IconSpriteManager : Singleton<IconSpriteManager> {
    TextAsset spriteCsv;
    Dictionary<string, string> spriteList;
    CsvAssetReader csvReader;

    public IconSpriteManager() {
        spriteList = new Dictionary<string, string>();
        spriteCsv = Resources.Load("InputFiles/Sprites") as TextAsset;
        csvReader = new CsvAssetReader(spriteCsv.text);
        ReadFile();
    }

    void ReadFile() {
        var row = new CsvRow();

        while (csvReader.ReadRow(row)) {
            if (row.Count == 0)
                continue;
            spriteList.Add(((string)row[0]).Trim(), ((string)row[1]).Trim());
        }
    }

    public string GetSprite(string name) {
        if(!string.IsNullOrEmpty(name) && spriteList.ContainsKey(name))
            return spriteList[name];
        else
            return null;
    }
}
