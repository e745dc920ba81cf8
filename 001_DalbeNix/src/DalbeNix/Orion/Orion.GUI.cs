using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Sirenix.OdinInspector;
using System.Reflection;
using System;
using Ketchapp.Mayo;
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

		public void UpdateColor()
		{
			// ColorHSV with no arguments can return any hue, saturation and value, so each press
			// picks an unrelated colour.
			Color  color = UnityEngine.Random.ColorHSV();
			// The position in the type's public field array comes from column.editor.index, so
			// that index must follow the order GetFields returns for the script's runtime type.
			column.viewer.mono.GetType().GetFields()[column.editor.index].SetValue(column.viewer.mono, color);
			Gizmos.color = color;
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

		private float step;

		public override void Settings(Settings _settings)
		{
			base.Settings(_settings);
			// The chained assignment gives both arrow icons the text colour, so they match the
			// labels.
			backwardImage.color = forwardImage.color = _settings.textColor;
			backwardText.color = forwardText.color = currentText.color = _settings.textColor;
		}

		public void Load(float _step)
		{
			// Kept as a float so one counter can serve both int and float steps.
			step = _step;
		}

		public override void Tick()
		{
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
		}

		public void DropEdit()
		{
			// A vertical scale above 0.9 is read as the open state.
			var expanded = dropdown.transform.localScale.y > 0.9f;
			// When open, the content moves back under this agent; when closed, it goes inside the
			// dropdown template, which is what the dropdown builds its list from.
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
			// Calling Clear before any group exists does nothing.
			if (groups == null)
				return;

			foreach (InfoGroupUI group in groups)
				if (group)
					Destroy(group.gameObject);

			// Destroy only takes effect at the end of the frame, but the list is emptied now so no
			// stale group is used again.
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
		}

		public override void Tick()
		{
			// Return ends editing only while the field is marked as selected.
			if(selected)
				if(Input.GetKeyDown(KeyCode.Return))
					Deselect();

			// A click on the placeholder marks the field as selected. A click on anything other
			// than the input clears the mark, and a click on the input itself leaves it as it is.
			if(Input.GetMouseButtonDown(0))
				if(EventSystem.current.currentSelectedGameObject == input.placeholder.gameObject)
					Select();
				else if(EventSystem.current.currentSelectedGameObject != input.gameObject)
					Deselect();
		}

		public void InputEdit()
		{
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
		
		public void Load(MethodInfo method, MonoBehaviour mono, Orion.Command attribute)
		{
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

		public TMP_Text                       title;
		public RectTransform                  self;
		public RectTransform                  fieldHolder;
		public GridLayoutGroup                fieldLayout;

		public List<Agent>                    agents;

		public RectTransform                  foldIconRT;
		public Image                          foldIconImage;

		private bool                          folded;
		public void Fold(bool _value)
		{
		}

		public void ToggleFold()
		{
		}
	}
	#endregion
}
