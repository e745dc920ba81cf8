/*
 * Attribute, applicable only to classes, that carries a setting category, a main-category flag and
 * a setting name.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public class MayoEditorSettings : Attribute
{
	public string SettingCategory;

	public bool IsMainCategory;

	public string SettingName;
}
