/*
 * Abstract treasure that is set up from a list of string parameters and then resolved.
 */
using System.Collections.Generic;

public abstract class Treasure {
	
	public Treasure() {
	}
	
	public abstract void Init(List<string> paramList);
	public abstract void Resolve();

}
