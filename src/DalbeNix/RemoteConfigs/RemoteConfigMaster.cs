/*
 * Registers the static fields of RemoteSettingsKey that carry RemoteConfigAttribute as
 * RemoteConfig entries, seeding RemoteSettings with each field's current value when its key is
 * missing. Initialize, run from Start when initializeAtStart is set, registers these fields,
 * gathers the static methods of this assembly marked OnRemoteConfigsUpdated, and for the
 * GameAnalytics backend treats the configs as fetched at once. Marking them fetched copies
 * RemoteSettings values into the fields, runs the gathered callbacks, then the actions queued
 * through WhenRemoteConfigFetched.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalbeNix.Core.CSharp;
using DalbeNix.Core.DesignPatterns;
using DalbeNix.Core.Attributes;
using DalbeNix.Core.BuildHelpers;

namespace DalbeNix.RemoteConfigs
{
	[ScriptingSymbol(CoreParams.REMOTE_CONFIG)]
	public class RemoteConfigMaster : Singleton<RemoteConfigMaster>
	{
		#region 远程配置
		[SerializeField]
		private bool initializeAtStart;

		// 托管平台
	    public enum Backends
	    {
	        GameAnalytics,
		}
	    [SerializeField]
		private Backends backend;


	    // remoteConfigs
	    // 保存了当前所有远程配置
	    List<RemoteConfig> remoteConfigs = new List<RemoteConfig>();
	    // 存储了需要会调的列表
		List<Action> onRemoteConfigsUpdateds;
		// 用来测试方便的配置
		[SerializeField]
		List<RemoteConfig> debugRemoteConfigs;

	    /// <summary>
	    /// Actions added before the fetch, invoked together when RemoteConfigFetched runs.
	    /// </summary>
	    protected Action whenRemoteConfigFetched;
	    protected bool isRemoteConfigFetched;
		public void WhenRemoteConfigFetched(Action _action)
		{
			if(this.isRemoteConfigFetched) _action?.Invoke();
			else this.whenRemoteConfigFetched += _action;
		}

		protected void Start()
		{
			if(this.initializeAtStart) this.Initialize();
		}

	    public void Initialize()
	    {
			// Registration comes first so remoteConfigs is filled before RemoteConfigFetched walks
			// it.
			this.RegisterRemoteConfigsAttributes();
			// The static methods marked [OnRemoteConfigsUpdated] are called back once the values are fetched.
			this.onRemoteConfigsUpdateds = typeof(RemoteConfigMaster).Assembly.GetTypes()
				.SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(method => method.IsDefined(typeof(OnRemoteConfigsUpdatedAttribute)))
				.Select(method => (Action)Delegate.CreateDelegate(typeof(Action), method)).ToList();

		    // Only GameAnalytics is handled, and synchronously; with any other value
		    // isRemoteConfigFetched stays false and queued actions keep waiting.
		    switch (this.backend)
	        {
	            case Backends.GameAnalytics:
	            	RemoteConfigFetched();
	                break;
	            default:
	                break;
	        }
	    }

	    protected void RemoteConfigFetched()
	    {
    		// The flag is set first so a WhenRemoteConfigFetched call made from an update callback
    		// runs at once instead of joining the queue.
    		this.isRemoteConfigFetched = true;
    		// Each field takes its fetched value, converted to the field's type, before callbacks run.
    		foreach (RemoteConfig _remoteConfig in remoteConfigs) _remoteConfig.ResetToPlayerPrefValue();
    		OnRemoteConfigsUpdatedEvent();

    		this.whenRemoteConfigFetched?.Invoke();
	    }

      	private void OnRemoteConfigsUpdatedEvent()
      	{
         	// Null until Initialize has built the list.
         	if(onRemoteConfigsUpdateds == null) return;

            // Callbacks run from the last gathered to the first.
            for (int i = onRemoteConfigsUpdateds.Count - 1; i >= 0; i--)
            {
                onRemoteConfigsUpdateds[i]?.Invoke();
            }
        }
    
      	private void RegisterRemoteConfigsAttributes()
      	{
         	// 获取当前脚本本地写的所有带特性Attribute的变量
        	KeyValuePair<FieldInfo, RemoteConfigAttribute>[] _fieldInfoRemoteConfigAttributes =  ReflectionUtility.GetFieldsWithAttributes<RemoteConfigAttribute>(typeof(RemoteSettingsKey));
        	
        	if(_fieldInfoRemoteConfigAttributes == null || _fieldInfoRemoteConfigAttributes.Length == 0) return;
		
        	// 遍历所有带特性的变量
		    foreach (var pair in _fieldInfoRemoteConfigAttributes)
		    {
		        FieldInfo field = pair.Key;
		        string key = field.Name;
		        var _attribute = pair.Value;
	   	        // A non-null attribute key replaces the field name, so a field named Speed marked
	   	        // with a key of speed_v2 is registered and looked up as speed_v2.
	   	        if(_attribute != null && _attribute.Key != null) key = _attribute.Key;
	   	        
		        // 如果其中有一个变量不含有 RemoteConfig，生成
		        if (RemoteSettings.HasKey(key) == false)
		        {
		            // Only bool, int, float and string fields are seeded; a field of another type
		            // is still registered below.
		            Type fieldType = field.FieldType;
		            if(fieldType == typeof(bool))
		            {
		                RemoteSettings.SetBool(key, (bool)field.GetValue(null));
		            }
		            else if(fieldType == typeof(int))
		            {
		                RemoteSettings.SetInt(key, (int)field.GetValue(null));
		            }
		            else if(fieldType == typeof(float))
		            {
		                RemoteSettings.SetFloat(key, (float)field.GetValue(null));
		            }
		            else if(fieldType == typeof(string))
		            {
		                RemoteSettings.SetString(key, (string)field.GetValue(null));
		            }
		        }
		        

		        // A static string field that is null registers a null value.
		        remoteConfigs.Add(new RemoteConfig(key, field.FieldType.ToString(), field.GetValue(null)?.ToString(), field));
		    }
      	}

        private void ResetRemoteConfigsToLastKnownValue()
        {
            // The refetch is requested before the early return, so it happens whether or not
            // initializeAtStart is set.
            RemoteSettings.ForceUpdate();            
          
          	if(initializeAtStart) return;
        	
            foreach (RemoteConfig _remoteConfig in remoteConfigs)
            {
            	_remoteConfig.ResetToPlayerPrefValue();
            }
        }
	    #endregion
	}
}
