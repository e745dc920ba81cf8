using System;
using System.Collections.Generic;
using System.IO;
using CAR;
using DalbeNix.MayoManager;
using DalbeNix.MayoManager.Advertisements;
using DalbeNix.MayoManager.Advertisements.RewardedButtons;
using DalbeNix.MayoManager.IAP;
using DalbeNix.MayoManager.UI;
using DalbeNix.MayoManager.Utils;
using DalbeNix.Menus;
using DalbeNix.Menus.Animations;
using DalbeNix.Menus.Utils;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdsTests
{
    // What the SDK stand-in writes to the log while the action runs.
    private static string Log(Action action)
    {
        // Swaps Console.Out for a StringWriter around the action and restores it in finally, so an
        // assertion failing inside the action still puts the console back for later tests;
        // everything written in the meantime is returned.
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    // As the scene holds them: the ads manager, a sprite-switching rewarded button whose result
    // goes to a yes/no popup.
    private static RewardedButtonSwitchSprite RewardedButton(out Button button, out Image image, out List<bool> rewards)
    {
        new GameObject("Ads").AddComponent<Advertisement>();
        var go = new GameObject("Rewarded", typeof(RectTransform));
        // Kept inactive until every field is set; the popup is then activated before the button,
        // so the popup is already live when the button is first enabled.
        go.SetActive(false);
        button = go.AddComponent<Button>();
        image = go.AddComponent<Image>();
        var rewarded = go.AddComponent<RewardedButtonSwitchSprite>();
        TestUtil.Set(rewarded, "button", button);
        TestUtil.Set(rewarded, "image", image);
        TestUtil.Set(rewarded, "spriteVideoAvailable", new Sprite { name = "available" });
        TestUtil.Set(rewarded, "spriteVideoNotAvailable", new Sprite { name = "notAvailable" });
        var popup = new GameObject("Popup").AddComponent<ButtonYesNoRewarded>();
        popup.gameObject.SetActive(false);
        TestUtil.Set(popup, "noButtonCanvasGroup", popup.gameObject.AddComponent<CanvasGroup>());
        // The click chain is button, then OnClickAfterRewarded, then
        // popup.OnClickYesAfterRewarded, then the popup's OnYesAfterRewarded, then the granted
        // list, so every rewarded click appends the bool the popup passes on; rewards is that
        // list.
        var afterRewarded = new ClickAfterRewardedEvent();
        afterRewarded.AddListener(popup.OnClickYesAfterRewarded);
        TestUtil.Set(rewarded, "OnClickAfterRewarded", afterRewarded);
        var granted = new List<bool>();
        var onYes = new ClickAfterRewardedEvent();
        onYes.AddListener(granted.Add);
        TestUtil.Set(popup, "OnYesAfterRewarded", onYes);
        rewards = granted;
        popup.gameObject.SetActive(true);
        go.SetActive(true);
        return rewarded;
    }

    [Fact]
    public void RewardedButtonFollowsTheAdsReadinessAndPassesTheWatchedAdOn()
    {
        EngineLoop.Reset();
        var rewarded = RewardedButton(out Button button, out Image image, out List<bool> rewards);
        // Its icon turns by steps while no video is ready.
        foreach (var (field, value) in new (string, object)[] { ("rotateVideoNotAvailable", true), ("rotateSpeed", 360f), ("rotateStep", 8) })
            TestUtil.Set(rewarded, field, value);
        // Toggled off and on after the rotate fields were set, so enabling happens with them in
        // place; at this point no video is ready, so the button refuses clicks and shows the
        // not-available sprite.
        rewarded.gameObject.SetActive(false);
        rewarded.gameObject.SetActive(true);
        Assert.False(button.interactable);
        Assert.Equal("notAvailable", image.sprite.name);

        // After 10.1 simulated seconds an ad is expected to be ready: the button turns
        // interactable and switches to the available sprite.
        EngineLoop.Run(10.1f);
        Assert.True(button.interactable);
        Assert.Equal("available", image.sprite.name);
        // Another 0.4 s with a video available must leave the icon at identity rotation, so the
        // stepped turning happens only while no video is ready.
        EngineLoop.Run(0.4f);
        Assert.Equal(Quaternion.identity, image.rectTransform.localRotation);
        // A successful watch reaches the popup chain as exactly one true.
        rewarded.OnClick();
        Assert.Equal(new[] {true}, rewards);

        // With ads set to fail, readiness is expected to be lost within 10 s, which turns the
        // button and its sprite back to the not-available state.
        EngineLoop.SetAdsFail(true);
        EngineLoop.Run(10f);
        Assert.False(button.interactable);
        Assert.Equal("notAvailable", image.sprite.name);
    }

    [Fact]
    public void AFailedAdGrantsNothing()
    {
        EngineLoop.Reset();
        var rewarded = RewardedButton(out _, out _, out List<bool> rewards);
        // A failing ad still reports through the chain, but with false, so the list holds one
        // false instead of staying empty.
        EngineLoop.SetAdsFail(true);
        rewarded.OnClick();
        Assert.Equal(new[] {false}, rewards);
    }

    [Fact]
    public void YesNoPopupShowsItsNoButtonAfterTheDelay()
    {
        EngineLoop.Reset();
        var popup = new GameObject("Popup").AddComponent<ButtonYesNoRewarded>();
        popup.gameObject.SetActive(false);
        var no = popup.gameObject.AddComponent<CanvasGroup>();
        TestUtil.Set(popup, "noButtonCanvasGroup", no);
        // With a 1 s delay the No button is expected to be still locked at 1.2 s, and interactive
        // with alpha 1 by 1.4 s, so the reveal completes between those two checks rather than
        // exactly at the delay.
        TestUtil.Set(popup, "noButtonDelay", 1f);
        popup.gameObject.SetActive(true);
        EngineLoop.Run(1.2f);
        Assert.False(no.interactable);
        EngineLoop.Run(0.2f);
        Assert.True(no.interactable);
        Assert.Equal(1f, no.alpha);
    }

    // As the scene holds it: a menu button with a short click animation, a fetching and a ready icon.
    private static RewardedVideoButton VideoButton(out GameObject fetching, out GameObject ready)
    {
        var go = new GameObject("RV", typeof(RectTransform), typeof(Button));
        go.SetActive(false);
        var rv = go.AddComponent<RewardedVideoButton>();
        // A 0.1 s scale animation plays on click; after each click the tests run 0.2 s, which is
        // longer than this duration.
        var click = ScriptableObject.CreateInstance<ScaleSettings>();
        TestUtil.Set(click, "_duration", 0.1f);
        TestUtil.Set(rv, "_clickAnimation", click);
        TestUtil.Set(rv, "_placementName", "bonus");
        // The fetching and ready objects come back through out parameters so that tests can see
        // which of the two the button shows.
        TestUtil.Set(rv, "_fetchingObject", fetching = new GameObject("Fetching", typeof(RectTransform)));
        TestUtil.Set(rv, "_readyObject", ready = new GameObject("Ready"));
        go.SetActive(true);
        return rv;
    }

    [Fact]
    public void RewardedVideoButtonShowsTheAdOnceWhenReadyAndReportsItWatched()
    {
        EngineLoop.Reset();
        var rv = VideoButton(out GameObject fetching, out GameObject ready);
        // Right after activation the button shows the fetching object; after 1.5 s it is expected
        // to be ready, with the two icons swapped.
        Assert.True(fetching.activeSelf);
        Assert.False(ready.activeSelf);
        EngineLoop.Run(1.5f);
        Assert.True(rv.IsReady && ready.activeSelf);
        Assert.False(fetching.activeSelf);

        int watched = 0;
        rv.OnRvSuccess += () => watched++;
        // The button is re-enabled before the click; the click must then fire OnRvSuccess exactly
        // once, and IsReady must be false afterwards.
        rv.gameObject.SetActive(false);
        rv.gameObject.SetActive(true);
        rv.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.2f);
        Assert.Equal(1, watched);
        Assert.False(rv.IsReady);
    }

    [Fact]
    public void AFailedVideoGrantsNoBonusOffer()
    {
        EngineLoop.Reset();
        var rv = VideoButton(out _, out _);
        // The offer menu is built inactive, its button is wired in, and only then is it enabled;
        // the subscription that follows goes through RVMenu.Instance.
        var offer = new GameObject("Offer", typeof(RectTransform), typeof(Canvas));
        offer.SetActive(false);
        TestUtil.Set(offer.AddComponent<RVMenu>(), "_rewardedVideoButton", rv);
        offer.SetActive(true);
        int granted = 0, failed = 0;
        RVMenu.Instance.RewardedVideoSuccessEvent += _ => granted++;
        rv.OnRvFail += () => failed++;

        // A failed video must count one OnRvFail and no grant. After ads are switched back on, a
        // second click on the same button grants once, so a failure still leaves the button
        // usable.
        EngineLoop.SetAdsFail(true);
        rv.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.2f);
        Assert.Equal((0, 1), (granted, failed));
        EngineLoop.SetAdsFail(false);
        rv.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(0.2f);
        Assert.Equal(1, granted);
    }

    private class ShopButton : IAPButton
    {
        /// <summary>
        /// Counts ApplyPurchase calls so a test can see whether a purchase was applied, without the
        /// purchase having any other effect.
        /// </summary>
        public int applied;
        protected override void ApplyPurchase() => applied++;
    }

    private static ShopButton IAPButton(PurchasingObjects product, out TMP_Text price)
    {
        // The object is named after the product, and the price label sits on a separate object
        // that is handed back through price.
        var go = new GameObject(product.ToString(), typeof(RectTransform), typeof(Button));
        go.SetActive(false);
        var iapButton = go.AddComponent<ShopButton>();
        TestUtil.Set(iapButton, "purchaseObject", product);
        price = new GameObject("Price").AddComponent<TextMeshProUGUI>();
        TestUtil.Set(iapButton, "priceText", price);
        go.SetActive(true);
        return iapButton;
    }

    [Fact]
    public void IAPButtonShowsItsProductAndPriceOnceTheStoreIsReached()
    {
        EngineLoop.Reset();
        var iapButton = IAPButton(PurchasingObjects.RemoveAds, out TMP_Text price);
        Button button = iapButton.GetComponent<Button>();
        // The button stays off until the store answers; SetStoreProducts with the RemoveAds id
        // turns it on and writes the price string into the label.
        Assert.False(button.interactable);

        EngineLoop.SetStoreProducts(("RemoveAds", "$1.99"));
        Assert.True(button.interactable);
        Assert.Equal("$1.99", price.text);

        // With purchases paid, one click applies the purchase once and disables the button. The
        // button stays disabled after a disable and enable cycle, so the owned state survives
        // re-enabling.
        EngineLoop.SetPurchasesPaid(true);
        button.onClick.Invoke();
        Assert.Equal(1, iapButton.applied);
        Assert.False(button.interactable);
        iapButton.gameObject.SetActive(false);
        iapButton.gameObject.SetActive(true);
        Assert.False(button.interactable);
    }

    [Fact]
    public void AnUnpaidPurchaseChangesNothingAndAnOwnedNoAdsHidesItsButton()
    {
        EngineLoop.Reset();
        var iapButton = IAPButton(PurchasingObjects.NoAds, out _);
        Button button = iapButton.GetComponent<Button>();
        EngineLoop.SetStoreProducts(("NoAds", "$2.99"));
        int confirmed = 0;
        iapButton.OnConfirmPurchase += () => confirmed++;

        // Without SetPurchasesPaid, the click fires OnConfirmPurchase but applies nothing. The
        // button stays usable and visible, and the SDK keeps NoAds locked.
        button.onClick.Invoke();
        Assert.Equal(0, iapButton.applied);
        Assert.Equal(1, confirmed);
        Assert.True(button.interactable && iapButton.gameObject.activeSelf);
        Assert.False(Ketchapp.MayoSDK.IAP.IsUnlocked("NoAds"));

        // Once the purchase is paid, NoAds is applied once and the button hides its whole object
        // instead of only turning off the button.
        EngineLoop.SetPurchasesPaid(true);
        button.onClick.Invoke();
        Assert.Equal(1, iapButton.applied);
        Assert.False(iapButton.gameObject.activeSelf);
    }

    [Fact]
    public void IAPStoreLoadsItsItemsAndSavesEachPurchase()
    {
        EngineLoop.Reset();
        // A single preset item, read from JSON, is given to the store as its savePresets.
        var preset = JsonUtility.FromJson<IAPItemSave>("{\"purchasingObj\":1}");
        var save = ScriptableObject.CreateInstance<IAPSave>();
        // DeleteFile clears anything an earlier run left on disk, so the first check sees an
        // unpurchased item and the later Load reads only this test's purchase.
        save.DeleteFile();
        var store = ScriptableObject.CreateInstance<IAPStore>();
        TestUtil.Set(store, "save", save);
        TestUtil.Set(store, "savePresets", new[] {preset});
        var bought = new List<PurchasingObjects>();
        store.OnPurchaseProduct += bought.Add;
        int fetched = 0;
        store.OnProductsFetch += () => fetched++;

        // After Initialise, one SetStoreProducts call must raise OnProductsFetch once, and a paid
        // BuyProductById made directly on the SDK must reach OnPurchaseProduct with NoAds.
        store.Initialise();
        Assert.False(save.GetItem(PurchasingObjects.NoAds).IsPurchased);
        EngineLoop.SetStoreProducts(("NoAds", "$2.99"));
        Assert.Equal(1, fetched);
        EngineLoop.SetPurchasesPaid(true);
        Ketchapp.MayoSDK.IAP.BuyProductById("NoAds", null);
        Assert.Equal(new[] {PurchasingObjects.NoAds}, bought);

        // A fresh IAPSave loaded from disk must see the item unlocked, which shows the purchase
        // was written out and not only kept in memory.
        var loaded = ScriptableObject.CreateInstance<IAPSave>();
        loaded.Load();
        Assert.True(loaded.GetItem(PurchasingObjects.NoAds).IsUnlocked());
    }

    [Fact]
    public void IAPLoadingMenuShowsWhileTheStoreLoads()
    {
        EngineLoop.Reset();
        var managerObject = new GameObject("MenuManager");
        managerObject.SetActive(false);
        var manager = managerObject.AddComponent<MenuManager>();
        // The menu manager gets the loading menu as its only prefab, and screen-space camera use
        // is turned off before activation.
        manager.UseScreenSpaceCamera = false;
        TestUtil.Set(manager, "_menusPrefabs", new List<GameObject> {EngineLoop.CreatePrefab("IAPLoadingMenu", typeof(RectTransform), typeof(IAPLoadingMenu))});
        managerObject.SetActive(true);
        var store = ScriptableObject.CreateInstance<IAPStore>();
        TestUtil.Set(store, "save", ScriptableObject.CreateInstance<IAPSave>());

        // One second after Initialise, with no products yet, the loading menu is open. An empty
        // SetStoreProducts call, meaning the store answers with nothing, is enough for the menu to
        // reach Hidden a second later.
        store.Initialise();
        EngineLoop.Run(1f);
        Assert.True(IAPLoadingMenu.Instance.IsOpen);
        EngineLoop.SetStoreProducts();
        EngineLoop.Run(1f);
        Assert.Equal(Menu.States.Hidden, IAPLoadingMenu.Instance.State);
    }

    [Fact]
    public void AnalyticsEventsReachTheSdkWithTheirValues()
    {
        EngineLoop.Reset();
        string log = Log(() =>
        {
            // Level 3 of world 2 is tagged boss, so every expected line starts with the world and
            // then the level. The 1.5 s EngineLoop.Step between start and complete must show up as
            // the Time value, the custom Coins event as value=12, and Money as its two raw
            // numbers.
            var level = Analytics.GetLevel(3, "boss").SetWorld(2);
            level.ProgressionStart();
            level.GetStep(1);
            EngineLoop.Step(1.5f);
            level.ProgressionComplete().ProgressionFailed().CustomEvent("Coins", 12f).Money(5, 100);
        });
        Assert.Contains("[Analytics] 2_3_ProgressionStart_boss", log);
        Assert.Contains("[Analytics] 2_3_ProgressionComplete_boss", log);
        Assert.Contains("[Analytics] 2_3_Step_1_ProgressionFailed", log);
        Assert.Contains("[Analytics] 2_3_Time value=1.5", log);
        Assert.Contains("[Analytics] 2_3_Coins value=12", log);
        Assert.Contains("[Analytics] Money 5 100", log);
    }

    [Fact]
    public void LoadingAdsBackgroundRunsItsFirstCallbackOnce()
    {
        EngineLoop.Reset();
        var background = new GameObject("Loading").AddComponent<LoadingAdsBackground>();
        var calls = new List<string>();
        // Only the first callback may run. A second Activate while the background is active, the
        // repeated Deactivate, and an Activate that is closed by ButtonClose must all add nothing.
        background.Activate(() => calls.Add("first"));
        background.Activate(() => calls.Add("second"));
        background.Deactivate();
        background.Deactivate();
        background.Activate(() => calls.Add("closed"));
        background.ButtonClose();
        background.Deactivate();
        Assert.Equal(new[] {"first"}, calls);
    }

    [Fact]
    public void ABonusAtALaneOffersItsBonusWhichOnlyAWatchedAdGrantsWithItsTimer()
    {
        var player = Play.Boot(0);
        var spawner = UnityEngine.Object.FindObjectOfType<RvBonusSpawner>();
        // Only the first bonus prefab is kept, so whatever spawns is of one known kind.
        TestUtil.Set(spawner, "_bonusPrefabs", new[] {TestUtil.Get<RvBonus[]>(spawner, "_bonusPrefabs")[0]});
        // After 8.1 s the bonus is expected to stand on the first spawn spot of an active lane.
        EngineLoop.Run(8.1f);
        var bonus = UnityEngine.Object.FindObjectOfType<RvBonus>();
        Vector3 spot = bonus.transform.position;
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Lane>(), lane => lane.IsActive && lane.RvBonusSpawnSpots[0].position == spot);
        // Round the lane's benches, onto the bonus.
        Play.Walk((player.transform.position.x, spot.z), (spot.x, spot.z));
        // One second after the player reaches the bonus, the speed bonus offer must be open.
        EngineLoop.Run(1f);
        SpeedRVBonusMenu offer = SpeedRVBonusMenu.Instance;
        Assert.True(offer.IsOpen);
        Button watch = TestUtil.Get<Component>(offer, "_rewardedVideoButton").GetComponent<Button>();

        // A failed ad leaves the offer open and the bonus in place, and no timer menu exists.
        EngineLoop.SetAdsFail(true);
        watch.onClick.Invoke();
        EngineLoop.Run(0.5f);
        Assert.True(offer.IsOpen && bonus);
        Assert.False(SpeedBonusTimerMenu.Instance);

        // A watched ad removes the bonus, hides the offer and opens the timer menu.
        EngineLoop.SetAdsFail(false);
        watch.onClick.Invoke();
        EngineLoop.Run(0.5f);
        Assert.False(bonus || offer.gameObject.activeSelf);
        Assert.True(SpeedBonusTimerMenu.Instance.IsOpen);
        // Both walks cover 4 units. The first, made while the timer runs, must return 0.4 to 0.5.
        // The second, made after the 5 s wait has closed the timer, must return 0.8 to 0.9, so the
        // bonus roughly halves the value.
        Assert.InRange(Play.Walk((spot.x, spot.z - 4)), 0.4f, 0.5f);
        EngineLoop.Run(5f);
        Assert.False(SpeedBonusTimerMenu.Instance.gameObject.activeSelf);
        Assert.InRange(Play.Walk((spot.x, spot.z)), 0.8f, 0.9f);
        // No exception may have been recorded by the engine loop at any point in the run.
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AutoAdsEnabledRemotelyCountDownThenShowTheInterstitialEveryPeriod()
    {
        // The test runs once with auto ads enabled remotely and once with them disabled, both with
        // a 10 s period.
        foreach (bool enabled in new[] {true, false})
        {
            EngineLoop.Reset();
            RemoteSettings.SetBool("autoAdsEnable", enabled);
            RemoteSettings.SetInt("autoAdsEvery", 10);
            string log = Log(() =>
            {
                Scenes.BuildBoot();
                // m_lastAdsAt is set to zero so the period counts from the start of the run.
                TestUtil.Set(Advertisement.Instance, "m_lastAdsAt", 0f);
                // Nothing may show before 9.9 s; by 10.9 s the countdown menu is open only when
                // auto ads are enabled.
                EngineLoop.Run(9.9f);
                Assert.False(AutoAdsMenu.Instance);
                EngineLoop.Run(1f);
                Assert.Equal(enabled, AutoAdsMenu.Instance && AutoAdsMenu.Instance.IsOpen);
                EngineLoop.Run(16f);
            });
            // Over 26.9 s in all (9.9 + 1 + 16), two interstitials are expected when auto ads are
            // enabled and none otherwise. Each one is counted by splitting the log on its watched
            // line.
            Assert.Equal(enabled ? 2 : 0, log.Split("[Ads] Interstitial auto_ads watched").Length - 1);
        }
    }
}
