/// <summary>
/// A parameterless callback for button openers and overlay fade endings.
/// </summary>
public delegate void VoidDelegate();
