/*
 * Builds and hands out items: artifact and consumable prototypes are created in code, equipment
 * prototypes are read from a CSV resource, and all three are kept in dictionaries keyed by id.
 * Init must run before any lookup, since the dictionaries stay null until then, and it needs
 * StringsFactory already loaded because item constructors fetch their names and descriptions from
 * it. GetItem, GetArtifact, GetEquipment and GetRandomArtifact return new objects built from the
 * prototypes, so callers can change what they get without touching the shared templates. AddIcon
 * instantiates an item's icon prefab under an NGUI parent and lifts its widgets above that parent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class ItemFactory : Singleton<ItemFactory>
{
    /// <summary>
    /// Resources path prefix for icon prefabs; AddIcon appends the sprite name, so "EssenceGreen"
    /// loads Prefabs/Items/EssenceGreen.
    /// </summary>
    public const string ITEM_ICON_DIR = "Prefabs/Items/";

    /// <summary>
    /// Prototype tables keyed by item id; lookups return copies built from these entries rather
    /// than the entries themselves.
    /// </summary>
    public Dictionary<string, Artifact> artifacts;
    public Dictionary<string, InventoryItem> consumables;
    public Dictionary<string, Equipment> equipments;

    public ItemFactory()
    {
    }

    /// <summary>
    /// All three tables must be filled before GetItem runs, because it may read each of them in
    /// turn.
    /// </summary>
    public void Init()
    {
        InitArtifacts();
        InitConsumables();
        ParseEquipments();
    }

    public void ParseEquipments()
    {
        // Replaced on every call, so parsing again discards earlier entries instead of adding
        // duplicates.
        equipments = new Dictionary<string, Equipment>();

        // If the resource is missing or not a TextAsset, asset is null and reading asset.text
        // throws.
        TextAsset asset = Resources.Load("InputFiles/Equipments") as TextAsset;
        CsvHandler.CsvAssetReader reader = new CsvHandler.CsvAssetReader(asset.text);
        CsvHandler.CsvRow row = new CsvHandler.CsvRow();

        bool firstRow = true;
        bool rowRead = false;
        int rowCount = 0;
        while (reader.ReadRow(row))
        {
            // Built before rowCount is incremented, so the header is row 0 and the first data row
            // is reported as row 1.
            string descSpecifier = "InputFiles/Equipments: Row " + rowCount;
            rowCount++;
            
            // Skip header row
            if (firstRow)
            {
                firstRow = false;
                continue;
            }

            // Skip empty rows
            if (row.Count == 0 || string.IsNullOrEmpty(((string) row[0]).Trim()))
            {
                continue;
            }

            Equipment equipment = new Equipment();
            equipment.id = reader.ReadColWithCheck((string) row[0], "id", descSpecifier);
            // The display name is the raw id, not a looked-up string, unlike items built through
            // the InventoryItem id constructor.
            equipment.name = equipment.id;
            equipment.description = reader.ReadColWithCheck((string) row[1], "description", descSpecifier);
            equipment.spriteName = reader.ReadColWithCheck((string) row[2], "icon", descSpecifier);
            equipment.equipType = reader.ReadColWithCheck((string) row[3], "equipType", descSpecifier);
            // Invariant culture makes "1.5" parse as one and a half on any device locale; text
            // that is not a number throws FormatException.
            equipment.tier = float.Parse(reader.ReadColWithCheck((string) row[4], "tier", descSpecifier), CultureInfo.InvariantCulture);
            equipment.bonus = new Dictionary<string, float>();

            // Cells from index 5 on are read as name/value pairs: a row ending in Hp, 10, Tap, 2
            // gives bonus {Hp: 10, Tap: 2}, which Equipment.Resolve later applies. A repeated
            // bonus name in one row makes Dictionary.Add throw.
            for (int i = 5; i < row.Count; i=i+2)
            {
                string bonusName = reader.ReadColWithCheck((string) row[i], "bonus name", descSpecifier);
                float bonusValue = float.Parse(reader.ReadColWithCheck((string) row[i + 1], "bonus name", descSpecifier), CultureInfo.InvariantCulture);
                equipment.bonus.Add(bonusName, bonusValue);
            }

            // An id already used by an earlier row makes Add throw ArgumentException, which stops
            // the parse.
            equipments.Add(equipment.id, equipment);
            rowRead = true;
        }
        
        // Fires when the file had only a header or only skipped rows.
        if (!rowRead)
        {
            Debug.LogError("No data read for ParseEquipments! Please check the file 'InputFiles/Equipments'.");
        }
    }

    public void InitConsumables()
    {
        // Consumables are plain InventoryItem prototypes with no resolve routine; each dictionary
        // key repeats the id given to the constructor.
        consumables = new Dictionary<string, InventoryItem>();
        
        // The sigil keeps the defaults: not stackable and a gold cost of 0.
        InventoryItem sigil = new InventoryItem("ITEM_BCLAN_SIGIL");
        sigil.spriteName = "PotionQuicken";
        consumables.Add("ITEM_BCLAN_SIGIL", sigil);

        InventoryItem greenEssence = new InventoryItem("ITEM_NATURE_ESSENCE");
        greenEssence.stackable = true;
        greenEssence.goldCost = 1;
        greenEssence.spriteName = "EssenceGreen";
        consumables.Add("ITEM_NATURE_ESSENCE", greenEssence);
        
        InventoryItem darkEssence = new InventoryItem("ITEM_DEEP_ESSENCE");
        darkEssence.stackable = true;
        darkEssence.goldCost = 1;
        darkEssence.spriteName = "EssenceDark";
        consumables.Add("ITEM_DEEP_ESSENCE", darkEssence);
        
        InventoryItem blueEssence = new InventoryItem("ITEM_THOUGHT_ESSENCE");
        blueEssence.stackable = true;
        blueEssence.goldCost = 1;
        blueEssence.spriteName = "EssenceBlue";
        consumables.Add("ITEM_THOUGHT_ESSENCE", blueEssence);
        
        InventoryItem yellowEssence = new InventoryItem("ITEM_ENERGY_ESSENCE");
        yellowEssence.stackable = true;
        yellowEssence.goldCost = 1;
        yellowEssence.spriteName = "EssenceYellow";
        consumables.Add("ITEM_ENERGY_ESSENCE", yellowEssence);

        InventoryItem hoppingCrow = new InventoryItem("RUNE_HOPPING_CROW");
        hoppingCrow.stackable = true;
        hoppingCrow.goldCost = 1;
        hoppingCrow.spriteName = "RuneHoppingCrow";
        consumables.Add("RUNE_HOPPING_CROW", hoppingCrow);
        
        InventoryItem novisse = new InventoryItem("RUNE_NOVISSE");
        novisse.stackable = true;
        novisse.goldCost = 1;
        novisse.spriteName = "RuneNovisse";
        consumables.Add("RUNE_NOVISSE", novisse);
        
        InventoryItem wadjet = new InventoryItem("RUNE_WADJET");
        wadjet.stackable = true;
        wadjet.goldCost = 1;
        wadjet.spriteName = "RuneWadjet";
        consumables.Add("RUNE_WADJET", wadjet);
        
        InventoryItem springSentry = new InventoryItem("RUNE_SPRING_SENTRY");
        springSentry.stackable = true;
        springSentry.goldCost = 1;
        springSentry.spriteName = "RuneSpringSentry";
        consumables.Add("RUNE_SPRING_SENTRY", springSentry);
        
        InventoryItem steropes = new InventoryItem("RUNE_STEROPES");
        steropes.stackable = true;
        steropes.goldCost = 1;
        steropes.spriteName = "RuneSteropes";
        consumables.Add("RUNE_STEROPES", steropes);
    }

    public void InitArtifacts()
    {
        // Artifact prototypes carry base values; each "+" id is a separate entry, usually with a
        // larger value, and for the curse glyph a different artifact class.
        artifacts = new Dictionary<string, Artifact>();
        
        PartyDpsArtifact swordGlyph = new PartyDpsArtifact("ARTIFACT_SWORD_GLYPH");
        swordGlyph.addDps = 2;
        swordGlyph.spriteName = "ArtifactSword1";
        artifacts.Add("ARTIFACT_SWORD_GLYPH", swordGlyph);
        
        PartyDpsArtifact swordGlyphPlus = new PartyDpsArtifact("ARTIFACT_SWORD_GLYPH+");
        swordGlyphPlus.addDps = 3;
        swordGlyphPlus.spriteName = "ArtifactSword2";
        artifacts.Add("ARTIFACT_SWORD_GLYPH+", swordGlyphPlus);
        
        ResourceArtifact wealthGlyph = new ResourceArtifact("ARTIFACT_WEALTH_GLYPH");
        wealthGlyph.resourcName = "Gold";
        wealthGlyph.resourceMultiplier = 0.5f;
        wealthGlyph.spriteName = "ArtifactHand1";
        artifacts.Add("ARTIFACT_WEALTH_GLYPH", wealthGlyph);
        
        ResourceArtifact wealthGlyphPlus = new ResourceArtifact("ARTIFACT_WEALTH_GLYPH+");
        wealthGlyphPlus.resourcName = "Gold";
        wealthGlyphPlus.resourceMultiplier = 1f;
        wealthGlyphPlus.spriteName = "ArtifactHand2";
        artifacts.Add("ARTIFACT_WEALTH_GLYPH+", wealthGlyphPlus);
        
        TapDamageArtifact fingerGlyph = new TapDamageArtifact("ARTIFACT_FINGER_GLYPH");
        fingerGlyph.addTapdamage = 0.25f;
        fingerGlyph.spriteName = "ArtifactFinger1";
        artifacts.Add("ARTIFACT_FINGER_GLYPH", fingerGlyph);
        
        TapDamageArtifact fingerGlyphPlus = new TapDamageArtifact("ARTIFACT_FINGER_GLYPH+");
        fingerGlyphPlus.addTapdamage = 20;
        fingerGlyphPlus.spriteName = "ArtifactFinger2";
        artifacts.Add("ARTIFACT_FINGER_GLYPH+", fingerGlyphPlus);
        
        ReduceBoostArtifact manaBurn = new ReduceBoostArtifact("ARTIFACT_MANA_BURN");
        manaBurn.reduction = 1;
        manaBurn.spriteName = "ArtifactManaBurn1";
        artifacts.Add("ARTIFACT_MANA_BURN", manaBurn);
        
        ReduceBoostArtifact manaBurnPlus = new ReduceBoostArtifact("ARTIFACT_MANA_BURN+");
        manaBurnPlus.reduction = 2;
        manaBurnPlus.spriteName = "ArtifactManaBurn2";
        artifacts.Add("ARTIFACT_MANA_BURN+", manaBurnPlus);
        
        StartingBoostArtifact manaOrb = new StartingBoostArtifact("ARTIFACT_MANA_ORB");
        manaOrb.startingBoost = 5;
        manaOrb.spriteName = "ArtifactManaOrb1";
        artifacts.Add("ARTIFACT_MANA_ORB", manaOrb);
        
        StartingBoostArtifact manaOrbPlus = new StartingBoostArtifact("ARTIFACT_MANA_ORB+");
        manaOrbPlus.startingBoost = 8;
        manaOrbPlus.spriteName = "ArtifactManaOrb2";
        artifacts.Add("ARTIFACT_MANA_ORB+", manaOrbPlus);
        
        BoostExpArtifact syphonGlyph = new BoostExpArtifact("ARTIFACT_SYPHON_GLYPH");
        syphonGlyph.addBoost = 0.2f;
        syphonGlyph.spriteName = "ArtifactChaos1";
        artifacts.Add("ARTIFACT_SYPHON_GLYPH", syphonGlyph);
        
        CritDamageArtifact critGlyph = new CritDamageArtifact("ARTIFACT_CRIT_GLYPH");
        critGlyph.addCrit = 8;
        critGlyph.spriteName = "ArtifactCritical1";
        artifacts.Add("ARTIFACT_CRIT_GLYPH", critGlyph);

        PartyHpArtifact heartGlyph = new PartyHpArtifact("ARTIFACT_HEART_GLYPH");
        heartGlyph.addHp = 5;
        heartGlyph.spriteName = "ArtifactTree1";
        artifacts.Add("ARTIFACT_HEART_GLYPH", heartGlyph);
        
        BattleHealArtifact healGlyph = new BattleHealArtifact("ARTIFACT_HEAL_GLYPH");
        healGlyph.addRegen = 3;
        healGlyph.spriteName = "ArtifactTree1";
        artifacts.Add("ARTIFACT_HEAL_GLYPH", healGlyph);
        
        RegenArtifact regenArtifact = new RegenArtifact("ARTIFACT_TROLL_GLYPH");
        regenArtifact.baseHeal = 1.5f;
        regenArtifact.waitTime = 15f;
        regenArtifact.spriteName = "ArtifactChaos1";
        artifacts.Add("ARTIFACT_TROLL_GLYPH", regenArtifact);

        EncounterArtifact chaosArtifact = new EncounterArtifact("ARTIFACT_CHAOS_GLYPH");
        chaosArtifact.encounterCoef = 1;
        chaosArtifact.spriteName = "ArtifactChaos1";
        artifacts.Add("ARTIFACT_CHAOS_GLYPH", chaosArtifact);

        EncounterArtifact orderArtifact = new EncounterArtifact("ARTIFACT_ORDER_GLYPH");
        orderArtifact.encounterCoef = -1;
        orderArtifact.spriteName = "ArtifactHeaven1";
        artifacts.Add("ARTIFACT_ORDER_GLYPH", orderArtifact);

        AttackSpeedArtifact attackSpeedArtifact = new AttackSpeedArtifact("ARTIFACT_QUICKEN_GLYPH");
        attackSpeedArtifact.reduction = 0.05f;
        attackSpeedArtifact.spriteName = "ArtifactSpeed1";
        artifacts.Add("ARTIFACT_QUICKEN_GLYPH", attackSpeedArtifact);

        EnemyHpArtifact hpArtifact = new EnemyHpArtifact("ARTIFACT_CURSE_GLYPH");
        hpArtifact.reduction = 0.05f;
        hpArtifact.spriteName = "ArtifactChaos1";
        artifacts.Add("ARTIFACT_CURSE_GLYPH", hpArtifact);

        BossHpArtifact bossArtifact = new BossHpArtifact("ARTIFACT_CURSE_GLYPH+");
        bossArtifact.reduction = 0.03f;
        bossArtifact.spriteName = "ArtifactChaos1";
        artifacts.Add("ARTIFACT_CURSE_GLYPH+", bossArtifact);

        LessDamageArtifact shieldArtifact = new LessDamageArtifact("ARTIFACT_SHIELD_GLYPH");
        shieldArtifact.lessDamage = 0.25f;
        shieldArtifact.spriteName = "ArtifactShield1";
        artifacts.Add("ARTIFACT_SHIELD_GLYPH", shieldArtifact);
    }

    /// <summary>
    /// Tags a random artifact copy with its encounter; int Random.Range excludes its upper bound,
    /// so the result is 1 to 50 inclusive.
    /// </summary>
    public Artifact MinorArtifactSummon()
    {
        Artifact artifact = GetRandomArtifact();
        
        artifact.encounter = UnityEngine.Random.Range(1, 51); //(1st encounter -> 50th encounter) of the mission
        
        return artifact;
    }

    /// <summary>
    /// Chooses a uniform index and walks the dictionary to it, since a Dictionary has no positional
    /// indexer; with the 21 artifacts set up in InitArtifacts, Range(0, 21) yields 0 to 20. Returns
    /// null when the table is empty, otherwise a copy so the prototype itself is not handed out.
    /// </summary>
    public Artifact GetRandomArtifact()
    {
        if (artifacts.Count == 0)
        {
            return null;
        }

        int random = UnityEngine.Random.Range(0, artifacts.Count);
        int count = 0;
        Artifact artifact = null;
        
        foreach (KeyValuePair<string, Artifact> pair in artifacts)
        {
            if (count == random)
            {
                artifact = pair.Value;
                break;
            }
            
            count++;
        }

        return artifact.Copy();
    }

    /// <summary>
    /// Looks in artifacts, then equipments, then consumables, so an id present in more than one
    /// table resolves to the first match; an unknown id returns null.
    /// </summary>
    public InventoryItem GetItem(string id)
    {
        if (artifacts.ContainsKey(id))
        {
            return GetArtifact(id);
        }

        if (equipments.ContainsKey(id))
        {
            return GetEquipment(id);
        }

        if (consumables.ContainsKey(id))
        {
            InventoryItem cons = consumables[id];

            // A fresh item built from the id re-reads name and description from StringsFactory,
            // then takes the prototype's stack, cost and sprite settings.
            InventoryItem item = new InventoryItem(id);
            item.stackable = cons.stackable;
            item.goldCost = cons.goldCost;
            item.spriteName = cons.spriteName;

            // A copied delegate still targets whatever object the prototype's routine was bound
            // to.
            if (cons.ResolveRoutine != null)
            {
                item.ResolveRoutine = cons.ResolveRoutine;
            }

            return item;
        }

        return null;
    }

    public Equipment GetEquipment(string id)
    {
        // The indexer throws KeyNotFoundException for an unknown id; GetItem checks ContainsKey
        // before calling.
        Equipment eq = equipments[id];
        
        Equipment equipment = new Equipment();
        equipment.id = eq.id;
        equipment.name = eq.name;
        equipment.description = eq.description;
        equipment.spriteName = eq.spriteName;
        equipment.equipType = eq.equipType;
        equipment.tier = eq.tier;
        // A new bonus dictionary keeps edits to the copy's bonuses out of the prototype.
        equipment.bonus = new Dictionary<string, float>();
        
        foreach (var pair in eq.bonus)
        {
            equipment.bonus.Add(pair.Key, pair.Value);
        }
        
        return equipment;
    }

    public Artifact GetArtifact(string id)
    {
        // Throws KeyNotFoundException for an unknown id; the result comes from the prototype's
        // Copy.
        return artifacts[id].Copy();
    }

    /// <summary>
    /// Loads the icon prefab named by spriteName, falling back to Prefabs/Items/Default when none
    /// loads, adds it under parent with NGUITools, multiplies its local x and y scale by the given
    /// factors, and, when parent has a UIWidget, renumbers the icon's child widgets to draw above
    /// it.
    /// </summary>
    public GameObject AddIcon(string spriteName, GameObject parent, float xScale = 1f, float yScale = 1f)
    {
        GameObject iconPrefab = Resources.Load(ITEM_ICON_DIR + spriteName) as GameObject;
        if (iconPrefab == null)
        {
            iconPrefab = Resources.Load("Prefabs/Items/Default") as GameObject;
        }
        GameObject icon = NGUITools.AddChild(parent, iconPrefab);
        Vector3 localScale = icon.transform.localScale;
        localScale.x = localScale.x * xScale;
        localScale.y = localScale.y * yScale;
        icon.transform.localScale = localScale;
        UIWidget widget = parent.GetComponent<UIWidget>();
        if (widget != null)
        {
            // 0 stands for no value yet, so the first child widget found sets it.
            int smallestDepth = 0;
            // Iterating a Transform visits only its direct children, so deeper widgets keep their
            // depths.
            foreach (Transform child in icon.transform)
            {
                UIWidget childWidget = child.GetComponent<UIWidget>();
                if (childWidget != null)
                {
                    smallestDepth = (smallestDepth == 0 || (childWidget.depth < smallestDepth)) ? childWidget.depth :
                            smallestDepth;
                }
            }
            foreach (Transform child in icon.transform)
            {
                UIWidget childWidget = child.GetComponent<UIWidget>();
                if (childWidget != null)
                {
                    // Shifts children to start 10 above the parent while keeping their spacing:
                    // parent depth 5 and child depths 3 and 4 give 15 and 16.
                    childWidget.depth = widget.depth + 10 + (childWidget.depth - smallestDepth);
                }
            }
        }

        return icon;
    }
}
