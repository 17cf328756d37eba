using System.Collections.Generic;

/// <summary>
/// One row of the Stages file; enemies, chances and hpPercentage are index-aligned.
/// </summary>
public class StageData
{
	public string name;
	public string background;
	public List<string> enemies;
	public List<int> chances;
	public List<float> hpPercentage;
}
