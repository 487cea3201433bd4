/*
 * Animates a Vector3 property of a component from `from` to `to` as the UITweener factor advances,
 * finding the property by name through reflection. Begin resolves the target and the property
 * right away. Otherwise the ObjectProperty getter resolves them from PropertyType on first use.
 * Each update can also flag a parent UITable or UIRevealableTable to lay itself out again, so
 * siblings follow the changing value.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tween a Vector3 property of a component. The property is looked up by name through reflection.
/// </summary>
public class TweenVector3Property: UITweener
{
	public Component PropertyType;
	public string PropertyName;
	public Vector3 from;
	public Vector3 to;
	/// <summary>
	/// When set, each update asks the nearest parent UITable to reposition; the flag is cleared if
	/// no such table exists, so the search is not repeated.
	/// </summary>
	public bool updateTable = false;
	public bool updateRevealableTable = false;
	object mTarget;
	PropertyInfo mProperty;

	UITable mTable;
	UIRevealableTable mRevealableTable;

	/// <summary>
	/// Property this script will change.
	/// </summary>
	
	public PropertyInfo ObjectProperty
	{
		get
		{
			if (mProperty == null)
			{
				Type type = PropertyType.GetType();
				mTarget = GetComponent(type);
				mProperty = type.GetProperty(PropertyName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
			}
			return mProperty;
		}
	}

	/// <summary>
	/// Tween's current value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) 
	{
		// Linear blend: a factor of 0.25 with from (0,0,0) and to (1,1,1) gives (0.25,0.25,0.25).
		Vector3 newValue = from * (1f - factor) + to * factor;
		ObjectProperty.SetValue(mTarget, System.Convert.ChangeType(newValue, ObjectProperty.PropertyType), null);

		if (updateTable)
		{
			if (mTable == null)
			{
				mTable = NGUITools.FindInParents<UITable>(gameObject);

				if (mTable == null)
				{
					updateTable = false;
				}
			}
			if (mTable != null) mTable.repositionNow = true;
		}

		if (updateRevealableTable)
		{
			if (mRevealableTable == null)
			{
				mRevealableTable = NGUITools.FindInParents<UIRevealableTable>(gameObject);

				if (mRevealableTable == null)
				{
					updateRevealableTable = false;
					return;
				}
			}
			mRevealableTable.repositionNow = true;
		}
	}
	/// <summary>
	/// Starts the tweening operation.
	/// </summary>
	
	static public TweenVector3Property Begin (GameObject go, float duration, object target, string name)
	{
		TweenVector3Property comp = UITweener.Begin<TweenVector3Property>(go, duration);
		
		Type type = target.GetType();
		
		comp.PropertyName = name;
		// The component is fetched from go by the runtime type of target, so target itself only
		// supplies the type.
		comp.mTarget = go.GetComponent(type);
		comp.mProperty = type.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
		
		comp.from = Vector3.zero;
		comp.to = Vector3.one;
		
		return comp;
	}
}
