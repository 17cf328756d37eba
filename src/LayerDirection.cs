/// <summary>
/// Two sideways directions, LEFT or RIGHT, with no other values.
/// </summary>
public enum LayerDirection { LEFT, RIGHT }
