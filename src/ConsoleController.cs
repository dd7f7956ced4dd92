/*
 * Implements a debug console's command set. A typed line is split on spaces, its first token picks
 * a handler from a name-to-delegate table, and the handler gets all tokens and returns the reply
 * text, where an empty string means success. Handlers parse and range-check arguments through
 * shared helpers that return either an error message or an empty string. They then act on game
 * systems reached through StaticTagFinder and other static managers, Unity scene searches or
 * engine settings. A few fields carry toggle state between calls, so repeated calls of the same
 * command can alternate behaviour. The table is filled in the constructor, which must run before
 * ForwardCommand is used.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class ConsoleController
{
    /// <summary>
    /// Public flag flipped by the enabledebugs command; it starts true, so the first enabledebugs
    /// call turns it off.
    /// </summary>
    public bool EnableKeyboardDebugs = true;

    /// <summary>
    /// Shared reply strings returned by several handlers when arguments are missing, unparsable or
    /// out of range.
    /// </summary>
    const string FORMAT_ERROR = "Format error";
    const string PARSE_ERROR = "Parse error";
    const string POSITIVE_ERROR = "This value should be positive.";
    const string NOT_NEGATIVE_ERROR = "This value should be not negative.";
    const string VALUE_OUTSIDE_BORDERS = "Value is outside requested borders";

    /// <summary>
    /// Maps lowercase command names to handlers; filled once in the constructor and read by
    /// ForwardCommand and GetAvailableCommands.
    /// </summary>
    Dictionary<string, Command> _commands;
    /// <summary>
    /// Phase of debugai: false means the next call enables debugging, true means the next call
    /// clears it.
    /// </summary>
    private bool _clearNow;
    /// <summary>
    /// Lazily built text of weather states; null until GetWeatherStates first runs, then reused by
    /// every later call.
    /// </summary>
    private string weathersCached_ = null;
    /// <summary>
    /// Free camera component created on the first freecam call and kept, so later calls only enable
    /// or disable it.
    /// </summary>
    private EditorFreeCamera _freeCam;
    /// <summary>
    /// Whether freecam is active; camspeed also reads it to choose which speed to change.
    /// </summary>
    private bool _isFreeCamOn;
    /// <summary>
    /// Both highlight flags start true, so the first hl_char or hl_enemy call switches highlighting
    /// off.
    /// </summary>
    private bool _isHighlightCharacterOn = true; 
    private bool _isHighlightEnemyOn = true;

    public ConsoleController()
    {
        // Keys are lowercase because ForwardCommand lowercases the typed name before lookup; with
        // indexer initializer syntax a repeated key would replace the earlier handler rather than
        // throw.
        _commands = new Dictionary<string, Command>
        {
            ["additem"] = AddItem,
            ["items"] = PrintItemsInfo,
            ["rmitem"] = RemoveItem,
            ["sp_b"] = SpawnBuild,
            ["buildings"] = PrintBuildingsInfo,
            ["c_god"] = SetGodMode,
            ["c_tp"] = Teleport,
            ["debugids"] = DebugId,
            ["debugnavmesh"] = DebugNavmesh,
            ["ch_alert"] = SetAlertLevel,
            ["ch_stat"] = ChangeStatistic,
            ["ch_time"] = ChangeTime,
            ["ch_w"] = SetWeather,
            ["sp_en"] = SpawnEnemy,
            ["killai"] = KillAi,
            ["debugai"] = DebugAi,
            ["shownavmesh"] = ShowNavmesh,
            ["enabledebugs"] = EnableDebugs,
            ["ui"] = ShowOrHideUi,
            ["fow"] = ShowOrHideFow,
            ["fog_density"] = SetFogDensity,
            ["fog_density_freeze"] = SetFogFreezeDensity,
            ["timescale"] = ChangeTimescale,
            ["freecam"] = EnableOrDisableFreecam,
            ["enablepause"] = EnablePauseButton,
            ["camspeed"] = SetCampSpeed,
            ["cursor"] = SetCursorVisibility,
            ["ngunlock"] = UnlockNgPlusCharacter,
            ["lodbias"] = SetLodBias,
            ["hl_char"] = SetHighlightCharacter,
            ["hl_enemy"] = SetHighlightEnemy,
            ["stone"] = SpanwStones,
            ["help"] = Help,
        };
    }
    /// <summary>
    /// Runs one console line and returns the reply. The name token stays at index 0 of the array
    /// handed to the handler, so handlers read their arguments from index 1. For example "additem 5
    /// 3" becomes ["additem","5","3"] and calls AddItem. Splitting an empty string yields one empty
    /// token, so the length check passes and such input gets the unknown-command reply.
    /// </summary>
    public string ForwardCommand(string text)
    {
        // Consecutive spaces produce empty tokens, and those count toward args.Length in every
        // handler.
        string[] textArray = text.Split(' ');
        Debug.LogFormat("Command console: {0}.", text);

        Command commandInvoke;
        if (textArray.Length > 0 && _commands.TryGetValue(textArray[0].ToLower(), out commandInvoke))
            return commandInvoke.Invoke(textArray);

        return "Unknown command";
    }

    /// <summary>
    /// Returns every command name that contains subCommand as a case-sensitive substring, each
    /// followed by a space; for example "sp_" yields sp_b and sp_en. An empty subCommand matches
    /// every name.
    /// </summary>
    public string GetAvailableCommands(string subCommand)
    {
        string result = string.Empty;

        foreach (var command in _commands.Keys)
            if (command.Contains(subCommand))
                result += command + " ";

        // With no match the string stays empty, so a fixed message replaces it.
        if (result.Equals(string.Empty))
            result = "Nothing found.";

        return result;
    }

    /// <summary>
    /// additem &lt;ID&gt; [amount]: checks the ID against the item database. It adds to the current
    /// inventory when that inventory has a free slot, and otherwise drops the item in a pile near
    /// the selected character. The word all skips parsing and adds every database item instead.
    /// </summary>
    private string AddItem(string[] args)
    {
        if (args.Length < 2)
            return FORMAT_ERROR;

        if (args[1].ToLower().Equals("help"))
            return "HELP: Add item to inventory. Syntax: additem <ID> [amount=1]";
        
        if (args[1].ToLower().Equals("all"))
        {
            AddAllItemsToCurrentInventory();
            return string.Empty;
        }
        
        int itemID;
        string result = TryGetIntValue(args[1], out itemID, "ID");
        if (!result.Equals(string.Empty)) return result;

        bool isThereItem = StaticTagFinder.ItemDatabase.Items.Exists(item => item.Id.Equals(itemID));
        if (!isThereItem) return string.Format("Argument error: item with ID <{0}> doesn't exist in database.", itemID);

        int amount = 1;

        // The amount is read only when exactly three tokens are given; with four or more tokens it
        // stays 1.
        if (args.Length.Equals(3))
        {
            // The lambda reads amount after TryGetIntValue has written it through the out
            // parameter, so it tests the parsed value.
            result = TryGetIntValueWithCondition(args[2], out amount, "amount", () => amount > 0, POSITIVE_ERROR);
            if (!result.Equals(string.Empty)) return result;
        }

        Inventory inventory = GetCurrentInventory();

        // Only a free slot is checked here, and the whole amount goes into one AddItem call.
        if (inventory.HaveFreeSlot())
        {
            inventory.AddItem(itemID, amount);
            // Re-initialising the inventory window refreshes what it shows after the change.
            StaticTagFinder.WindowsManager.UiWindowCommonInventory.Init(inventory);
        }
        else
        {
            // A one-element list goes to the pile helper with useMaxStack false, so the pile
            // receives the requested amount rather than a full stack.
            List<Item> itemToSpawn = new List<Item>() { StaticTagFinder.ItemDatabase.Items.Find(x => x.Id == itemID) };
            TrySpawnPilesWithItems(itemToSpawn, false, amount);
        }

        return string.Empty;
    }

    /// <summary>
    /// Scavenge mode targets the selected character's backpack; every other mode targets the common
    /// inventory.
    /// </summary>
    private Inventory GetCurrentInventory()
    {
        if (StaticTagFinder.GameModeManager.ActualMode == GameMode.Scavenge)
            return StaticTagFinder.UnitsManager.SelectedCharacter.Equipment.Backpack;
        return StaticTagFinder.CommonInventory.Inventory;
    }

    /// <summary>
    /// Adds one full stack of each database item while free slots remain. Items that find no slot
    /// are collected and then placed into piles around the selected character. The window is
    /// refreshed even when some items went to piles.
    /// </summary>
    private void AddAllItemsToCurrentInventory()
    {
        Inventory inventory = GetCurrentInventory();
        var itemsToSpawn = new List<Item>();
            
        foreach (Item item in StaticTagFinder.ItemDatabase.Items)
        {
            if (inventory.HaveFreeSlot())
            {
                inventory.AddItem(item.Id, item.MaxStack);
            }
            else
            {
                itemsToSpawn.Add(item);
            }
        }

        if (itemsToSpawn.Count > 0)
            TrySpawnPilesWithItems(itemsToSpawn);
        
        StaticTagFinder.WindowsManager.UiWindowCommonInventory.Init(inventory);
    }

    /// <summary>
    /// Consumes itemsToSpawn from the front and creates piles until the list is empty, so the
    /// caller's list ends up emptied. The do-while creates at least one pile even if the list
    /// starts empty. Each pile is filled while it reports a free slot and items remain, and the
    /// next pile gets a fresh random offset.
    /// </summary>
    private void TrySpawnPilesWithItems(List<Item> itemsToSpawn, bool useMaxStack = true, int amount = 1)
    {
        do
        {
            PileBaseData pileData = GetPileBaseDataInSelectedCharacterPositionWithRandomXZOffset();
            PileObject pile = StaticTagFinder.IODatabase.InstantiatePile(pileData);
            
            while (pile.Inventory.HaveFreeSlot())
            {
                if (itemsToSpawn.Count > 0)
                {
                    var item = itemsToSpawn[0];
                    // useMaxStack true gives a full stack per item, as
                    // AddAllItemsToCurrentInventory needs; false uses the single amount passed
                    // from additem.
                    pile.Inventory.AddItem(item.Id, useMaxStack ? item.MaxStack : amount);
                    itemsToSpawn.RemoveAt(0);
                }
                else
                    break;
            }

            // Each pile sends the selected character to work on it right after it is filled.
            pile.SendSelectedCharacterToWork();
        } while (itemsToSpawn.Count > 0);
    }

    /// <summary>
    /// Builds data for a pile with a hidden model and a visible button. The pile is marked as
    /// already looted, has an empty random loot list, uses the selected game layer mask, and sits
    /// within 10 units on X and Z of the selected character.
    /// </summary>
    private PileBaseData GetPileBaseDataInSelectedCharacterPositionWithRandomXZOffset()
    {
        PileBaseData pileData = new PileBaseData
        {
            ShowModelAtStart = false,
            ShowButtonAtStart = true,
            ModelId = 9,
            Items = new List<RandomValue>(),
            Position = GetSelectedCharacterPositionWithRandomXZOffset(10),
            AlreadyLooted = true,
            LayerMask = StaticTagFinder.StartingGameSettingsManager.StartingGameSettings.SelectedGameLayerInLayerMask
        };
        return pileData;
    }

    /// <summary>
    /// Keeps the character's height and shifts X and Z independently; with offset 10, each axis
    /// moves by a value in [-10, 10].
    /// </summary>
    private SiegeVector3 GetSelectedCharacterPositionWithRandomXZOffset(float offset = 10f)
    {
        Vector3 actualCharaPos = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position;
        return new SiegeVector3(actualCharaPos.x + GetRandomOffsetNumber(offset), actualCharaPos.y, actualCharaPos.z + GetRandomOffsetNumber(offset));
    }

    /// <summary>
    /// Random.Range with a float maximum uses the float overload, so randomValue lies in [0,
    /// maxIncludedValue] inclusive. Range(0, 2) uses the integer overload and returns 0 or 1, which
    /// gives an even chance of flipping the sign. With canBeNegative false the result is never
    /// negative.
    /// </summary>
    private float GetRandomOffsetNumber(float maxIncludedValue, bool canBeNegative = true)
    {
        float randomValue = UnityEngine.Random.Range(0, maxIncludedValue);
        bool isNegative = canBeNegative ? UnityEngine.Random.Range(0, 2) == 0 : false;

        return isNegative ? -randomValue : randomValue;
    }

    /// <summary>
    /// rmitem &lt;ID&gt; [amount]: validates the ID against the database and then against the
    /// common inventory. The common inventory is used in every game mode here, unlike additem,
    /// which chooses by mode.
    /// </summary>
    private string RemoveItem(string[] args)
    {
        if (args.Length < 2)
            return FORMAT_ERROR;

        if (args[1].ToLower().Equals("help"))
            return "HELP: Remove item from inventory, if it exist in. Syntax: rmitem <ID> [amount=1]";

        int itemID;
        string result = TryGetIntValue(args[1], out itemID, "ID");
        if (!result.Equals(string.Empty)) return result;

        bool isThereItem = StaticTagFinder.ItemDatabase.Items.Exists(item => item.Id.Equals(itemID));
        if (!isThereItem) return string.Format("Argument error: item with ID <{0}> doesn't exist in database.", itemID);

        int amount = 1;

        // As in AddItem, the amount is parsed only when exactly three tokens are given.
        if (args.Length.Equals(3))
        {
            result = TryGetIntValueWithCondition(args[2], out amount, "amount", () => amount > 0, POSITIVE_ERROR);
            if (!result.Equals(string.Empty)) return result;
        }

        Inventory inventory = StaticTagFinder.CommonInventory.Inventory;

        if (!inventory.Items.Exists(x => x.Id.Equals(itemID)))
            return string.Format("Argument error: item with ID <{0}> doesn't exist in inventory.", itemID);

        inventory.RemoveItemsFromInventory(itemID, amount);
        StaticTagFinder.WindowsManager.UiWindowCommonInventory.Init(inventory);

        return string.Empty;
    }

    /// <summary>
    /// Lists translated item names with their IDs, seven per line: a newline follows indexes 6, 13,
    /// 20 and so on. The result starts and ends with a newline so it stands apart in the console.
    /// </summary>
    private string PrintItemsInfo(string[] args)
    {
        var result = "\n";

        List<Item> items = StaticTagFinder.ItemDatabase.Items;

        for (int i = 0; i < items.Count; i++)
        {
            Item item = items[i];
            result += string.Format("{0}: {1};     ", LanguageManager.Translate(item.Name), item.Id);

            if ((i + 1) % 7 == 0 && i != 0)
                result += "\n";
        }

        return result + "\n";
    }

    /// <summary>
    /// sp_b &lt;ID&gt; needs exactly one argument. The building is spawned, moved to the selected
    /// character and detached from its template object. It then gets base data copied from its own
    /// transform, so the stored position, rotation and scale match where it now stands.
    /// </summary>
    private string SpawnBuild(string[] args)
    {
        if (!args.Length.Equals(2))
            return FORMAT_ERROR;

        if (args[1].ToLower().Equals("help"))
            return "HELP: Spawn build on selected character position. Syntax: sp_b <ID>";

        int buildId;
        string result = TryGetIntValue(args[1], out buildId, "ID");
        if (!result.Equals(string.Empty)) return result;

        if (!StaticTagFinder.IODatabase.AllInteractiveObjectsBaseData.ContainsKey(buildId))
            return string.Format("Argument error. Building with ID <{0}> doesn't exist in database.", buildId);

        var building = StaticTagFinder.IODatabase.SpawnBuildingWithId(buildId);
        building.transform.position = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position;

        building.AttachedTemplateObject = null;

        // The data is built after the move so it records the new position rather than the spawn
        // position.
        InteractiveBaseData baseData = new InteractiveBaseData
        {
            Id = building.BuildingId,
            Position = building.transform.position.ToSiegeVector3(),
            Rotation = building.transform.rotation.ToSiegeQuatenion(),
            Scale = building.transform.localScale.ToSiegeVector3()
        };

        building.SetBaseInteractiveData(baseData, false);

        return string.Empty;
    }

    /// <summary>
    /// Uses the same seven-per-line layout as PrintItemsInfo, but counts with a separate counter
    /// because the dictionary is enumerated, not indexed; names include the tier.
    /// </summary>
    private string PrintBuildingsInfo(string[] args)
    {
        string result = "\n";
        int counter = 0;

        foreach (var pair in StaticTagFinder.IODatabase.AllInteractiveObjectsBaseData)
        {
            result += string.Format("{0}: {1};     ", pair.Value.GetTranslatedNameWithTier(), pair.Key);
            counter++;

            if (counter % 7 == 0)
                result += "\n";
        }

        return result + "\n";
    }

    /// <summary>
    /// c_god with no argument reports the current state. With true or false it sets both the
    /// character's GodMode and its death component's Godmode on every Character-tagged object.
    /// bool.TryParse accepts either word in any casing.
    /// </summary>
    private string SetGodMode(string[] args)
    {
        bool enableGodMode;

        switch (args.Length)
        {
            case 1:
                // The reported state comes from the first Character found; see IsGodModeEnabled.
                return string.Format("current state is <{0}>.", IsGodModeEnabled());

            case 2:
                if (args[1].ToLower().Equals("help"))
                    return "HELP: Manage of god mode for each main character. Type \"c_god\" to see current state or set it manually by \"c_god <true|false>\"";

                bool parseSuccess = bool.TryParse(args[1], out enableGodMode);
                if (!parseSuccess)
                    return "Parse error: try <true|false> instead.";

                // Only this path reaches the loop below, so enableGodMode is always assigned
                // there.
                break;

            default:
                return FORMAT_ERROR;
        }

        // Objects that carry the tag but have no Character component are skipped.
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Character");

        for (int i = 0; i < gos.Length; i++)
        {
            Character chara = gos[i].GetComponent<Character>();

            if (chara != null)
            {
                chara.GodMode = enableGodMode;
                chara.CharacterDie.Godmode = enableGodMode;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Opens an external help document through the operating system's default handler; arguments
    /// are ignored and the console reply is empty.
    /// </summary>
    private string Help(string[] args)
    {
        Process.Start("https://docs.google.com/document/d/CONSOLE_HELP_DOCUMENT_ID");
        
        return string.Empty;
    }

    /// <summary>
    /// Returns the flag of the first tagged object that has a Character component, or false when
    /// none exists.
    /// </summary>
    private bool IsGodModeEnabled()
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Character");
        for (int i = 0; i < gos.Length; i++)
        {
            Character chara = gos[i].GetComponent<Character>();
            if (chara != null)
                return chara.GodMode;
        }

        return false;
    }

    /// <summary>
    /// c_tp ignores its arguments and moves the selected unit to the point under the mouse.
    /// </summary>
    private string Teleport(string[] args)
    {
        StaticTagFinder.MouseController.WarpSelectedUnitToMouseHit();
        return string.Empty;
    }

    /// <summary>
    /// debugids [true|false]: defaults to true, so the bare command turns ID display on.
    /// </summary>
    private string DebugId(string[] args)
    {
        if (args.Length > 1 && args[1].ToLower().Equals("help"))
            return "HELP: Turn on/off id on item tooltip on build. Syntax: debugids [enable=true]";

        bool enableId = true;
        if (args.Length >= 2)
        {
            string result = TryGetBoolValue(args[1], out enableId, "enable");
            if (!result.Equals(string.Empty)) return result;
        }

        UiItemToolTip.ShowDebugId = enableId;

        return string.Empty;
    }

    /// <summary>
    /// Toggles by presence. When no NavmeshDebugger exists, one is created on a new object and
    /// aimed at the selected character; otherwise the existing debugger's whole object is
    /// destroyed.
    /// </summary>
    private string DebugNavmesh(string[] args)
    {
        NavmeshDebugger navmesh = UnityEngine.Object.FindObjectOfType<NavmeshDebugger>();

        if (navmesh == null)
        {
            GameObject go = new GameObject("NavmeshDebugger");
            navmesh = go.AddComponent<NavmeshDebugger>();
            navmesh.SetSelectedCharacterAsTarget = true;
        }
        else
            UnityEngine.MonoBehaviour.Destroy(navmesh.gameObject);

        return string.Empty;
    }

    /// <summary>
    /// ch_alert &lt;level&gt; accepts 0 to 4 inclusive and casts the number straight to AlertLevel;
    /// for example 5 returns the borders message.
    /// </summary>
    private string SetAlertLevel(string[] args)
    {
        if (args.Length < 2)
            return FORMAT_ERROR;

        if (args[1].ToLower().Equals("help"))
            return "HELP: Set alert level to requested. Syntax: ch_alert <level>";

        int level = 0;
        if (args.Length >= 2)
        {
            string result = TryGetIntValueWithCondition(args[1], out level, "level", () => level >= 0 && level <= 4, VALUE_OUTSIDE_BORDERS);
            if (!result.Equals(string.Empty)) return result;
        }

        StaticTagFinder.AlertManager.DebugSetAlertLevel((AlertLevel)level);
        return string.Empty;
    }
    
    /// <summary>
    /// ch_stat takes three forms. With no argument, every playable character gets a statistics list
    /// built for 100. With one number from 0 to 100, the 100 list is applied first, then a second
    /// list built for amount minus 100; for 30 the second list is built for -70. A statistic name,
    /// an amount and an optional character name change one statistic on that character, or on the
    /// selected one when no name is given.
    /// </summary>
    private string ChangeStatistic(string[] args)
    {
        BaseStats statistic = BaseStats.None;
        float amount;
        bool parseSuccess;
        Character chara = null;
        List<Statistic> statistics = Statistic.GetListStatisticsInAmount(100f);

        if (args.Length.Equals(1))
        {
            ApplyStatisticsToPlayableCharacters(statistics);
            return string.Empty;
        }

        if (args.Length.Equals(2))
        {
            if (args[1].ToLower().Equals("help"))
                return "HELP: Change statistic. Syntax: ch_stat [value=100] | (<hunger|thirst|fatigue|hitpoints|morale|health|stamina> <amount> [name=selectedCharacter])";

            parseSuccess = float.TryParse(args[1], out amount);
            if (!parseSuccess)
                return "Parse error: <amount>.";

            if (amount < 0 || amount > 100)
                return string.Format("Argument error: can't set all statistics to <{0}>.", amount);

            ApplyStatisticsToPlayableCharacters(statistics);
            amount -= 100;
            statistics = Statistic.GetListStatisticsInAmount(amount);
            ApplyStatisticsToPlayableCharacters(statistics);
            return string.Empty;
        }

        try
        {
            // Enum.Parse with ignoreCase true accepts any casing; any exception, including one for
            // an unknown name, becomes the parse-error reply.
            statistic = (BaseStats)Enum.Parse(typeof(BaseStats), args[1], true);
        }
        catch
        {
            return "Parse error: wrong <statistic> type.";
        }

        // Reading args[2] is safe here because lengths 1 and 2 already returned above.
        parseSuccess = float.TryParse(args[2], out amount);
        if (!parseSuccess)
            return "Parse error: <quantity>.";

        if (args.Length.Equals(4))
        {
            chara = GetCharacterByName(args[3]);
            if (chara == null)
                return string.Format("Argument error: there is no character with name: <{0}>.", args[3]);
        }

        Statistic stat = new Statistic(statistic, amount);

        if (chara != null)
        {
            ApplyConcreteStatisticToCharacter(stat, chara);
            return string.Empty;
        }

        ApplyConcreteStatisticToCharacter(stat, StaticTagFinder.UnitsManager.SelectedCharacter);

        return string.Empty;
    }

    /// <summary>
    /// Reads the accurate value, applies the statistic through ChangeCharacterBaseStat, and when
    /// logging is on reads the value again, so the log shows it before and after.
    /// </summary>
    private void ApplyConcreteStatisticToCharacter(Statistic statistic, Character character, bool printDebugLog = true)
    {
        float accurateValueBeforeChange = character.Statistics.GetStatisticAccurateValue(statistic.Name);
        character.Statistics.ChangeCharacterBaseStat(statistic, false, 1f, enemyAttacked: false);

        if (printDebugLog)
        {
            float accurateValueAfterChange = character.Statistics.GetStatisticAccurateValue(statistic.Name);
            Debug.LogFormat("Succesfully Applied Statistic \"{0}\" for {1}. Before/After: {2}/{3}.", statistic.Name, character.NameTag, accurateValueBeforeChange, accurateValueAfterChange);
        }
    }

    /// <summary>
    /// Applies every statistic in the list to each playable character in turn, skipping entries
    /// whose Character component lookup returns null.
    /// </summary>
    private void ApplyStatisticsToPlayableCharacters(List<Statistic> statistics, bool printDebug = true)
    {
        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();
        for (int i = 0; i < playableCharacters.Count; i++)
        {
            Character chara = playableCharacters[i].GetComponent<Character>();

            if (chara != null)
            {
                foreach (var stat in statistics)
                    ApplyConcreteStatisticToCharacter(stat, chara, printDebug);
            }
        }
    }

    /// <summary>
    /// Searches Character-tagged objects for a NameTag equal to the name with case ignored through
    /// ToLower; returns the first match, or null.
    /// </summary>
    private Character GetCharacterByName(string name)
    {
        GameObject[] charas = GameObject.FindGameObjectsWithTag("Character");
        for (int i = 0; i < charas.Length; i++)
        {
            Character chara = charas[i].GetComponent<Character>();
            if (chara != null && chara.NameTag.ToLower().Equals(name.ToLower()))
                return chara;
        }

        return null;
    }

    /// <summary>
    /// ch_time &lt;day|hour&gt; &lt;value&gt; [minute]: with fewer than three tokens it returns the
    /// help text. A day change needs a value above zero. An hour change accepts 0 to 24 and also
    /// sets minutes, which default to 0 and are read only with exactly four tokens.
    /// </summary>
    private string ChangeTime(string[] args)
    {
        string timeType = string.Empty;
        int amountToChange = 0;
        int minutes = 0;
        string result = string.Empty;

        if (args.Length < 3)
            return "HELP: Change time. Syntax: ch_time <day|hour> <value>";

        string timeTypeTemp = args[1].ToLower();
        if (!timeTypeTemp.Equals("day") && !timeTypeTemp.Equals("hour"))
            return string.Format("Argument error: <{0}> not found. Try <day|hour> instead.", args[1]);

        timeType = timeTypeTemp;

        // Negative values fail here, so the checks below only need to reject 0 days and hours
        // above 24.
        result = TryGetIntValueWithCondition(args[2], out amountToChange, "<day|hour>", () => amountToChange >= 0, NOT_NEGATIVE_ERROR);
        if (!result.Equals(string.Empty)) return result;

        if (args.Length.Equals(4))
        {
            result = TryGetIntValueWithCondition(args[3], out minutes, "minute", () => minutes >= 0, NOT_NEGATIVE_ERROR);
            if (!result.Equals(string.Empty)) return result;
        }

        if (timeType.Equals("day"))
        {
            if (amountToChange.Equals(0))
                return "<day> value should be positive.";

            Castle.ChangeDay(amountToChange);
        }
        else if (timeType.Equals("hour"))
        {
            if (amountToChange > 24)
                return string.Format("Argument error: can't change hour to <{0}>, because it's greater than hours in day.", amountToChange);

            Castle.ChangeHour(amountToChange);
            Castle.ChangeMinute(minutes);
        }

        return string.Empty;
    }

    /// <summary>
    /// Builds the list once: every WeatherState except None, written as "Name (number)" and joined
    /// by "; ". The field is set to empty before filling, so an enum holding only None caches an
    /// empty string and is not rebuilt.
    /// </summary>
    private string GetWeatherStates
    {
        get
        {
            if (weathersCached_ == null)
            {
                weathersCached_ = string.Empty;

                var states = (WeatherState[])Enum.GetValues(typeof(WeatherState));

                var filteredStates = states.Where(x => x != WeatherState.None).ToList();

                int count = filteredStates.Count;

                if (count > 0)
                    weathersCached_ += string.Format("{0} ({1})", filteredStates[0].ToString(), (int)filteredStates[0]);

                for (int i = 1; i < count; i++)
                    weathersCached_ += string.Format("; {0} ({1})", filteredStates[i].ToString(), (int)filteredStates[i]);
            }

            return weathersCached_;
        }
    }

    /// <summary>
    /// ch_w with no argument reports the current weather. With a number it changes the weather if
    /// that number is a defined WeatherState other than None. Enum.IsDefined guards the cast, so
    /// undefined numbers get back the list of valid states.
    /// </summary>
    private string SetWeather(string[] args)
    {
        switch (args.Length)
        {
            case 1:
                return string.Format("Current weather: {0}", StaticTagFinder.WeatherManager.CurrentWeather.ToString());

            case 2:
                if (args[1].ToLower().Equals("help"))
                    return "HELP: Get or set weather state. Syntax: \"ch_w [StateID]\". States list: " + GetWeatherStates;

                int weatherState;

                string result = TryGetIntValue(args[1], out weatherState, "StateID");
                if (!result.Equals(string.Empty)) return result;

                if (Enum.IsDefined(typeof(WeatherState), weatherState))
                {
                    WeatherState temp = (WeatherState)weatherState;

                    if (!temp.Equals(WeatherState.None))
                    {
                        StaticTagFinder.WeatherManager.ChangeWeather(temp);
                        return string.Empty;
                    }

                    return "You can't set weather state to None!";
                }
                else
                    return string.Format("This [StateID] does not exist. {0}", GetWeatherStates);

            default:
                return FORMAT_ERROR;
        }
    }

    /// <summary>
    /// sp_en [ID] defaults to PatrolFight and spawns an enemy spawner under the enemies holder at
    /// the selected character's position and rotation. Convert.ToInt32 throws on non-numeric or
    /// too-large input, and that exception becomes the parse-error reply. A parsed number is cast
    /// straight to EnemyType.
    /// </summary>
    private string SpawnEnemy(string[] args)
    {
        EnemyType enemyID = EnemyType.PatrolFight;

        switch (args.Length)
        {
            case 1:
                enemyID = EnemyType.PatrolFight;
                break;

            case 2:
                if (args[1].ToLower().Equals("help"))
                    return "HELP: Spawn enemy in selected unit position. Try to use ID of enemy in range [1; 12]. Syntax: sp_en [ID=1]";

                try
                {
                    enemyID = (EnemyType)Convert.ToInt32(args[1]);
                }
                catch
                {
                    return "Parse error: wrong enemy ID. Try another one";
                }
                break;

            default:
                return FORMAT_ERROR;
        }

        Vector3 pos = StaticTagFinder.UnitsManager.SelectedCharacter.transform.position;
        Vector3 rot = StaticTagFinder.UnitsManager.SelectedCharacter.transform.eulerAngles;

        EnemyBaseData enemyData = new EnemyBaseData
        {
            EnemyType = enemyID,
            Position = new SiegeVector3(pos.x, pos.y, pos.z),
            Rotation = new SiegeVector3(rot.x, rot.y, rot.z),
        };

        StaticTagFinder.EnemyDB.InstantiateEenemySpawner(enemyData, StaticTagFinder.EnemyController.EnemiesHolder);

        return string.Empty;
    }

    /// <summary>
    /// Calls Kill(false) on every active object in the scene that has an AiDie component.
    /// </summary>
    private string KillAi(string[] args)
    {
        if (args.Length > 1 && args[1].ToLower().Equals("help"))
            return "HELP: Kills all enemies. Syntax: killai ";

        AiDie[] armedAi = UnityEngine.Object.FindObjectsOfType<AiDie>();

        for (int i = 0; i < armedAi.Length; i++)
            armedAi[i].Kill(false);

        return string.Empty;
    }

    public void ResetDebugAi()
    {
    }

    /// <summary>
    /// Alternates on each call, tracked by _clearNow: the first call turns on the debugger's Debug
    /// and DebugStates, the next sets ClearMe, and so on. It acts on the first DebugEnemy found in
    /// the scene.
    /// </summary>
    private string DebugAi(string[] args)
    {
        if (args.Length > 1 && args[1].ToLower().Equals("help"))
        {
            return "HELP: Enables ai debugging. Syntax: debugai ";
        }

        DebugEnemy debugger = UnityEngine.Object.FindObjectOfType<DebugEnemy>();

        if (_clearNow)
        {
            debugger.ClearMe = true;
        }
        else
        {
            debugger.Debug = true;
            debugger.DebugStates = true;
        }

        _clearNow = !_clearNow;

        return string.Empty;
    }

    /// <summary>
    /// Adds a NavmeshVisualisation to the main camera only if it lacks one, then calls ChangeState
    /// on every use.
    /// </summary>
    private string ShowNavmesh(string[] args)
    {
        if (args.Length > 1 && args[1].ToLower().Equals("help"))
            return "HELP: Shows/hides navmesh. Calculates triangulation aswell. Syntax: shownavmesh ";

        var nav = Camera.main.GetOrAddComponent<NavmeshVisualisation>();
        nav.ChangeState();

        return string.Empty;
    }

    private string SpawnProjectile(string[] args)
    {
        StaticTagFinder.TrebuchetAttack.DebugShootTrebuchet();
        return string.Empty;
    }

    /// <summary>
    /// Flips EnableKeyboardDebugs; arguments are ignored.
    /// </summary>
    private string EnableDebugs(string[] args)
    {
        EnableKeyboardDebugs = !EnableKeyboardDebugs;
        return string.Empty;
    }

    /// <summary>
    /// Treats exactly 1 as visible: alpha 1 becomes 0, and any other value, including a partial
    /// fade, becomes 1.
    /// </summary>
    private string ShowOrHideUi(string[] args)
    {
        float alpha = UiManager.Instance.GameUiCanvasGroup.alpha;
        UiManager.Instance.GameUiCanvasGroup.alpha = alpha == 1 ? 0 : 1;
        return string.Empty;
    }

    /// <summary>
    /// fog_density_freeze &lt;true|false&gt; sets only the freeze flag on TimeController and leaves
    /// the stored density value unchanged.
    /// </summary>
    private string SetFogFreezeDensity(string[] args)
    {
        if (args.Length != 2)
            return FORMAT_ERROR;

        bool enableFreezing;
        bool parseSuccess = bool.TryParse(args[1], out enableFreezing);
        if (!parseSuccess)
            return "Parse error: try <true|false> instead.";

        TimeController.ConsoleFreezeFogDensity = enableFreezing;
        
        return string.Empty;
    }
    
    
    /// <summary>
    /// fog_density with no argument reports the current render fog density. With a number it stores
    /// that value on TimeController and also sets the freeze flag to true.
    /// </summary>
    private string SetFogDensity(string[] args) 
    {
        if (args.Length == 1)
        {
            return RenderSettings.fogDensity.ToString();
        }
        else if(args.Length == 2 || args.Length == 1 )
        { 
            float value;
            bool parse =  float.TryParse(args[1], out value);
            if (!parse)
            {
                return FORMAT_ERROR;
            }
            TimeController.ConsoleFreezeFogDensityValue = value;
            TimeController.ConsoleFreezeFogDensity = true;
            return string.Empty;
        }
        else
        {
            return  FORMAT_ERROR;
        }

    }

    private string ShowOrHideFow(string[] args)
    {
        StaticTagFinder.FowManager.FowVisualActive = !StaticTagFinder.FowManager.FowVisualActive;
        return string.Empty;
    }

    /// <summary>
    /// timescale with no argument resets Time.timeScale to 1; with one number it sets it through
    /// the TryFloatParse string extension. More than one argument is a format error.
    /// </summary>
    private string ChangeTimescale(string[] args)
    {
        if (args.Length == 1)
        {
            Time.timeScale = 1;
            return string.Empty;
        }
        float tempFloat;
        if (args.Length != 2 || !args[1].TryFloatParse(out tempFloat))
            return FORMAT_ERROR;
        Time.timeScale = tempFloat;

        return string.Empty;
    }

    /// <summary>
    /// Toggles the free camera. Turning it on adds EditorFreeCamera to the main camera the first
    /// time, re-enables it on later calls, and removes the camera system's load balancer tick.
    /// Turning it off disables the component and adds the tick back, so the tick is registered only
    /// while the free camera is off.
    /// </summary>
    private string EnableOrDisableFreecam(string[] args)
    {
        if (!_isFreeCamOn)
        {
            if (_freeCam == null)
            {
                _freeCam = StaticTagFinder.CameraMain.gameObject.AddComponent<EditorFreeCamera>();
            }
            else
            {
                _freeCam.enabled = true;
            }
            StaticTagFinder.CameraSystem.RemoveLoadBalancerTick();
            _isFreeCamOn = true;
        }
        else
        {
            _freeCam.enabled = false;
            _isFreeCamOn = false;
            StaticTagFinder.CameraSystem.AddLoadBalancerTick();
        }

        return string.Empty;
    }

    private string EnablePauseButton(string[] args)
    {
        TimeController.EnablePauseButton();

        return string.Empty;
    }

    /// <summary>
    /// camspeed &lt;value&gt; sets the free camera's movement speed when freecam is on, and
    /// otherwise the camera system's keyboard move speed. camspeed rot &lt;value&gt; sets rotation
    /// speed and works only in freecam; for example "camspeed rot 90" with freecam off returns the
    /// hint.
    /// </summary>
    private string SetCampSpeed(string[] args)
    {
        float speed;
        if(args.Length == 2 && args[1].TryFloatParse(out speed))
        {
            if(_isFreeCamOn)
            {
                _freeCam.movementSpeed = speed;
                return string.Empty;
            }
            StaticTagFinder.CameraSystem.KeyboardMoveSpeed = speed;
        }
        else if(args.Length == 3 && args[1] == "rot" && args[2].TryFloatParse(out speed))
        {
            if (_isFreeCamOn)
            {
                _freeCam.rotationSpeed = speed;
            }
            else
            {
                return "Use freecam command first. Default camera rotation not enabled.";
            }
        }
        else
        {
            return FORMAT_ERROR;
        }

        return string.Empty;
    }

    /// <summary>
    /// Flips Cursor.visible on each call.
    /// </summary>
    private string SetCursorVisibility(string[] args)
    {
        Cursor.visible = !Cursor.visible;

        return string.Empty;
    }

    /// <summary>
    /// ngunlock &lt;index&gt; rejects negatives before the cast to uint, finishes onboarding, then
    /// marks the character at that index as unlocked.
    /// </summary>
    private string UnlockNgPlusCharacter(string[] args)
    {
        int index;
        if (args.Length == 2 && args[1].TryIntParse(out index) && index >= 0)
        {
            StaticTagFinder.OnboardingManager.FinishOnboarding();
            StaticTagFinder.CharactersDatabase.CharacterUnlocked((uint)index);
        }
        else
            return FORMAT_ERROR;

        return string.Empty;
    }

    /// <summary>
    /// lodbias &lt;value&gt; writes QualitySettings.lodBias directly.
    /// </summary>
    private string SetLodBias(string[] args)
    {
        float value;
        if (args.Length == 2 && args[1].TryFloatParse(out value))
        {
            QualitySettings.lodBias = value;
        }
        else
            return FORMAT_ERROR;

        return string.Empty;
    }

    /// <summary>
    /// Flips the flag first, then sets each playable character's highlighter to it, so all
    /// characters end in the same state even if they differed before. Null entries are skipped.
    /// </summary>
    private string SetHighlightCharacter(string[] args)
    {
        _isHighlightCharacterOn = !_isHighlightCharacterOn;

        List<Character> playableCharacters = StaticTagFinder.CharactersRefManager.GetPlayableCharacters();

        for (int i = 0; i < playableCharacters.Count; i++)
        {
            Character chara = playableCharacters[i];

            if (chara != null)
            {
                chara.HighlighterReference.enabled = _isHighlightCharacterOn;
            }
        }

        return string.Empty;
        
    }

    /// <summary>
    /// Same toggle for the highlighters of patrolling enemies; only enemies listed in
    /// AllPatrollingEnemies at call time are affected.
    /// </summary>
    private string SetHighlightEnemy(string[] args)
    {
        _isHighlightEnemyOn = !_isHighlightEnemyOn;

        List<EnemyPatrolFight> patrolEnemies = StaticTagFinder.EnemyController.AllPatrollingEnemies;

        for (int i = 0; i < patrolEnemies.Count; i++)
        {
            EnemyPatrolFight enemy = patrolEnemies[i];

            if (enemy != null)
                enemy.Highlighter.enabled = _isHighlightEnemyOn;
        }

        return string.Empty;
    }

    /// <summary>
    /// stone light &lt;on|off&gt; shows or hides the trebuchet light. stone buildings [count
    /// [delay]] and stone random [count [delay]] spawn stones aimed at buildings or not. Count must
    /// be above zero and delay must not be negative; with only the mode given, one stone is spawned
    /// with no delay. Subcommand words are compared case-sensitively, and extra tokens are ignored.
    /// </summary>
    private string SpanwStones(string[] args)
    {
        if (args.Length >= 2)
        {
            if (args[1] == "light")
            {
                if (args.Length >= 3)
                {
                    if (args[2] == "on")
                    {
                        // The flag is the reverse of the word: on clears HideTrebuchetLight and
                        // off sets it.
                        StaticTagFinder.TrebuchetAttack.HideTrebuchetLight = false;
                    }
                    else if (args[2] == "off")
                    {
                        StaticTagFinder.TrebuchetAttack.HideTrebuchetLight = true;
                    }
                    else
                        return FORMAT_ERROR;
                }
                else
                    return FORMAT_ERROR;
            }
            else if (args[1] == "buildings")
            {
                if (args.Length >= 3)
                {
                    int count = 0;
                    float delay = 0f;

                    if (!args[2].TryIntParse(out count) || count <= 0)
                        return FORMAT_ERROR;

                    if (args.Length >= 4)
                    {
                        if (!args[3].TryFloatParse(out delay) || delay < 0)
                            return FORMAT_ERROR;
                    }

                    SpawnStones(count, delay, true);
                }
                else
                    SpawnStones(1, 0f, true);
            }
            else if (args[1] == "random")
            {
                if (args.Length >= 3)
                {
                    int count = 0;
                    float delay = 0f;

                    if (!args[2].TryIntParse(out count) || count <= 0)
                        return FORMAT_ERROR;

                    if (args.Length >= 4)
                    {
                        if (!args[3].TryFloatParse(out delay) || delay < 0)
                            return FORMAT_ERROR;
                    }

                    SpawnStones(count, delay, false);
                }
                else
                    SpawnStones(1);
            }
            else
                return FORMAT_ERROR;
        }
        else
            return FORMAT_ERROR;

        return string.Empty;
    }

    /// <summary>
    /// Forwards to the trebuchet's debug spawner; the defaults give one stone with no delay that is
    /// not aimed at buildings.
    /// </summary>
    private void SpawnStones(int count, float delay = 0f, bool isTargettingBuildings = false)
    {
        StaticTagFinder.TrebuchetAttack.DebugSpawnStones(count, delay, isTargettingBuildings);
    }

    /// <summary>
    /// Follows the console convention: an empty string means success, otherwise the message to
    /// show. On failure outputInt is 0, as int.TryParse leaves it.
    /// </summary>
    private string TryGetIntValue(string strToParse, out int outputInt, string varName)
    {
        bool parseSuccess = int.TryParse(strToParse, out outputInt);
        if (!parseSuccess)
            return string.Format("{0}: wrong <{1}> value.", PARSE_ERROR, varName);

        return string.Empty;
    }

    /// <summary>
    /// Same convention for booleans; bool.TryParse accepts true or false in any casing.
    /// </summary>
    private string TryGetBoolValue(string strToParse, out bool outputBool, string varName)
    {
        bool parseSuccess = bool.TryParse(strToParse, out outputBool);
        if (!parseSuccess)
            return string.Format("{0}: wrong <{1}> value.", PARSE_ERROR, varName);

        return string.Empty;
    }

    /// <summary>
    /// Parses first and returns that error unchanged, so only a parsed value is tested. The
    /// condition takes no arguments, so callers pass a lambda over the same local they pass as
    /// outputInt; because out writes straight into that local, the lambda sees the parsed number.
    /// For example ch_alert 7 parses to 7 and then fails the 0..4 check.
    /// </summary>
    private string TryGetIntValueWithCondition(string strToParse, out int outputInt, string varName, Condition condition, string conditionErrorMessage)
    {
        string result = TryGetIntValue(strToParse, out outputInt, varName);
        if (!result.Equals(string.Empty)) return result;

        if (!condition.Invoke()) return conditionErrorMessage;

        return string.Empty;
    }

    /// <summary>
    /// Every handler takes the full token array and returns the reply, which is empty on success.
    /// </summary>
    delegate string Command(string[] args);
    /// <summary>
    /// Parameterless test that TryGetIntValueWithCondition runs after a successful parse.
    /// </summary>
    delegate bool Condition();
}
