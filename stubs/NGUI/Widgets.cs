// Stand-in for the NGUI widget kit (not the kit itself): widgets hold their size, text and
// texture; toggles, sliders, buttons and tweens run their callbacks as the scripts expect.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;
}

public class UILabel : UIWidget
{
	public string text;
	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;
}

public class UISprite : UIWidget { }

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

/// <summary>Lays its active children out in rows of columns cells.</summary>
public class UITable : MonoBehaviour
{
	public int columns = 4;
	public Vector2 cellSize = new Vector2(160, 160);

	public void Reposition()
	{
		var index = 0;
		for (var i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i);
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(index % columns * cellSize.x, -(index / columns) * cellSize.y, 0);
			index++;
		}
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange;
	bool current;

	public bool value { get { return current; } set { Set(value); } }

	/// <summary>Runs onChange only when the value changes.</summary>
	public void Set(bool state)
	{
		if (state == current) return;
		current = state;
		EventDelegate.Execute(onChange);
	}
}

/// <summary>Runs onChange at Start and whenever the value changes.</summary>
public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange;
	public bool isChanging;
	float current;

	public float value
	{
		get { return current; }
		set
		{
			var clamped = Mathf.Clamp01(value);
			if (clamped == current) return;
			current = clamped;
			EventDelegate.Execute(onChange);
		}
	}

	void Start()
	{
		EventDelegate.Execute(onChange);
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick;
}

/// <summary>Toggle plays forward from 0, and back from anywhere above 0, over duration seconds.</summary>
public class UITweener : MonoBehaviour
{
	public float tweenFactor;
	public float duration = 0.5f;
	float direction;

	public void Toggle()
	{
		direction = tweenFactor > 0 ? -1 : 1;
	}

	void Update()
	{
		if (direction == 0) return;
		tweenFactor = Mathf.Clamp01(tweenFactor + direction * Time.deltaTime / duration);
		if (tweenFactor == 0 || tweenFactor == 1) direction = 0;
		Apply(tweenFactor);
	}

	protected virtual void Apply(float factor) { }
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void Apply(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

[System.Serializable]
public class EventDelegate
{
	public MonoBehaviour target;
	public string methodName;

	public EventDelegate() { }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	/// <summary>Calls the target's method, public or not, without arguments; nothing without a target.</summary>
	public bool Execute()
	{
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		var method = target.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		method.Invoke(target, null);
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (var item in list.ToArray()) item.Execute();
	}
}

public static class NGUITools
{
	/// <summary>A copy of the prefab under parent, at local position zero, on the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var child = (GameObject)Object.Instantiate(prefab);
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localScale = Vector3.one;
		child.layer = parent.layer;
		return child;
	}
}
