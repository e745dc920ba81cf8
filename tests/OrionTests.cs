/*
 * Tests an in-game overlay that builds one entry per tagged component in the scene and, inside
 * each entry, one control per tagged member. Each test resets the engine loop and builds two
 * tagged components and the overlay through Scene. It finds a control by its target and its label
 * text, then drives the control's UI events directly and checks the component's fields, method
 * output or console text. Press redirects Console.Out around a click, so a method's printed result
 * can be compared as a string.
 */
using System;
using System.IO;
using System.Linq;
using DalbeNix.Orion;
using TMPro;
using UnityEngine;
using Xunit;

public class OrionTests
{
    // A scene with the tagged scripts and the overlay, after its first frame.
    static OrionGUI Scene(out Dummy dummy, out Dummy2 dummy2)
    {
        // Reset runs before anything is created, so each test starts from its own engine loop
        // state and its own exception list.
        EngineLoop.Reset();
        dummy = new GameObject("Dummy").AddComponent<Dummy>();
        dummy2 = new GameObject("Dummy2").AddComponent<Dummy2>();
        OrionGUI gui = new GameObject("Orion", typeof(RectTransform)).AddComponent<OrionGUI>();
        gui.settings = ScriptableObject.CreateInstance<Settings>();
        // The tests read gui.minions only after this first 0.02 s frame, which is when the overlay
        // has built its entries.
        EngineLoop.Step(0.02f);
        return gui;
    }

    static T Agent<T>(OrionGUI gui, MonoBehaviour target, string label) where T : Agent
        => (T)gui.minions.Single(m => m.target == target).agents.Single(a => a.noon.text == label);

    static string Press(MethodAgent agent, params string[] arguments)
    {
        TMP_InputField[] inputs = agent.GetComponentsInChildren<TMP_InputField>();
        // Arguments fill the input fields in child order, so arguments[i] goes to the i-th field.
        // Fields beyond the arguments keep their text, which the default-argument test relies on.
        // More arguments than fields would throw here.
        for (int i = 0; i < arguments.Length; i++) inputs[i].text = arguments[i];
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        // The finally puts the console back even when the click handler throws, so later tests
        // still write to the real output.
        try { agent.executeButton.onClick.Invoke(); }
        finally { Console.SetOut(console); }
        // Trim drops the trailing newline, so a WriteLine of "HELLO" compares equal to "HELLO".
        return log.ToString().Trim();
    }

    [Fact]
    public void TheOverlayListsTheTaggedMembersAndItsAgentsEditTheFields()
    {
        OrionGUI gui = Scene(out Dummy dummy, out Dummy2 dummy2);
        // The sequence is compared in order, so the overlay must list this component's members in
        // exactly this order.
        Assert.Equal(new[] { "dead", "index", "health", "message", "animal", "LogTime", "LogMessage", "Restart", "Log", "GoTo", "TeleportCoord", "TeleportPos", "LogAnimal" },
            gui.minions.Single(m => m.target == dummy).agents.Select(a => a.noon.text));

        CounterAgent index = Agent<CounterAgent>(gui, dummy, "index");
        index.forwardButton.onClick.Invoke();
        index.forwardButton.onClick.Invoke();
        // Two steps forward and one back make a net change of +1, which the assertion below
        // expects as the value 1.
        index.backwardButton.onClick.Invoke();
        Assert.Equal(1, dummy.index);

        InputFieldAgent pos = Agent<InputFieldAgent>(gui, dummy2, "pos");
        pos.input.text = "(1, 2.5, -3)";
        // Setting text does not fire onEndEdit, so the test fires it to make the agent parse "(1,
        // 2.5, -3)" into the Vector3.
        pos.input.onEndEdit.Invoke(pos.input.text);
        Assert.Equal(new Vector3(1f, 2.5f, -3f), dummy2.pos);

        Agent<DropAgent>(gui, dummy, "dead").dropdown.value = 1;
        Agent<ColorAgent>(gui, dummy2, "color").button.onClick.Invoke();
        // The dropdown, colour and counter label are checked only after one more frame, because
        // the assertions below expect their effects to be visible by then.
        EngineLoop.Step(0.02f);
        Assert.True(dummy.dead);
        Assert.Equal(1f, dummy2.color.a);
        Assert.Equal("1", index.currentText.text);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void AMethodButtonRunsTheMethodWithTheTypedArguments()
    {
        OrionGUI gui = Scene(out Dummy dummy, out _);
        // The typed strings "hello" and "true" are converted to the method's parameter types. The
        // method prints the upper-cased message, "HELLO".
        Assert.Equal("HELLO", Press(Agent<MethodAgent>(gui, dummy, "LogMessage"), "hello", "true"));
        Press(Agent<MethodAgent>(gui, dummy, "TeleportPos"), "4, 5, 6");
        Assert.Equal(new Vector3(4f, 5f, 6f), dummy.transform.position);
    }

    [Fact]
    public void AMethodWithDefaultArgumentsRunsWithThemWhenNothingIsTyped()
    {
        OrionGUI gui = Scene(out Dummy dummy, out _);
        // With no arguments typed, the method runs with its default arguments and prints "Hey".
        Assert.Equal("Hey", Press(Agent<MethodAgent>(gui, dummy, "LogMessage")));
    }

    [Fact]
    public void AnEnumIsSetByName()
    {
        OrionGUI gui = Scene(out Dummy dummy, out _);
        TMP_Dropdown dropdown = Agent<DropAgent>(gui, dummy, "animal").dropdown;
        // The options are found by their text, the enum member names. FindIndex would return -1 if
        // "HORSE" were not listed.
        dropdown.value = dropdown.options.FindIndex(o => o.text == "HORSE");
        Assert.Equal(Dummy.Animal.HORSE, dummy.animal);
        Assert.Equal("CAT", Press(Agent<MethodAgent>(gui, dummy, "LogAnimal"), "CAT"));
    }

    [Fact]
    public void UntaggedMembersAndScriptsAreNotListed()
    {
        OrionGUI gui = Scene(out _, out Dummy2 dummy2);
        Assert.Equal(new[] { "euh", "coord", "pos", "color" }, gui.minions.Single(m => m.target == dummy2).agents.Select(a => a.noon.text));
        // The overlay's own component has no entry, because only tagged scripts get a minion.
        Assert.DoesNotContain(gui.minions, m => m.target == gui);
    }
}
