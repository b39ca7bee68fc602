// Stand-in for NGUI's UIWidgetContainer, UIButtonColor, UIButton and EventDelegate: a button's state
// colours, its OnClick/OnHover message handlers and its onClick list; EventDelegate calls a target's
// method by name.
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	// The object whose widget takes the state colours (this object when not set).
	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	[NonSerialized] protected State mState = State.Normal;
	[NonSerialized] protected Color mDefaultColor;
	[NonSerialized] bool mInitDone;

	public State state { get { return mState; } set { SetState(value, false); } }

	// The widget's colour in the Normal state; read from the widget the first time it is needed.
	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set
		{
			Init();
			mDefaultColor = value;
			if (mState == State.Normal) ApplyColor();
		}
	}

	public virtual bool isEnabled { get { return enabled; } }

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		mDefaultColor = w != null ? w.color : Color.white;
	}

	// Nothing is drawn, so the colour changes at once whether or not `instant` is asked for.
	public void SetState(State state, bool instant)
	{
		Init();
		mState = state;
		ApplyColor();
	}

	void ApplyColor()
	{
		UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
		if (w == null) return;
		switch (mState)
		{
			case State.Hover: w.color = hover; break;
			case State.Pressed: w.color = pressed; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = mDefaultColor; break;
		}
	}

	protected virtual void OnHover(bool isOver)
	{
		if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false);
	}
}

public class UIButton : UIButtonColor
{
	// The button whose onClick is running.
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	// Enabled, and its collider (if it has one) enabled. The stand-in needs no collider to be clicked.
	public override bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

[Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;
	// The argument for a method that takes one (NGUI's inspector-set parameter). When not set, a
	// GameObject parameter gets the clicked button's GameObject (else the target's), a UIButton the
	// clicked button.
	public object parameter;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public EventDelegate(MonoBehaviour target, string methodName, object parameter) : this(target, methodName)
	{
		this.parameter = parameter;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; i++)
			if (list[i] != null) list[i].Execute();
	}

	// Calls the target's method of that name (any access, declared on its type or a base) that takes
	// no parameter or one it can be given.
	public bool Execute()
	{
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != methodName) continue;
				ParameterInfo[] ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1)
				{
					object arg = Argument(ps[0].ParameterType);
					if (arg == null) continue;
					args = new object[] { arg };
				}
				else if (ps.Length != 0) continue;
				m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
				return true;
			}
		}
		Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + " it can call");
		return false;
	}

	object Argument(Type type)
	{
		if (parameter != null) return type.IsInstanceOfType(parameter) ? parameter : null;
		if (type == typeof(GameObject)) return UIButton.current != null ? UIButton.current.gameObject : target.gameObject;
		if (type == typeof(UIButton) && UIButton.current != null) return UIButton.current;
		return null;
	}

	public override string ToString()
	{
		return (target != null ? target.GetType().Name : "null") + "/" + methodName;
	}
}
