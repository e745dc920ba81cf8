/*
 * Tests the vault inside the simulated engine. The tests cover account balances and events, saving
 * and reloading, the price kinds, pickups thrown to a spot, the stacks that show a balance as
 * items, the HUD panel, and an upgrade button from the incremental demo. Each test starts from
 * NewVault, which resets the engine, points saves at a fresh folder, and registers the named
 * currencies. Characters and stacks are built on inactive objects, set up through private fields,
 * then activated and given one engine step before use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalbeNix.Core;
using DalbeNix.Core.Save;
using DalbeNix.IncremenTool;
using DalbeNix.IncremenTool.Demo;
using DalbeNix.Menus.Animations;
using DalbeNix.Vault;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class VaultTests
{
    // A fresh engine, save folder and vault whose currencies have a pickup prefab kept away from
    // the scene (Unity keeps prefabs out of it).
    static Currency[] NewVault(params string[] names)
    {
        EngineLoop.Reset();
        EngineLoop.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "vault-tests-" + Guid.NewGuid()));
        Vault.data = DataManager.Get<Vault.VaultSaveData>(SaveType.Json, GameInfo.Name + "_Data");
        var go = new GameObject("Vault");
        go.SetActive(false);
        var vault = go.AddComponent<Vault>();
        // With this format and these suffixes, 4500 prints as "4.5K" and 5000000 as "5M", while
        // 3999 stays "3999".
        vault.format = "0.#";
        vault.formats = new[] { "K", "M" };
        vault.items = names.Select(name =>
        {
            var currency = ScriptableObject.CreateInstance<Currency>();
            currency.name = name;
            currency.prefab = new GameObject(name);
            currency.prefab.transform.position = new Vector3(0, -1000, 0);
            // A trigger collider on the prefab lets a character touch the pickups made from it.
            currency.prefab.AddComponent<BoxCollider>().isTrigger = true;
            return currency;
        }).ToArray();
        go.SetActive(true);
        return vault.items;
    }

    /// <summary>
    /// Builds an inactive kinematic character for the currency, activates it and steps once. Unlike
    /// the unlock tests, it gets no faction and no money.
    /// </summary>
    static VaultCharacter NewCharacter(Currency currency, Vector3 position)
    {
        var go = new GameObject("Character");
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        var character = go.AddComponent<VaultCharacter>();
        TestUtil.Set(character, "_id", "hero");
        character._currency = currency;
        go.SetActive(true);
        EngineLoop.Step(0.02f);
        return character;
    }

    /// <summary>
    /// The layout settings are added and configured before the stack component is added to the same
    /// inactive object. The caller activates it.
    /// </summary>
    static T NewStack<T, TSettings>(Action<TSettings> layout) where T : VaultStack where TSettings : StackSettings
    {
        var go = new GameObject("Stack");
        go.SetActive(false);
        layout(go.AddComponent<TSettings>());
        var stack = go.AddComponent<T>();
        // Each shown item stands for 10 units: 30 coins show as 3 items in the collectible tests.
        TestUtil.Set(stack, "_baseItemValue", 10);
        return stack;
    }

    /// <summary>
    /// Counts every transform under the stack, minus one for the stack's own transform.
    /// </summary>
    static int Shown(VaultStack stack) => stack.GetComponentsInChildren<Transform>().Length - 1;

    [Fact]
    public void AccountGainsSpendsStoresAndComesBackFromTheSave()
    {
        var coin = NewVault("Coin")[0];
        var heard = new List<string>();
        coin.OnGain = (position, balance) => heard.Add("gain " + balance);
        coin.OnSpent = (position, balance) => heard.Add("spent " + balance);
        coin.OnEmpty = position => heard.Add("empty");
        var player = Vault.Open("player");
        player.Changed += (currency, amount, position) => heard.Add("changed " + amount);
        player.Stored += (index, amount) => heard.Add("stored " + amount);

        // Balance after these two calls: 50 - 20 = 30. OnSpent reports that balance, not the 20
        // spent.
        player.Gain(coin, 50);
        player.Spend(coin, 20);
        Assert.Equal(30, player.Get(coin));
        // Store raises none of the listened events; the expected list holds no entry for it.
        player.Store(0, 4500);
        // The save is taken while the balance is 4500, so the reload below reads 4500 even though
        // SpendAllCurrencies empties the account first.
        Vault.Save();
        Assert.Equal("4.5K", Vault.FormatCurrencyAmount(player.Get(coin)));
        Assert.Equal(4500, player.SpendAllCurrencies()[0]);
        // Each gain or spend fires the currency callback first, then Changed, then Stored.
        // Spending everything fires OnEmpty before Changed.
        Assert.Equal(new[] { "gain 50", "changed 50", "stored 50", "spent 30", "changed -20", "stored -20", "empty", "changed -4500", "stored -4500" }, heard);

        Vault.data = DataManager.Get<Vault.VaultSaveData>(SaveType.Json, GameInfo.Name + "_Data");
        Assert.Equal(4500, Vault.Open("player").Get(coin));
        // The "player" account is also the vault's main account.
        Assert.Same(Vault.Open("player"), Vault.mainAccount);
        Assert.Equal(new[] { "3999", "5M" }, new[] { 3999f, 5000000f }.Select(Vault.FormatCurrencyAmount));

        var gem = ScriptableObject.CreateInstance<Currency>();
        Vault.Items = new[] { null, coin };
        // With a null entry and the coin in Items, looking up a currency that is not registered
        // still yields the coin.
        Assert.True(Vault.TryGetCurrency(gem, out var same) && same == coin);
    }

    [Fact]
    public void SpendingMoreThanTheBalance()
    {
        var coin = NewVault("Coin")[0];
        var payer = Vault.Open("payer");
        var payee = Vault.Open("payee");
        payer.Gain(coin, 10);

        // Push and Pull of 11 against a balance of 10 both fail and move nothing. Pushing exactly
        // 10 succeeds.
        Assert.False(payer.Push(payee, coin, 11));
        Assert.False(payer.Pull(coin, 11));
        Assert.Equal(10, payer.Get(coin));
        Assert.True(payer.Push(payee, coin, 10));
        Assert.Equal(new[] { 0f, 10f }, new[] { payer.Get(coin), payee.Get(coin) });

        // Spending 25 from 10 does not go below zero.
        payee.Spend(coin, 25);
        Assert.Equal(0, payee.Get(coin));
    }

    [Fact]
    public void ASaveThatDoesNotExistStartsEmpty()
    {
        var coin = NewVault("Coin")[0];
        // No file exists under this name, so the loaded data has no accounts and every balance
        // reads 0.
        Vault.data = DataManager.Get<Vault.VaultSaveData>(SaveType.Json, "NoSuchSave");
        Assert.Empty(Vault.data.accounts);
        Assert.Equal(0, Vault.Open("player").Get(coin));
    }

    [Fact]
    public void PricesGiveTheirAmountForALevelAndAreBoughtWhenAffordable()
    {
        var coin = NewVault("Coin")[0];
        var stat = ScriptableObject.CreateInstance<IncrementalStat>();
        stat.baseValue = 10;
        stat.valueIncrement = 5;
        var curve = new Vault.CurvePrice { currency = coin, amount = AnimationCurve.Linear(0, 0, 3, 30) };
        var formula = new Vault.FormulaPrice { currency = coin, amount = stat };
        var leveled = new Vault.LeveledPrice { currency = coin, amounts = new[] { 1f, 2f, 3f } };
        // At level 3: the simple price stays 40. The linear curve from (0,0) to (3,30) gives 30.
        // The stat-driven price gives 70. The leveled price gives 3.
        Assert.Equal(new[] { 40f, 30f, 70f, 3f }, new Vault.Price[] { new Vault.SimplePrice(coin, 40), curve, formula, leveled }.Select(p => p.Get(3)));

        var buyer = Vault.Open("buyer");
        buyer.Gain(coin, 100);
        Assert.Equal("30", curve.Print(buyer, 3));
        // Buying the curve and formula prices at level 3 costs 30 + 70 = 100, exactly the balance.
        // The leveled price then cannot be bought with 0 left.
        Assert.True(buyer.TryBuyPrices(new Vault.Price[] { curve, formula }, 3));
        Assert.False(buyer.TryBuyPrice(leveled));
        Assert.Equal(0, buyer.Get(coin));
    }

    [Fact]
    public void APickupJumpsIntoPlaceAndCreditsTheCharacterThatTouchesIt()
    {
        var coin = NewVault("Coin")[0];
        var character = NewCharacter(coin, new Vector3(0, 0, 5));
        Collectible landed = null;

        // The pickup flies for 0.5 s from the origin to the character's spot. The 0.6 s run covers
        // the flight and the touch.
        Vault.CurrencyJumpIntoCollectible(coin, 7, Vector3.zero, new Vector3(0, 0, 5), 0.5f, item => landed = item);
        EngineLoop.Run(0.6f);

        Assert.Equal(new Vector3(0, 0, 5), landed.transform.position);
        Assert.Equal(7, character.Account().Get(coin));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ACollectibleStackFollowsItsAccountAndFreesTheSlotOfACollectedPickup()
    {
        var coin = NewVault("Coin")[0];
        var stack = NewStack<VaultCollectibleStack, PackedStackSettings>(layout =>
        {
            // Two by one by three slots, six in all, each sized 3 units.
            TestUtil.Set(layout, "_max", new Vector3Int(2, 1, 3));
            TestUtil.Set(layout, "_itemBoundSize", Vector3.one * 3);
        });
        TestUtil.Set(stack, "_currency", coin);
        stack.gameObject.SetActive(true);
        EngineLoop.Step(0.02f);
        var lane = Vault.Open("lane");
        lane.Gain(coin, 30);

        stack.Link(lane);
        // Linking comes after the first 30 coins. The +15 and -15 that follow leave 30, shown as 3
        // items in 6 distinct slot positions.
        lane.Gain(coin, 15);
        lane.Spend(coin, 15);
        EngineLoop.Step(0.02f);
        Assert.Equal(3, Shown(stack));
        Assert.Equal(6, Enumerable.Range(0, 6).Select(stack.GetLocalPosition).Distinct().Count());

        // A character placed on the first item collects it, gaining its 10 coins and leaving 2
        // items shown.
        var character = NewCharacter(coin, stack.Items[0].transform.position);
        EngineLoop.Run(0.1f);
        Assert.Equal(10, character.Account().Get(coin));
        Assert.Equal(2, Shown(stack));

        // The 40 coins refill the stack, including the freed slot where the character still
        // stands. It takes that item too, reaching 20, and 5 items stay shown.
        lane.Gain(coin, 40);
        EngineLoop.Run(0.1f);
        Assert.Equal(20, character.Account().Get(coin));
        Assert.Equal(5, Shown(stack));
    }

    [Fact]
    public void AFullStackKeepsTheRestUntilASlotIsFree()
    {
        var coin = NewVault("Coin")[0];
        var stack = NewStack<VaultCollectibleStack, PackedStackSettings>(layout =>
        {
            // Only two slots here.
            TestUtil.Set(layout, "_max", new Vector3Int(1, 1, 2));
            TestUtil.Set(layout, "_itemBoundSize", Vector3.one * 3);
        });
        TestUtil.Set(stack, "_currency", coin);
        stack.gameObject.SetActive(true);
        EngineLoop.Step(0.02f);
        var lane = Vault.Open("lane");
        stack.Link(lane);

        // 40 coins would be 4 items, but only 2 fit. kept holds the two placed items.
        lane.Gain(coin, 40);
        var kept = stack.Items.ToArray();
        EngineLoop.Step(0.02f);
        Assert.Equal(2, Shown(stack));

        var character = NewCharacter(coin, kept[1].transform.position);
        EngineLoop.Run(0.1f);
        // After collecting the second item the character moves out of reach, so nothing more is
        // picked up.
        character.transform.position = Vector3.one * 100;
        lane.Gain(coin, 0.5f);
        EngineLoop.Step(0.02f);
        // Another balance change fills the freed slot from what was held back, showing 2 again,
        // and the first item is still there.
        Assert.Equal(2, Shown(stack));
        Assert.True(kept[0]);
    }

    [Fact]
    public void AVisualStackShowsOneItemPerUnitInAMessyLayout()
    {
        var currencies = NewVault("Coin", "Gem");
        Currency coin = currencies[0], gem = currencies[1];
        var stack = NewStack<VaultVisualStack, MessyStackSettings>(layout =>
        {
            TestUtil.Set(layout, "_stackingZone", MessyStackSettings.StackingZoneType.Circle);
            TestUtil.Set(layout, "_radius", 3f);
            TestUtil.Set(layout, "_max", 5);
            TestUtil.Set(layout, "_minDistance", 0.5f);
        });
        TestUtil.Set(stack, "_currencies", new[] { gem });
        // A fixed seed keeps the random messy layout the same on every run.
        UnityEngine.Random.InitState(7);
        stack.gameObject.SetActive(true);
        EngineLoop.Step(0.02f);
        var account = Vault.Open("account");
        account.Gain(coin, 3);
        account.Gain(gem, 2);

        stack.Link(account);
        account.Gain(coin, 1);
        account.Spend(coin, 1);
        account.Spend(coin, 1);
        // The coin ends at 3 + 1 - 1 - 1 = 2, and two items are shown.
        EngineLoop.Step(0.02f);

        var items = stack.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.localPosition).ToArray();
        Assert.Equal(2, items.Length);
        Assert.True(Vector3.Distance(items[0], items[1]) >= 0.5f);
        // Every item lies between the minimum distance and the radius from the centre, with
        // unequal absolute x and z.
        Assert.All(items, p => Assert.True(p.magnitude >= 0.5f && p.magnitude <= 3f && Mathf.Abs(Mathf.Abs(p.x) - Mathf.Abs(p.z)) > 1e-4f));

        // Four more coins push the count up to the cap of 5 set by _max.
        for (int i = 0; i < 4; i++) account.Gain(coin, 1);
        EngineLoop.Step(0.02f);
        Assert.Equal(5, Shown(stack));
    }

    [Fact]
    public void TheHudPanelShowsEachCurrencyAndCountsToItsNewAmountThenBounces()
    {
        var currencies = NewVault("Coin", "Gem");
        var player = Vault.Open("player");
        player.Gain(currencies[0], 100);
        var prefab = new GameObject("Line", typeof(RectTransform));
        var line = prefab.AddComponent<AccountCurrencyDrawer>();
        line.Img = prefab.AddComponent<Image>();
        line.Txt = new GameObject("Amount").AddComponent<TextMeshProUGUI>();
        line.Txt.transform.SetParent(prefab.transform);
        TestUtil.Set(line, "_bounceTransform", prefab.transform);
        TestUtil.Set(line, "_bouncerAnimation", ScriptableObject.CreateInstance<ScaleSettings>());
        var panel = new GameObject("Panel").AddComponent<VaultDrawer>();
        panel.prefab = prefab;
        panel.layout = new GameObject("Layout").AddComponent<VerticalLayoutGroup>();

        // Linking makes one line per currency in the layout, showing 100 and 0.
        panel.Link(player);
        var lines = panel.layout.GetComponentsInChildren<AccountCurrencyDrawer>();
        Assert.Equal(new[] { "100", "0" }, lines.Select(l => l.Txt.text));

        player.Gain(currencies[0], 50);
        EngineLoop.Run(0.25f);
        // A quarter second after the +50, the text is partway between 100 and 150.
        Assert.InRange(int.Parse(lines[0].Txt.text), 101, 149);
        EngineLoop.Run(0.55f);
        Assert.Equal("150", lines[0].Txt.text);
        // Once the count reaches 150 the line bounces beyond 1.5 scale, then settles back to one
        // by 1.3 s.
        Assert.True(lines[0].transform.localScale.x > 1.5f);
        EngineLoop.Run(0.5f);
        Assert.Equal(Vector3.one, lines[0].transform.localScale);
        Assert.Equal("0", lines[1].Txt.text);
    }

    [Fact]
    public void AnUpgradeButtonShowsItsCostSpendsAndLevelsUpUntilItsMaxLevel()
    {
        EngineLoop.Reset();
        // The demo's money is read from this saved preference, starting at 100.
        PlayerPrefs.SetInt("Money", 100);
        var stat = ScriptableObject.CreateInstance<IncrementalStat>();
        stat.baseCost = 30;
        stat.costIncrement = 10;
        // With base cost 30 and a step of 10, the first two purchases cost 30 and 40. maxLevel 2
        // stops further purchases.
        stat.maxLevel = 2;
        var go = new GameObject("Upgrade");
        go.SetActive(false);
        var button = go.AddComponent<IncrementalStatButton>();
        button.stat = stat;
        button.costText = new GameObject("Cost").AddComponent<TextMeshProUGUI>();
        button.levelIndexText = new GameObject("Level").AddComponent<TextMeshProUGUI>();
        button.activeWhenEnabled = new[] { new GameObject("Enabled") };
        button.activeWhenDisabled = new[] { new GameObject("Greyed") };
        var demoObject = new GameObject("Demo");
        demoObject.SetActive(false);
        var demo = demoObject.AddComponent<IncremenToolDemo>();
        demo.moneyCounterText = new GameObject("Money").AddComponent<TextMeshProUGUI>();
        demo.buttons = new[] { button };
        go.SetActive(true);
        demo.gameObject.SetActive(true);
        // Before any click the cost reads 30 and the level text reads "2".
        Assert.Equal(new[] { "30", "2" }, new[] { button.costText.text, button.levelIndexText.text });

        go.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.3f);
        // The first click spends 30: 100 - 30 = 70. The cost moves to 40 and the level text to
        // "3".
        Assert.Equal(new[] { "70", "40", "3" }, new[] { demo.moneyCounterText.text, button.costText.text, button.levelIndexText.text });
        Assert.True(button.activeWhenEnabled[0].activeSelf);

        go.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.3f);
        // The second click spends 40, leaving 30. At the max level the cost reads "MAX" and the
        // greyed object replaces the enabled one.
        Assert.Equal(new[] { "30", "MAX", "3" }, new[] { demo.moneyCounterText.text, button.costText.text, button.levelIndexText.text });
        Assert.Equal(new[] { false, true }, new[] { button.activeWhenEnabled[0].activeSelf, button.activeWhenDisabled[0].activeSelf });
        Assert.Equal(30, demo.Money);

        // Raising the max level allows another purchase, but the 30 left falls short: the money
        // stays 30 and CurrentLevel stays 2.
        stat.maxLevel = 3;
        go.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.3f);
        Assert.Equal(new[] { 30, 2 }, new[] { demo.Money, stat.CurrentLevel });
    }
}
