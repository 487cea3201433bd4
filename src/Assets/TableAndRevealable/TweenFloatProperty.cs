using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tween a float property of a component. The property is looked up by name through reflection.
/// </summary>
public class TweenFloatProperty: UITweener
{
	public Component PropertyType;
	public string PropertyName;
	public float from;
	public float to;
	object mTarget;
	PropertyInfo mProperty;

	/// <summary>
	/// Property this script will change.
	/// </summary>
	
	public PropertyInfo ObjectProperty
	{
		// Resolves the component and property from PropertyType and PropertyName on first use
		// only; later changes to either are not picked up.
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
		// Linear blend; with the default from 0 and to 1 the value equals factor.
		float newValue = from * (1f - factor) + to * factor;
		ObjectProperty.SetValue(mTarget, System.Convert.ChangeType(newValue, ObjectProperty.PropertyType), null);
	}
	/// <summary>
	/// Starts the tweening operation.
	/// </summary>
	
	static public TweenFloatProperty Begin (GameObject go, float duration, Component target, string name)
	{
		TweenFloatProperty comp = UITweener.Begin<TweenFloatProperty>(go, duration);

		// Only the type and name are stored here; the property is resolved on the first OnUpdate,
		// on this GameObject's component of that type.
		comp.PropertyType= target;
		comp.PropertyName = name;
		
		comp.from = 0;
		comp.to = 1;
		
		return comp;
	}
}
