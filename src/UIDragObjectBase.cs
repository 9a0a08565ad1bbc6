using UnityEngine;

// a base object of drag
public class UIDragObjectBase : IgnoreTimeScale
{
	void Start(){
	}

	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Empty hooks for subclasses to override; UIDragObjectContents forwards child events to them.
	/// </summary>
	public virtual void OnScroll  (float delta){}
	public virtual void OnDrag    (Vector2 delta){}
	public virtual void OnPress   (bool pressed){}
}
