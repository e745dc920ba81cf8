/*
 * Unity component that holds a serialized RenderSettingData and, when applyAtStart is set, calls
 * that data's Apply in Start.
 */
using UnityEngine;

namespace DalbeNix.RenderSettings
{
	public class RenderSetting : MonoBehaviour
	{
		[SerializeField]
		private bool applyAtStart;

		[SerializeField]
		private RenderSettingData renderSettingsData;

		protected void Start()
		{
			if(this.applyAtStart) this.Apply();
		}

		protected void Apply()
		{
			this.renderSettingsData.Apply();
		}
	}
}
