/*
 * Declares three field-only property attributes that hold dropdown settings. DropDownListAttribute
 * stores either a method found by reflection on a given type or the name of a method to look up on
 * the instance.
 */
using UnityEngine;
using System.Reflection;
using System;

//  DROPDOWN USED TO DISPLAY ENUMS.
[AttributeUsage(AttributeTargets.Field)]
public class DropDownAttribute : PropertyAttribute {

}
[AttributeUsage(AttributeTargets.Field)]
public class DropDownBlockAttribute : PropertyAttribute {

}
//  DROPDOWN USED TO DISPLAY FUNCTION RESULTS.
[AttributeUsage(AttributeTargets.Field)]
public class DropDownListAttribute : PropertyAttribute {
	/// <summary>
	/// GetMethod returns null when the type has no public method with that name, and it throws when
	/// the name matches more than one overload.
	/// </summary>
	public DropDownListAttribute(Type type, string entriesFunc, bool onInstance = false) {
		Entries = type.GetMethod(entriesFunc);
		Type = type;
		OnInstance = false;
	}
	/// <summary>
	/// Only names are stored here. Entries and Type stay null, and nameGetter is optional.
	/// </summary>
	public DropDownListAttribute(string entriesFunc, string nameGetter = null) {
		Entries = null;
		Type = null;
		OnInstance = true;
		MethodName = entriesFunc;
		NameGetter = nameGetter;
	}
	public string MethodName { get; private set; }
	public string NameGetter { get; private set; }
	public Type Type { get; private set; }
	public MethodInfo Entries { get; private set; }
	public bool OnInstance { get; private set; }
}
