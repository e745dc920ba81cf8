/*
 * Editor-style agents that bind UI controls to one field or method of a target MonoBehaviour
 * through reflection. Each agent reads its field with Field().GetValue(target), usually in Tick to
 * refresh the display, and writes back by handing a typed value to Edit. Text typed by the user is
 * turned into that type with Orion.Parse. Buttons and dropdowns are wired in Load, so Load must
 * run before user input can reach the target. Minion groups agents under a foldable panel, and
 * Infos removes its info groups.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Reflection;
using System;
using System.Globalization;
using Object = UnityEngine.Object;
using String = System.String;

namespace DalbeNix.Orion
{
	#region FIELDS

	#region COLOR
	public class ColorAgent : Agent
	{
		[Header("COLOR AGENT")]
		public Button     button;
		public Image      image;
		public TMP_Text   text;

		public override void Load()
		{
			base.Load();
			button.onClick.AddListener(UpdateColor);
		}

		public override void Edit(object v)
		{
			Debug.Log($"{((Color)v).ToString()}");
		}

		/// <summary>
		/// Picks a random colour, stores it in the target field and also makes it the current
		/// Gizmos colour.
		/// </summary>
		public void UpdateColor()
		{
			Color  color = UnityEngine.Random.ColorHSV();
			Field().SetValue(target, color);
			Gizmos.color = color;
		}

		public override void Tick()
		{
			// Mirrors the field into the swatch each tick, so changes made elsewhere show up too;
			// the cast throws if the field is not a Color.
			image.color = (Color)Field().GetValue(target);
		}
	}
	#endregion

	#region COUNTER
	public class CounterAgent : Agent
	{
		[Header("COUNTER AGENT")]
		public Image      backwardImage;
		public Image      forwardImage;
		public Button     backwardButton;
		public Button     forwardButton;

		public TMP_Text   backwardText;
		public TMP_Text   forwardText;
		public TMP_Text   currentText;

		/// <summary>
		/// Read when a button is clicked, not when the listener is added, so Load(float) may run
		/// before or after Load(). Left at 0, both buttons add nothing.
		/// </summary>
		private float step;
		/// <summary>
		/// Clamping only applies when x is below y; the default (0, 0) leaves the value unbounded.
		/// </summary>
		public Vector2 range;

		public override void Settings(Settings _settings)
		{
			base.Settings(_settings);
			backwardImage.color = forwardImage.color = _settings.textColor;
			backwardText.color = forwardText.color = currentText.color = _settings.textColor;
		}

		public void Load(float _step)
		{
			step = _step;
		}

		public override void Load()
		{
			base.Load();
			backwardButton.onClick.AddListener(() => Step(-step));
			forwardButton.onClick.AddListener(() => Step(step));
		}

		/// <summary>
		/// Moves the field by delta, kept inside range when one is given (x below y).
		/// </summary>
		private void Step(float delta)
		{
			// Example: value 9, step 2, range (0, 10) gives 11, which is clamped to 10. For an int
			// field, ChangeType rounds half to even, so 2.5 becomes 2.
			float next = Convert.ToSingle(Field().GetValue(target)) + delta;
			if (range.x < range.y)
				next = Mathf.Clamp(next, range.x, range.y);
			Edit(Convert.ChangeType(next, Field().FieldType));
		}

		public override void Tick()
		{
			currentText.text = Convert.ToString(Field().GetValue(target), CultureInfo.InvariantCulture);
		}
	}
	#endregion

	#region DROPDOWN
	public class DropAgent : Agent
	{
		[Header("DROP DOWN")]
		public TMP_Dropdown dropdown;
		public RectTransform content;

		public Type type;
		public Array values;

		public override void Load()
		{
			base.Load();
			// Enums list their members by name; a bool lists False and True.
			values = type.IsEnum ? Enum.GetValues(type) : new object[] { false, true };
			List<string> names = new List<string>();
			foreach (object v in values)
				names.Add(v.ToString());
			dropdown.ClearOptions();
			dropdown.AddOptions(names);
			// When the current value is not in the list, IndexOf returns -1.
			dropdown.value = Array.IndexOf(values, Field().GetValue(target));
			dropdown.onValueChanged.AddListener(i => Edit(values.GetValue(i)));
		}

		public void DropEdit()
		{
			// A vertical scale above 0.9 counts as open. Open, the content moves under this agent;
			// closed, it moves back into the template. Passing false keeps its local layout
			// values.
			var expanded = dropdown.transform.localScale.y > 0.9f;
			if(expanded)
				content.SetParent(transform, false);
			else
				content.SetParent(dropdown.template, false);
		}
	}
	#endregion

	#region INFOS
	public class Infos : MonoBehaviour
	{
		public GameObject              prefab;

		[HideInInspector]
		public TMP_FontAsset           font;

		private List<InfoGroupUI>      groups;

		public void Clear()
		{
			// Returns early when no list exists yet, so calling Clear before any groups are made
			// is harmless.
			if (groups == null)
				return;

			foreach (InfoGroupUI group in groups)
				if (group)
					Destroy(group.gameObject);

			groups.Clear();
		}
	}
	#endregion

	#region INPUT FIELD
	public class InputFieldAgent : Agent
	{
		public TMP_InputField    input;
		private bool             selected;

		public object            link;

		public override void Load()
		{
			base.Load();
			input.text = Convert.ToString(Field().GetValue(target), CultureInfo.InvariantCulture);
			input.onEndEdit.AddListener(_ => InputEdit());
		}

		public override void Tick()
		{
			// Return ends selection only when the field was selected first.
			if(selected)
				if(Input.GetKeyDown(KeyCode.Return))
					Deselect();

			// A click that lands on the placeholder selects the field. Any other click, unless it
			// is on the input itself, clears the selection.
			if(Input.GetMouseButtonDown(0))
				if(EventSystem.current.currentSelectedGameObject == input.placeholder.gameObject)
					Select();
				else if(EventSystem.current.currentSelectedGameObject != input.gameObject)
					Deselect();
		}

		public void InputEdit()
		{
			// Parse throws on text that does not fit the field type, in which case Edit is not
			// reached.
			Edit(Orion.Parse(input.text, Field().FieldType));
		}
		
		public void Select()
		{
			selected = true;
		}

		public void Deselect()
		{
			selected = false;
		}
	}
	#endregion

	#endregion

	#region METHODS
	public class MethodAgent : Agent
	{
		
		[Header("METHOD AGENT")]
		public Button                  executeButton;
		
		private List<object>           parametorObjects;

		private string                 description;
		
		/// <summary>
		/// Asks for each argument in an input field, filled with its default where it has one; the
		/// button runs the method with the typed values.
		/// </summary>
		public void Load(MethodInfo method, MonoBehaviour mono, Orion.Command attribute)
		{
			target = mono;
			// Example: no description, category "Debug" and method Spawn gives the label
			// "Debug/Spawn".
			description = attribute.description ?? method.Name;
			if (attribute.category != null)
				description = attribute.category + "/" + description;
			noon.text = description;

			ParameterInfo[] parameters = method.GetParameters();
			TMP_InputField[] inputs = new TMP_InputField[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
			{
				inputs[i] = OrionGUI.InputField(parameters[i].Name, self);
				// Parameters without a default value start empty.
				inputs[i].text = parameters[i].HasDefaultValue ? Convert.ToString(parameters[i].DefaultValue, CultureInfo.InvariantCulture) : "";
			}

			executeButton.onClick.AddListener(() =>
			{
				// Every click reads the current text of the fields, so edits made after Load are
				// used. A parse failure throws before the method is invoked.
				parametorObjects = new List<object>();
				for (int i = 0; i < parameters.Length; i++)
					parametorObjects.Add(Orion.Parse(inputs[i].text, parameters[i].ParameterType));
				method.Invoke(mono, parametorObjects.ToArray());
			});
		}

		public override void Settings(Settings _settings)
		{
			base.Settings(_settings);
			executeButton.image.color = _settings.buttonColor;
			executeButton.image.color = _settings.buttonColor;
		}

		public override void Tick()
		{
		}
	}
	#endregion

	#region MINION
	public class Minion : MonoBehaviour
	{
		public OrionGUI                       manager;
		public MonoBehaviour                  target;
		public RectTransform                  settings;

		public TMP_Text                       title;
		public RectTransform                  self;
		public RectTransform                  fieldHolder;
		public GridLayoutGroup                fieldLayout;

		public List<Agent>                    agents;

		public RectTransform                  foldIconRT;
		public Image                          foldIconImage;

		private bool                          folded;
		/// <summary>
		/// Hides the field area and turns the icon 90 degrees while folded. folded starts false, so
		/// the first ToggleFold folds the panel.
		/// </summary>
		public void Fold(bool _value)
		{
			folded = _value;
			fieldHolder.gameObject.SetActive(!folded);
			foldIconRT.localEulerAngles = new Vector3(0f, 0f, folded ? 90f : 0f);
		}

		public void ToggleFold()
		{
			Fold(!folded);
		}
	}
	#endregion
}
