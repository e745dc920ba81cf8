using System.Collections.Generic;
using CAR;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests
{
    static SettingToggle NewToggle(Sprite on, Sprite off)
    {
        var go = new GameObject("Sound");
        go.SetActive(false);
        go.AddComponent<Image>();
        var toggle = go.AddComponent<SettingToggle>();
        TestUtil.Set(toggle, "enabledSprite", on);
        TestUtil.Set(toggle, "disabledSprite", off);
        go.SetActive(true);
        return toggle;
    }

    [Fact]
    public void SettingToggleSwitchesStateSpriteAndEventsAndKeepsTheState()
    {
        EngineLoop.Reset();
        Sprite on = new Sprite { name = "on" }, off = new Sprite { name = "off" };
        var toggle = NewToggle(on, off);
        var heard = new List<string>();
        toggle.onToggle += v => heard.Add("toggle " + v);
        toggle.onEnable += () => heard.Add("enable");
        toggle.onDisable += () => heard.Add("disable");
        Assert.True(toggle.Enabled);

        toggle.GetComponent<Button>().onClick.Invoke();
        Assert.False(toggle.Enabled);
        Assert.Equal(off, toggle.GetComponent<Image>().sprite);
        toggle.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(on, toggle.GetComponent<Image>().sprite);
        Assert.Equal(new[] { "disable", "toggle False", "enable", "toggle True" }, heard);

        toggle.SetState(false);
        Object.Destroy(toggle.gameObject);
        EngineLoop.Step(0.02f);
        var again = NewToggle(on, off);
        Assert.False(again.Enabled);
        Assert.Equal(off, again.GetComponent<Image>().sprite);
    }
}
