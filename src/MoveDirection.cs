/// <summary>
/// ParallaxEffect moves LEFT layers toward smaller x and RIGHT ones toward larger x.
/// </summary>
public enum MoveDirection { LEFT, RIGHT }
