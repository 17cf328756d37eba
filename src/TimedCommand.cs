/// <summary>
/// Base command whose Update runs Execute once its timer reports elapsed; subclasses supply
/// Execute.
/// </summary>
public abstract class TimedCommand {
	public bool instant;
	public CountdownTimer timer;
	public abstract void Execute();
	
	public bool reset = true;
	
	public virtual void Update() {
		if (timer != null) {
			timer.Update();
			if (timer.HasElapsed()) {
				Execute();
			}
		}
	}
	
}
