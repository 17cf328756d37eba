/// <summary>
/// Effect of a tap on a monster; the damage lands at its hit.
/// </summary>
public class Tap : AttackVfx
{
}
