/*
 * Animates a Vector4 property of a component from `from` to `to` by the UITweener factor, finding
 * the property by name through reflection. UIRevealablePanel uses it on a UIPanel's clipRange and
 * sets updateRevealableTable, so the parent table lays out again as the clip grows or shrinks. The
 * property and target come either from Begin or from PropertyType and PropertyName in the
 * ObjectProperty getter on first use.
 */
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tween a Vector4 property of a component. The property is looked up by name through reflection.
/// </summary>
public class TweenVector4Property: UITweener
{
	public Component PropertyType;
	public string PropertyName;
	public Vector4 from;
	public Vector4 to;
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
				// On this path the target is this GameObject's component of PropertyType's runtime
				// type, so PropertyType must be set before the first update.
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
		// Example: a factor of 0.5 from (0,0,100,0) to (0,0,100,200) gives (0,0,100,100).
		Vector4 newValue = from * (1f - factor) + to * factor;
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

		// The parent UIRevealableTable is searched for only once; if there is none, the flag is
		// cleared and the method returns, since nothing follows.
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
	
	static public TweenVector4Property Begin (GameObject go, float duration, object target, string name)
	{
		TweenVector4Property comp = UITweener.Begin<TweenVector4Property>(go, duration);
		
		Type type = target.GetType();
		
		comp.PropertyName = name;
		comp.mTarget = go.GetComponent(type);
		comp.mProperty = type.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
		
		comp.from = Vector4.zero;
		comp.to = Vector4.one;
		
		return comp;
	}
}
