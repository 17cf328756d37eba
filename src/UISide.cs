/// <summary>
/// Names the three landscape panes; ViewManager indexes its placed array by it.
/// </summary>
public enum UISide { LEFT, MID, RIGHT }
