/*
 * Describes one remote-configured static field: its key, type name, value text and the FieldInfo
 * used to write it. SetValue converts text by the stored type name and writes it to the static
 * field. ResetToPlayerPrefValue pulls the RemoteSettings value for key into the field, using the
 * field's current value as the getter's default.
 */
namespace DalbeNix.RemoteConfigs
{
	using System.Reflection;
	using UnityEngine;

	[System.Serializable]
	public partial class RemoteConfig
	{
		[SerializeField]
		private string key;
		public string Key { get => key; }

		[SerializeField]		
		private string description;
		public string Description { get => description; }

		[SerializeField]
		private string type;
		public string Type { get => type; }
		
		[SerializeField]
		private string value;
		public string Value { get => value; }
    	
    	FieldInfo field;
    	public FieldInfo Field { get => field; }

		public RemoteConfig(string _key, string _type, string _value, FieldInfo _field)
		{
			this.key = _key;
			this.type = _type;
			this.value = _value;
			this.field = _field;
		}
		
		public void SetValue(string _value)
		{
		    if(field != null) 
	        {
	            // The null target works because the field is static.
	            field.SetValue(null, DalbeNix.Core.CSharp.CSharpUtility.GetConvertValue(_value, this.type));
	        }
		}

		public bool ResetToPlayerPrefValue()
		{
			// Each guard returns false with the field untouched.
			if(Application.isPlaying == false) return false;
			if(field == null) return false;
			if(RemoteSettings.HasKey(key) == false) return false;

        	try
        	{
        		// The field's declared type is read, so a string field that is null reads too.
        		var _value = field.GetValue(null);
        		// A field of any type other than bool, int, float or string is left as is but is
        		// still logged and reported as true.
        		if(field.FieldType == typeof(bool))
    			{			    
    		        field.SetValue(null, RemoteSettings.GetBool(key, (bool)_value));		        
    			}
    			else if(field.FieldType == typeof(int))
    			{              
    		        field.SetValue(null, RemoteSettings.GetInt(key, (int)_value));	            
    			}
    			else if(field.FieldType == typeof(float))
    			{				
    	            field.SetValue(null, RemoteSettings.GetFloat(key, (float)_value));	            
    			}
    			else if(field.FieldType == typeof(string))
    			{				
    	            field.SetValue(null, RemoteSettings.GetString(key, (string)_value));
    			}
				Debug.Log($"远程配置 {field.Name} 重置为云端默认值 {field.GetValue(null)}");
        	}
        	catch(System.Exception _e)
        	{
        		// Any exception removes the PlayerPrefs entry under key and requests a fresh fetch
        		// before logging and returning false.
        		PlayerPrefs.DeleteKey(key);
	            RemoteSettings.ForceUpdate();
        		Debug.LogException(_e);
        		return false;
        	}
			return true;
		}
	}
}
