using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Tween a Color property of a component. The property is looked up by name through reflection.
/// </summary>
public class TweenColorProperty: UITweener
{
	public Component PropertyType;
	public string PropertyName;
	public Color from;
	public Color to;
	object mTarget;
	PropertyInfo mProperty;

	/// <summary>
	/// Property this script will change.
	/// </summary>
	
	public PropertyInfo ObjectProperty
	{
		// Resolves the target component and property from PropertyType and PropertyName on first
		// use only; later changes to either are not picked up.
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
		// Linear blend: factor 0.25 gives 75% of from plus 25% of to.
		Color newValue = from * (1f - factor) + to * factor;
		ObjectProperty.SetValue(mTarget, System.Convert.ChangeType(newValue, ObjectProperty.PropertyType), null);
	}
	/// <summary>
	/// Starts the tweening operation.
	/// </summary>
	
	static public TweenColorProperty Begin (GameObject go, float duration, object target, string name)
	{
		TweenColorProperty comp = UITweener.Begin<TweenColorProperty>(go, duration);
		
		Type type = target.GetType();
		
		comp.PropertyName = name;
		// The property is looked up on go's component of target's type, not on target itself.
		comp.mTarget = go.GetComponent(type);
		comp.mProperty = type.GetProperty(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
		
		// Defaults only; callers set from and to after Begin.
		comp.from = Color.white;
		comp.to = Color.black;
		
		return comp;
	}
}
