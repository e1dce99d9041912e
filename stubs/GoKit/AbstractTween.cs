// Stand-in for the GoKit tween library: what single tweens, chains and flows share (play, destroy,
// completion handler).
using System;

public abstract class AbstractTween
{
	internal enum TweenState
	{
		Paused,
		Running,
		Complete,
		Destroyed
	}

	internal TweenState state = TweenState.Paused;
	internal UpdateType updateType = UpdateType.Update;
	internal Action<AbstractTween> onCompleteHandler;
	/// <summary>Set once a chain or flow owns the tween; the owner then advances it instead of Go.</summary>
	internal bool isInCollection;

	#region Public methods
	public void setOnCompleteHandler(Action<AbstractTween> _onComplete)
	{
		onCompleteHandler = _onComplete;
	}

	public virtual void play()
	{
		if (state == TweenState.Destroyed)
			return;

		if (state == TweenState.Complete)
			reset();

		state = TweenState.Running;
		if (!isInCollection)
			Go.addTween(this);
	}

	/// <summary>
	/// Rewinds to the start, skips _time seconds and plays on from there.
	/// </summary>
	public void goToAndPlay(float _time)
	{
		if (state == TweenState.Destroyed)
			return;

		reset();
		state = TweenState.Running;
		if (_time > 0f)
			step(_time);

		if (state == TweenState.Running && !isInCollection)
			Go.addTween(this);
	}

	/// <summary>
	/// Stops the tween for good where it is, without calling its completion handler.
	/// </summary>
	public virtual void destroy()
	{
		state = TweenState.Destroyed;
		Go.removeTween(this);
	}
	#endregion

	#region Internal
	/// <summary>
	/// Advances by _deltaTime. Returns the time left over once the tween has ended, or -1 while it
	/// still runs.
	/// </summary>
	internal abstract float step(float _deltaTime);

	/// <summary>
	/// Back to the start; start values are read again when it next runs.
	/// </summary>
	internal abstract void reset();

	protected void complete()
	{
		state = TweenState.Complete;
		if (onCompleteHandler != null)
			onCompleteHandler(this);
	}
	#endregion
}
