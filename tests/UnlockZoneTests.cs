/*
 * Runs the unlock zone inside a simulated engine loop. Each test builds a fresh world with a
 * one-currency vault and a zone whose per-level coin prices are set through private fields. It
 * then moves heroes into and out of the zone's trigger at the origin and runs time forward. The
 * assertions read balances, zone level and unlock state, raised events, and the text and fill of
 * the display components. NewWorld must run before NewZone or NewHero, because both use the coin
 * it creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalbeNix.Core;
using DalbeNix.Core.Save;
using DalbeNix.IncremenTool;
using DalbeNix.UnlockZone;
using DalbeNix.Vault;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using Flow = DalbeNix.UnlockZone.UnlockConditionsByPriceData.ConditionsFlowType;

public class UnlockZoneTests
{
    /// <summary>
    /// A point well outside the zone's one-unit trigger at the origin; moving a hero here ends its
    /// visit.
    /// </summary>
    static readonly Vector3 Away = new Vector3(10, 0, 0);
    Currency coin;

    // A fresh engine and a vault of one currency, saving under the given folder.
    void NewWorld(string savePath = null)
    {
        EngineLoop.Reset();
        // Each call gets a new GUID folder, so tests never share saves. Passing the same path
        // twice, as the reload test does, lets the second world read what the first one saved.
        EngineLoop.SetPersistentDataPath(savePath ?? Path.Combine(Path.GetTempPath(), "unlock-tests-" + Guid.NewGuid()));
        Vault.data = DataManager.Get<Vault.VaultSaveData>(SaveType.Json, GameInfo.Name + "_Data");
        var go = new GameObject("Vault");
        // The object stays inactive until its items hold the coin, so the vault component is
        // enabled only once its list is filled.
        go.SetActive(false);
        coin = ScriptableObject.CreateInstance<Currency>();
        coin.name = "Coin";
        go.AddComponent<Vault>().items = new[] { coin };
        go.SetActive(true);
    }

    // A kinematic character of the hero faction at the given place, holding that money.
    internal static VaultCharacter NewHero(Currency coin, Vector3 at, float money)
    {
        var go = new GameObject("Hero");
        go.SetActive(false);
        go.tag = "Character";
        go.transform.position = at;
        go.AddComponent<BoxCollider>();
        // A kinematic rigidbody makes the box collider register trigger contacts with the zone
        // while tests move the hero by setting its position.
        go.AddComponent<Rigidbody>().isKinematic = true;
        var hero = go.AddComponent<VaultCharacter>();
        TestUtil.Set(hero, "_id", "hero");
        hero._currency = coin;
        hero.Factions = new VaultCharacter.FactionList { factions = new List<string> { "hero" } };
        go.SetActive(true);
        // One engine step runs on the active hero before the money is granted through its account,
        // which the tests later read back.
        EngineLoop.Step(0.02f);
        hero.account.Gain(coin, money);
        return hero;
    }

    // A zone (inactive until the caller activates it) with one coin price per level.
    UnlockZone NewZone(Flow flow, float delay, params float[] prices)
    {
        var go = new GameObject("Zone");
        go.SetActive(false);
        go.AddComponent<BoxCollider>().isTrigger = true;
        var zone = go.AddComponent<UnlockZone>();
        // Each zone gets its own account and a fresh stat. The first test expects the stat's
        // CurrentLevel to match the zone Level.
        TestUtil.Set(zone, "_account", new Vault.Account("zone") { stats = ScriptableObject.CreateInstance<IncrementalStat>() });
        var data = ScriptableObject.CreateInstance<UnlockConditionsByPriceData>();
        // One condition per price, each holding a single coin price. Prices 10, 20 mean the first
        // level costs 10 coins and the second costs 20.
        data.SetConditions(flow, prices.Select(p => new UnlockConditionsByPriceData.LevelPriceConditions { Prices = new[] { new Vault.SimplePrice(coin, p) } }).ToArray());
        TestUtil.Set(zone, "_unlockConditionsData", data);
        TestUtil.Set(zone, "_events", new UnlockZone.InspectorEvents { EventZoneUnlocked = new UnityEvent<bool>(), EventCurrentConditionSuccess = new UnityEvent<UnlockZone>() });
        // The time a hero must stay inside before paying starts. With 0.5 here, nothing is paid
        // after 0.3 s.
        TestUtil.Set(zone, "_triggerDelay", delay);
        // A short payment curve lets a whole payment finish within one Visit.
        TestUtil.Set(zone, "_paymentCurveDuration", 0.1f);
        return zone;
    }

    /// <summary>
    /// Enters at the origin, runs time, then leaves and runs 0.1 s more so the exit is handled
    /// before the next visit. The 1 s default covers a zero delay plus the 0.1 s payment curve.
    /// </summary>
    static void Visit(Component hero, float seconds = 1f)
    {
        hero.transform.position = Vector3.zero;
        EngineLoop.Run(seconds);
        hero.transform.position = Away;
        EngineLoop.Run(0.1f);
    }

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static T Add<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    [Fact]
    public void CollecterPaysAfterTheDelayAndTheZoneUnlocks()
    {
        NewWorld();
        var zone = NewZone(Flow.ByLevels, 0.5f, 10);
        zone.gameObject.SetActive(true);
        var hero = NewHero(coin, Away, 30);
        var heard = new List<string>();
        zone.ConditionSuccess += z => heard.Add("success");
        zone.UnlockZoneEvent += () => heard.Add("unlocked");

        // After 0.3 s of the 0.5 s delay all 30 coins remain. By 0.8 s the 10-coin price is paid,
        // leaving 20, and the zone reaches level 1.
        hero.transform.position = Vector3.zero;
        EngineLoop.Run(0.3f);
        Assert.Equal(30, hero.account.Get(coin));
        EngineLoop.Run(0.5f);

        Assert.Equal(20, hero.account.Get(coin));
        Assert.True(zone.IsUnlocked);
        Assert.Equal(1, zone.Level);
        Assert.Equal(1, zone.Account.stats.CurrentLevel);
        // Both listeners fire, with the unlock event before the success event.
        Assert.Equal(new[] { "unlocked", "success" }, heard);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void ZoneLevelsUpOncePerVisitAndOnlyTheLoopingFlowPaysPastTheLastLevel()
    {
        NewWorld();
        var byLevels = NewZone(Flow.ByLevels, 0f, 10, 20);
        byLevels.gameObject.SetActive(true);
        var hero = NewHero(coin, Away, 100);
        // Three visits pay 10, then 20, then nothing, because the non-looping zone has no level
        // past its last one: 100 - 30 = 70 and Level stays 2.
        for (int i = 0; i < 3; i++) Visit(hero);
        Assert.Equal(2, byLevels.Level);
        Assert.True(byLevels.IsUnlocked);
        Assert.Equal(70, hero.account.Get(coin));

        UnityEngine.Object.Destroy(byLevels.gameObject);
        var looping = NewZone(Flow.ByLevelsWithLoopOnLastCondition, 0f, 10, 20);
        // A new account id keeps this zone off the "zone" account, which already holds the first
        // zone's level.
        TestUtil.Set(looping, "_account", new Vault.Account("loop") { stats = ScriptableObject.CreateInstance<IncrementalStat>() });
        looping.gameObject.SetActive(true);
        // The looping flow charges the last price again on the third visit: 70 - 10 - 20 - 20 = 20
        // coins, Level 3, and the zone never counts as unlocked.
        for (int i = 0; i < 3; i++) Visit(hero);
        Assert.Equal(3, looping.Level);
        Assert.False(looping.IsUnlocked);
        Assert.Equal(20, hero.account.Get(coin));
    }

    [Fact]
    public void ACollecterStillWaitingWhenAnotherPaysWaitsAgainAndPaysTheNextLevel()
    {
        NewWorld();
        var zone = NewZone(Flow.ByLevels, 0.5f, 10, 20);
        zone.gameObject.SetActive(true);
        // Only this first hero holds money, 30 coins. The second one, entering at 0.3 s, holds
        // none.
        NewHero(coin, Vector3.zero, 30);
        EngineLoop.Run(0.3f);
        NewHero(coin, Vector3.zero, 0);
        EngineLoop.Run(0.4f);
        // At 0.7 s the first hero has paid 10 after its 0.5 s wait. Level 2 by 1.3 s means the
        // remaining 20 coins were paid after another wait.
        Assert.Equal(1, zone.Level);
        EngineLoop.Run(0.6f);
        Assert.Equal(2, zone.Level);
    }

    [Fact]
    public void CollecterShortOfMoneyPaysWhatItHoldsAndLeavingStopsThePayment()
    {
        NewWorld();
        var zone = NewZone(Flow.ByLevels, 0f, 10);
        zone.gameObject.SetActive(true);
        var hero = NewHero(coin, Away, 4);

        // Holding only 4 coins against a price of 10, the hero pays all 4, and the zone account
        // keeps them: 4 / 10 = 0.4 of the price.
        Visit(hero);
        Assert.Equal(0, hero.account.Get(coin));
        Assert.Equal(4, zone.Account.Get(coin));
        Assert.Equal(0.4f, zone.NormalizedHardLockAmount, 3);
        Assert.False(zone.IsUnlocked);

        // Money gained while the hero is away is not taken; all 10 coins remain a second later.
        hero.account.Gain(coin, 10);
        EngineLoop.Run(1f);
        Assert.Equal(10, hero.account.Get(coin));

        // The next visit pays only the 6 still owed, 10 - 6 = 4, and the zone unlocks.
        Visit(hero);
        Assert.Equal(4, hero.account.Get(coin));
        Assert.True(zone.IsUnlocked);
    }

    [Fact]
    public void ZoneLevelAndStateComeBackAfterAReload()
    {
        string save = Path.Combine(Path.GetTempPath(), "unlock-tests-" + Guid.NewGuid());
        NewWorld(save);
        NewZone(Flow.ByLevels, 0f, 10, 20).gameObject.SetActive(true);
        // The first world pays the 10-coin first level and saves it into the shared folder.
        Visit(NewHero(coin, Away, 10));

        // A second world over the same folder, with a zone on the same account id, picks up that
        // level.
        NewWorld(save);
        var zone = NewZone(Flow.ByLevels, 0f, 10, 20);
        zone.gameObject.SetActive(true);
        EngineLoop.Step(0.02f);
        Assert.Equal(1, zone.Level);
        Assert.True(zone.IsActive);
        // At level 1 the zone's single price is the second one, 20.
        Assert.Equal(20, zone.PriceList.Single().Get());
    }

    [Fact]
    public void VisualZoneShowsPriceFillTimerAndPlaysItsEffectOnUnlock()
    {
        NewWorld();
        // A 2 s delay leaves time to read the timer before any payment.
        var zone = NewZone(Flow.ByLevels, 2f, 10);
        var visual = Add<VisualZone>(zone.gameObject, "Visual");
        var levelText = Add<TextMeshProUGUI>(visual.gameObject, "Level");
        var template = Add<PriceRender>(visual.gameObject, "Price");
        TestUtil.Set(template, "_text", template.gameObject.AddComponent<TextMeshProUGUI>());
        var fill = Add<Image>(Child(visual.gameObject, "Bar"), "Fill");
        var timer = Add<CounterRender>(visual.gameObject, "Timer");
        TestUtil.Set(timer, "_text", timer.gameObject.AddComponent<TextMeshProUGUI>());
        TestUtil.Set(timer.gameObject.AddComponent<ProgressBarRender>(), "_fill", timer.gameObject.AddComponent<Image>());
        var fx = Add<ParticleSystem>(visual.gameObject, "FX");
        // The display's private fields are wired by name to the zone and to the children built
        // above.
        foreach (var (field, value) in new (string, object)[] { ("_unlockZone", zone), ("_levelDisplay", levelText.gameObject),
            ("_levelText", levelText), ("_priceRenderer", template.gameObject), ("_visualFillAmount", fill), ("_enterTimerDisplay", timer.gameObject), ("_onConditionSuccessFX", fx) })
            TestUtil.Set(visual, field, value);
        zone.gameObject.SetActive(true);
        var hero = NewHero(coin, Away, 4);
        // The shown price row is a copy made from the template when the zone activates, so its
        // text is read from that list.
        TMP_Text price = TestUtil.Get<List<PriceRender>>(visual, "_priceDisplayList").Single().GetComponent<TextMeshProUGUI>();

        hero.transform.position = Vector3.zero;
        EngineLoop.Run(1f);
        // After 1 s of the 2 s delay the timer reads "1" while the price is still the full 10.
        Assert.Equal("1", timer.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("10", price.text);
        EngineLoop.Run(1.5f);
        // Past the delay the hero pays its 4 coins: 10 - 4 = 6 is shown, and the bar fill is 4 /
        // 10.
        Assert.Equal("6", price.text);
        Assert.Equal(0.4f, fill.fillAmount, 3);

        // Six more coins cover the rest, which plays the effect and shows the level as "LVL1".
        hero.account.Gain(coin, 6);
        EngineLoop.Run(0.5f);
        Assert.True(fx.isPlaying);
        Assert.Equal("LVL1", levelText.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void LegacyZoneUnlocksForTheCharacterAndItsDisplayFollows()
    {
        NewWorld();
        var go = new GameObject("OldZone");
        go.SetActive(false);
        go.AddComponent<BoxCollider>().isTrigger = true;
        var zone = go.AddComponent<UnlockZone_OLD>();
        // The old zone's account uses the same id as the hero's _id.
        TestUtil.Set(zone, "_account", new Vault.Account("hero"));
        TestUtil.Set(zone, "_unlockPrice", new[] { new Vault.SimplePrice(coin, 10) });
        TestUtil.Set(zone, "_enterTimer", 1f);
        TestUtil.Set(zone, "_curveTimer", 1f);
        TestUtil.Set(zone, "_paymentCurve", new AnimationCurve());
        zone.Events = new Events { OnZoneUnlocked = new UnityEvent<bool>() };
        var visual = Add<VisualZone_OLD>(go, "Visual");
        var template = Add<PriceRender>(visual.gameObject, "Price");
        TestUtil.Set(template, "_text", template.gameObject.AddComponent<TextMeshProUGUI>());
        var fill = Add<Image>(Child(visual.gameObject, "Bar"), "Fill");
        var timer = Child(visual.gameObject, "Timer");
        foreach (var (field, value) in new (string, object)[] { ("_priceRenderer", template.gameObject), ("_visualFillAmount", fill), ("_enterTimerDisplay", timer) })
            TestUtil.Set(visual, field, value);
        // Here the hero exists before the zone is activated.
        var hero = NewHero(coin, Away, 5);
        go.SetActive(true);
        EngineLoop.Step(0.02f);
        var price = TestUtil.Get<List<PriceRender>>(visual, "_priceDisplayList").Single().gameObject;

        hero.transform.position = Vector3.zero;
        EngineLoop.Run(0.5f);
        Assert.True(timer.activeSelf);
        Assert.True(price.activeSelf);
        // Halfway through the 1 s enter timer, the bar's x scale sits strictly between empty and
        // full.
        Assert.InRange(fill.transform.localScale.x, 0.05f, 0.99f);
        Assert.False(zone.Unlock);
        hero.account.Gain(coin, 3);
        EngineLoop.Run(0.1f);
        // The price text tracks the hero's balance: with 5 + 3 = 8 coins, "2" of the 10 remains.
        Assert.Equal("2", price.GetComponent<TextMeshProUGUI>().text);

        hero.account.Gain(coin, 2);
        EngineLoop.Run(0.2f);
        // Reaching 10 coins unlocks the zone and hides the timer. Leaving afterwards must raise no
        // exception.
        Assert.True(zone.Unlock);
        Assert.False(timer.activeSelf);
        hero.transform.position = Away;
        EngineLoop.Run(0.1f);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
