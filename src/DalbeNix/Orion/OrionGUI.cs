/*
 * Builds a runtime panel that shows and edits scene scripts. Orion scans every MonoBehaviour, then
 * each script it finds gets a foldable block with one control per tagged field or method. All
 * controls are GameObjects made in code and parented under the block's grid. An edit is written
 * back into the script by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.Orion
{
	/// <summary>
	/// The overlay: on Start it subscribes the scene's scripts and builds one Minion per script with
	/// [Command] members, holding one agent per tagged field or method.
	/// </summary>
	public class OrionGUI : MonoBehaviour
	{
		/// <summary>
		/// Shared look settings handed to every agent through Settings.
		/// </summary>
		public Settings                       settings;

		/// <summary>
		/// One entry per built block, in the order Orion.minions lists them.
		/// </summary>
		public List<Minion>                   minions = new List<Minion>();

		public void Start()
		{
			// Build reads Orion.minions, so it runs after Clear and Scan.
			Orion.Clear();
			Orion.Scan(FindObjectsOfType<MonoBehaviour>());
			Build();
		}

		public void Build()
		{
			foreach (Orion.Minion data in Orion.minions)
			{
				Minion minion = Make<Minion>(data.mono.name, transform);
				minion.manager = this;
				minion.target = data.mono;
				minion.self = (RectTransform)minion.transform;
				Button header = Button(data.mono.name, minion.self);
				header.onClick.AddListener(minion.ToggleFold);
				minion.title = header.GetComponentInChildren<TMP_Text>();
				minion.foldIconImage = header.image;
				minion.foldIconRT = header.image.rectTransform;
				// fieldHolder and target must be set before any agent is made, because Agent<T>
				// parents each control under the holder and copies the target.
				minion.fieldLayout = Make<GridLayoutGroup>("Fields", minion.self);
				minion.fieldHolder = (RectTransform)minion.fieldLayout.transform;
				minion.agents = new List<Agent>();

				foreach (Orion.FieldReference field in data.fields)
					minion.agents.Add(Field(minion, field));
				foreach (Orion.MethodReference method in data.methods)
				{
					// Methods have no field, so null is passed; the method's name serves as both
					// label and button text.
					MethodAgent agent = Agent<MethodAgent>(minion, null, method.info.Name);
					agent.executeButton = Button(method.info.Name, agent.self);
					agent.Load(method.info, data.mono, method.attribute);
					agent.Settings(settings);
					minion.agents.Add(agent);
				}
				minions.Add(minion);
			}
		}

		/// <summary>
		/// Numbers get a counter, enums and bools a dropdown, colours a colour button, anything else
		/// (strings, vectors) an input field.
		/// </summary>
		private Agent Field(Minion minion, Orion.FieldReference reference)
		{
			Orion.Command command = reference.attribute;
			// GetField searches public and private instance fields only; for a static or missing
			// name it returns null, and reading FieldType then throws.
			Type type = minion.target.GetType().GetField(reference.field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).FieldType;
			// ?? replaces only a null description with the field name.
			string label = command.description ?? reference.field;
			Agent agent;

			// Only int and float get a counter; other numbers such as double or long fall through
			// to the input field.
			if (type == typeof(int) || type == typeof(float))
			{
				CounterAgent counter = Agent<CounterAgent>(minion, reference.field, label);
				counter.backwardButton = Button("-", counter.self);
				counter.forwardButton = Button("+", counter.self);
				counter.backwardImage = counter.backwardButton.image;
				counter.forwardImage = counter.forwardButton.image;
				counter.backwardText = counter.backwardButton.GetComponentInChildren<TMP_Text>();
				counter.forwardText = counter.forwardButton.GetComponentInChildren<TMP_Text>();
				counter.currentText = Make<TextMeshProUGUI>("Value", counter.self);
				counter.Load(type == typeof(int) ? command.stepInt : command.stepFloat);
				counter.range = type == typeof(int) ? (Vector2)command.rangeInt : command.rangeFloat;
				agent = counter;
			}
			else if (type.IsEnum || type == typeof(bool))
			{
				DropAgent drop = Agent<DropAgent>(minion, reference.field, label);
				drop.dropdown = Make<TMP_Dropdown>("Dropdown", drop.self);
				drop.type = type;
				agent = drop;
			}
			else if (type == typeof(Color))
			{
				ColorAgent color = Agent<ColorAgent>(minion, reference.field, label);
				color.button = Button(label, color.self);
				color.image = color.button.image;
				color.text = color.button.GetComponentInChildren<TMP_Text>();
				agent = color;
			}
			else
			{
				InputFieldAgent input = Agent<InputFieldAgent>(minion, reference.field, label);
				input.input = InputField(reference.field, input.self);
				agent = input;
			}

			// Settings and Load run last, after the subclass's own controls are wired.
			agent.Settings(settings);
			agent.Load();
			return agent;
		}

		private static T Agent<T>(Minion minion, string field, string label) where T : Agent
		{
			T agent = Make<T>(label, minion.fieldHolder);
			agent.self = (RectTransform)agent.transform;
			agent.manager = minion;
			agent.target = minion.target;
			agent.field = field;
			agent.noon = Make<TextMeshProUGUI>("Name", agent.self);
			agent.noon.text = label;
			// An edit made through the agent is written into the script's field.
			agent.onEdit = () => agent.Field().SetValue(agent.target, agent.value);
			return agent;
		}

		public static T Make<T>(string name, Transform parent) where T : Component
		{
			// The object is created with a RectTransform and T already attached, so GetComponent
			// finds T.
			GameObject gameObject = new GameObject(name, typeof(RectTransform), typeof(T));
			gameObject.transform.SetParent(parent, false);
			return gameObject.GetComponent<T>();
		}

		public static Button Button(string label, Transform parent)
		{
			Button button = Make<Button>(label, parent);
			// A Button gets no graphic by itself, so an Image is added and set as its image for
			// clicks and colour tints.
			button.image = button.gameObject.AddComponent<Image>();
			Make<TextMeshProUGUI>("Label", button.transform).text = label;
			return button;
		}

		public static TMP_InputField InputField(string hint, Transform parent)
		{
			TMP_InputField input = Make<TMP_InputField>(hint, parent);
			TMP_Text placeholder = Make<TextMeshProUGUI>("Placeholder", input.transform);
			placeholder.text = hint;
			// The hint text doubles as the placeholder shown while the field is empty.
			input.placeholder = placeholder;
			return input;
		}
	}
}
